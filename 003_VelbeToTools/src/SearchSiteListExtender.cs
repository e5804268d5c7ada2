/*
 * Configures the toolkit site list grid: it hides the grid with a message when there are no rows,
 * makes sure the self site entry exists, adds list CSS, redirects the URL action to the search run
 * page for that row, and leaves column formatting to the shared helper.
 */
using CMS.ExtendedControls;
using CMS.Helpers;
using CMS.UIControls;
using VelbeTo.Core;

namespace VelbeTo.Tools
{
    public class SearchSiteListExtender : ControlExtender<UniGrid>
    {
        public SearchSiteListExtender()
        {
        }

        public override void OnInit()
        {
            Control.HideControlForZeroRows = true;
            Control.FilteredZeroRowsText = "There are no listed toolkit sites on this site.  Please click the button 'Add new item' to add a site, or navigate to another existing site.";
            RunOnceHelper.AddSelfSiteIfNeeded(false);
            ToolkitUIHelper.AddListExtenderCss(Control.Page.ClientScript);


            
            Control.OnAction += new OnActionEventHandler(Control_OnAction);
            Control.OnExternalDataBound += new OnExternalDataBoundEventHandler(Control_OnExternalDataBound);
        }



        void Control_OnAction(string actionname, object actionargument)
        {
            // Only the URL action is handled here; its argument is turned into the run-search
            // address.
            if (actionname == ToolkitConstants.ActionName_URL)
            {
                URLHelper.Redirect(ToolkitHelper.GetUrlForRunSearch(actionargument));
            }
        }

        object Control_OnExternalDataBound(object sender, string sourceName, object parameter)
        {
            return ToolkitUIHelper.ProcessCommonColumns(sourceName, parameter);
        }
    }
}
