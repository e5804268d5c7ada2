/*
 * Extends the toolkit site create and edit form: it registers the search sites stylesheet, shows
 * the guided-tour message for insert or edit, adds a Setup Secret Key header button in a narrow
 * case, and records each save through the shared tracking helper.
 */
using System;
using CMS.ExtendedControls;
using CMS.FormControls;
using CMS.Helpers;
using VelbeTo.Core;

namespace VelbeTo.Tools
{
    public class SearchSiteNewEditExtender : ControlExtender<UIForm>
    {

        /// <summary>
        /// Null when the edited object is not a ToolkitSiteInfo.
        /// </summary>
        public ToolkitSiteInfo ToolkitSite
        {
            get { return Control.UIContext.EditedObject as ToolkitSiteInfo; }
        }

        public SearchSiteNewEditExtender()
        {
        }

        public override void OnInit()
        {



            Common.ResourceHelper.Register(Control.Page.ClientScript, Common.ResourceHelper.Resources.SearchResults.CSS, Common.ResourceHelper.SearchSitesCss, null);

            AddGuidedTourProgressBarIfNeeded();
            Control.OnAfterSave += new EventHandler(this.Ext_OnAfterSave);
        }

        private void AddGuidedTourProgressBarIfNeeded()
        {
            //Dynamic button values
            var urlFragment = ToolkitHelper.ObjectFormIsEdit() ? ToolkitConstants.ActionName_Edit : ToolkitConstants.ActionName_Insert;
            //Provide help on the insert new item page
            GuidedTourHelper.AddHowToCreateSiteMessage(GuidedTourHelper.GetGuidedTourMessageControl(Control.Page), urlFragment);
            // The header button is only offered when editing, and then only on a GET request for a
            // site that already has an encryption key.
            if (urlFragment != ToolkitConstants.ActionName_Edit)
            {
                return;
            }

            if (RequestHelper.HttpMethod == "POST")
            {
                //Never show the 'Simple Setup' button when the item has been saved.
                //With the changes to the pipeline the button will flicker because it is between 2 screens.
                return;
            }
            if (string.IsNullOrEmpty(this.ToolkitSite.ToolkitSiteEncryptionKey))
            {
                return;
            }
            //Add a header button
            var simpleSetupHeaderButton = CMS.PortalEngine.UIContextHelper.GetElementUrl(Common.ResourceHelper.ModuleName, "SearchPlaceholderIframeEditSitesShowModalWindow", null);
            // Appends adapter=simpleconnect to the modal element URL before it becomes the header
            // button target.
            simpleSetupHeaderButton = URLHelper.AppendQuery(simpleSetupHeaderButton, QueryHelper.BuildQuery(new string[] { "adapter", "simpleconnect" }));
            ToolkitUIHelper.AddHeaderButton((CMS.UIControls.CMSUIPage)Control.Page, "Setup Secret Key", simpleSetupHeaderButton, ButtonStyle.Default);
        }

        /// <summary>
        /// Runs after every save, handing the form sender to the tracking helper.
        /// </summary>
        private void Ext_OnAfterSave(object sender, EventArgs e)
        {
            ToolkitUIHelper.TrackToolkitSiteSave(sender);
        }
    }
}
