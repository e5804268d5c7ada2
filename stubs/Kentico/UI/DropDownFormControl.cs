// Stand-in for Kentico CMS (CMS.FormControls): a drop-down list as a form control, for forms whose markup
// places form controls by hand (the module's object filter). Its options come from the markup:
//   Options="value|Text;value|Text"   one option per ';'-separated pair, the value before the '|'
// Value is the selected option's value; setting a value that is no option leaves the selection as it is.
using System.Linq;
using System.Web.UI.WebControls;
using CMS.Helpers;

namespace CMS.FormControls
{
    public partial class DropDownFormControl : FormEngineUserControl
    {
        private DropDownList dropDown;

        /// <summary>The options, "value|Text" pairs separated by ';'.</summary>
        public string Options { get; set; }

        protected override void CreateChildControls()
        {
            dropDown = new DropDownList { ID = "drp", CssClass = "form-control" };
            foreach (string option in (Options ?? string.Empty).Split(';').Where(o => o.Length > 0))
            {
                string[] parts = option.Split(new[] { '|' }, 2);
                dropDown.Items.Add(new ListItem(parts.Length > 1 ? parts[1] : parts[0], parts[0]));
            }
            Controls.Add(dropDown);
        }

        public override object Value
        {
            get { EnsureChildControls(); return dropDown.SelectedValue; }
            set
            {
                EnsureChildControls();
                ListItem item = dropDown.Items.FindByValue(ValidationHelper.GetString(value, string.Empty));
                if (item != null) dropDown.SelectedValue = item.Value;
            }
        }
    }
}
