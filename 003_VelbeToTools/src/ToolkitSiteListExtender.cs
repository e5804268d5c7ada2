/*
 * Hooks a UniGrid listing into the toolkit: at init it sets the empty-list behaviour, subscribes
 * to row actions and cell formatting, and registers a CSS block on the page. A "search" row action
 * redirects to a search URL built from the action argument, and each externally bound cell is
 * rendered through ToolkitUIHelper.ProcessCommonColumns.
 */
using CMS;
using CMS.Base;
using CMS.ExtendedControls;
using CMS.Helpers;
using CMS.UIControls;

namespace VelbeTo.Tools
{
    public class ToolkitSiteListExtender : ControlExtender<UniGrid>
    {
        #region Methods

        public ToolkitSiteListExtender()
        {
            
        }

        public override void OnInit()
        {
            Control.HideControlForZeroRows = true;
            Control.FilteredZeroRowsText = "There are no Toolkit Sites, there should be at least this one!";
            Control.OnAction += Control_OnAction;
            Control.OnExternalDataBound += Control_OnExternalDataBound;
            ToolkitUIHelper.AddListExtenderCss(Control.Page.ClientScript);
        }

        private void Control_OnAction(string actionName, object actionArgument)
        {
            // Any action name other than "search" is ignored by this handler.
            if (actionName == "search")
            {
                URLHelper.Redirect(ToolkitHelper.GetUrlForRunSearch(actionArgument));
            }
        }

        private object Control_OnExternalDataBound(object sender, string sourceName, object parameter)
        {
            return ToolkitUIHelper.ProcessCommonColumns(sourceName, parameter);
        }

        #endregion
    }
}
