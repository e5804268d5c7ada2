/*
 * Web control that keeps a string in ViewState and writes it as its element's contents; unset text
 * renders nothing.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VelbeTo.Tools.VelbeToTools.Common
{
    /// <summary>
    /// A custom web control for encapsulating query filtering.
    /// </summary>
    [ToolboxData("<{0}:ObjectFilter runat=server></{0}:ObjectFilter>")]
    [DefaultProperty("Text")]
    public class ObjectFilter : WebControl
    {
        [Category("Appearance")]
        [DefaultValue("")]
        [Bindable(true)]
        [Localizable(true)]
        public string Text
        {
            get
            {
                string oString = (string)ViewState["Text"];
                // ViewState keeps the value across postbacks, and a value that was never set reads
                // back as an empty string.
                return oString != null ? oString : string.Empty;
            }

            set
            {
                ViewState["Text"] = value;
            }
        }

        protected override void RenderContents(HtmlTextWriter output)
        {
            // Written as is, so markup in Text is rendered as markup.
            output.Write(Text);
        }
    }
}
