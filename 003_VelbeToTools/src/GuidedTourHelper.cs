using System;
using System.Web.UI;
using CMS.Helpers;

namespace VelbeTo.Tools
{
    /// <summary>
    /// Helpers for showing guided tour messages on pages.
    /// </summary>
    public static partial class GuidedTourHelper
    {
        /// <summary>
        /// Adds the guided tour message.
        /// </summary>
        /// <param name="TextControl">The text control.</param>
        /// <param name="Html">The HTML.</param>
        /// <param name="clearAllOtherMessages">Whether to clear the existing messages first.</param>
        public static void AddGuidedTourMessage(ITextControl TextControl, String Html, Boolean clearAllOtherMessages = false)
        {
            ((Control)TextControl).Visible = true;

            if (clearAllOtherMessages)
                TextControl.Text = string.Empty;

            // Messages are appended, so earlier ones stay unless clearing is requested. Html goes
            // in as raw markup, so callers pass HTML-ready text.
            TextControl.Text = TextControl.Text + "<div class=\"cms-bootstrap\"><div class=\"alert alert-warning\"><h4>&nbsp;</h4>" + Html + "</div></div>";
        }

        /// <summary>
        /// Gets the guided tour message control.
        /// </summary>
        /// <returns></returns>
        public static LiteralControl GetGuidedTourMessageControl(Page page)
        {
            var form = page.Controls[0].Controls;

            // Reuse an existing message control so repeated calls in one request add to a single
            // message area instead of creating duplicates.
            Control _control = FindControlById(page, "divGuidedTourMessage");
            // If a control with this ID exists but is not a LiteralControl, the cast yields null
            // and that null is returned.
            if (_control != null)
                return _control as LiteralControl;
            else
            {
                _control = new LiteralControl();
                _control.ID = "divGuidedTourMessage";
                // A static client ID keeps the rendered id as "divGuidedTourMessage" whatever
                // naming containers enclose it.
                _control.ClientIDMode = ClientIDMode.Static;

                // Containers are tried in order: workbench, then site manager, then views. If none
                // is found, the control goes into the page's own collection.
                Control _container = FindControlById(page, "divWorkbench");
                if (_container == null)
                    _container = FindControlById(page, "divSiteManager");
                if (_container == null)
                    _container = FindControlById(page, "divViews");
                if (_container == null)
                    _container = FindControlById(page, "divGuidedTourMessage");

                if (_container != null)
                    _container.Controls.Add(_control);
                else
                    page.Controls.Add(_control);
            }

            return _control as LiteralControl;
        }

        /// <summary>
        /// Depth-first, pre-order search that checks the control itself before its children. It
        /// returns the first match or null, and the parentControl argument must not be null.
        /// </summary>
        private static Control FindControlById(Control parentControl, String id)
        {
            if (parentControl.ID == id)
                return parentControl;

            foreach(var control in parentControl.Controls)
            {
                Control _foundIt = FindControlById((Control)control, id);
                if (_foundIt != null)
                    return _foundIt;
            }            

            return null;
        }

        /// <summary>
        /// Adds the how to create site message.
        /// </summary>
        /// <param name="GuidedTourControl">The guided tour control.</param>
        /// <param name="Action">The action.</param>
        public static void AddHowToCreateSiteMessage(LiteralControl GuidedTourControl, String Action)
        {
            // The anchor is "#task_" plus Action, so an Action of "new" gives "#task_new".
            var urlToHelp = ToolkitHelper.GetUrlForHelp("bsmToolkit_createSite", "#task_" + Action);

            AddGuidedTourMessage(GuidedTourControl, string.Format("<p>This is where you'd like to go to create a widget set | site that was based upon a set of exsitng widgets or a laboratory provided template.  Please see the documentation at<br /><div class=\"urlForHelp\">{0}</div></p>", urlToHelp), false);
        }

        /// <summary>
        /// Adds the how to create comparision project message.
        /// </summary>
        /// <param name="GuidedTourControl">The guided tour control.</param>
        /// <param name="Action">The action.</param>
        public static void AddHowToCreateCompareProjectMessage(LiteralControl GuidedTourControl, String Action)
        {
            var urlToHelp = ToolkitHelper.GetUrlForHelp("project_setup", "#task_" + Action);

            AddGuidedTourMessage(GuidedTourControl, string.Format("<p>This is where you'd like to create a BSM Migration project.  In doing so, you are going to create BSM Migration project that will compare two instances of BSM dD',21workbenches and highlight the differences to you. Please see the documentation at<br /><div class=\"urlForHelp\">{0}</div></p>", urlToHelp), false);
        }

        /// <summary>
        /// Gets the URL for element.
        /// </summary>
        /// <param name="ResourceName">Name of the resource.</param>
        /// <param name="ElementName">Name of the element.</param>
        /// <returns></returns>
        public static String GetUrlForElement(String ResourceName, String ElementName)
        {
            var element = CMS.Modules.UIElementInfoProvider.GetUIElementInfo(ResourceName, ElementName);

            // The section query parameter carries the UI element's GUID, and the URL is resolved
            // to an absolute form.
            return URLHelper.ResolveUrl(string.Format("~/CMSModules/Content/CMSDesk/Default.aspx?section={0}", element.ElementGUID), true, false);
        }

    }
}
