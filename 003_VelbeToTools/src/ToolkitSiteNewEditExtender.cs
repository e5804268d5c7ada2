/*
 * Extends the create and edit form for a ToolkitSiteInfo: at init it registers a script resource,
 * adds guided-tour help for the create or modify stage, and, when editing, may add header buttons.
 * It also reports each save through ToolkitUIHelper.TrackToolkitSiteSave. The header buttons
 * appear only when the form is in edit mode, the request is not a POST, and the edited site
 * already has an encryption key.
 */
using System;

using CMS.ExtendedControls;
using CMS.FormControls;
using CMS.Helpers;
using CMS.PortalEngine;
using CMS.UIControls;

using VelbeTo.Core;
using VelbeTo.Tools.Common;
using System.Web.UI;

namespace VelbeTo.Tools
{
    public class ToolkitSiteNewEditExtender : ControlExtender<UIForm>
    {
        #region Constructors

        public ToolkitSiteNewEditExtender()
        {
            
        }

        #endregion

        #region Properties

        public ToolkitSiteInfo ToolkitSite
        {
            get
            {
                // Because of the as cast, this is null when the form's edited object is not a
                // ToolkitSiteInfo.
                return Control.UIContext.EditedObject as ToolkitSiteInfo;
            }
        }

        #endregion

        #region Methods

        public override void OnInit()
        {
            AddHeaderButtonsAndHelp();
            Control.OnAfterSave += Control_OnAfterSave;            
        }

        private void AddHeaderButtonsAndHelp()
        {
            string mode = ToolkitHelper.ObjectFormIsEdit() ? GuidedTourStages.ModifyToolkitSite : GuidedTourStages.CreateToolkitSite;
            ResourceHelper.Register(Control.Page.ClientScript, ToolkitConstants.BS_TOOLS_RESOURCES_JS);
            GuidedTourHelper.AddHowToCreateSiteMessage(GuidedTourHelper.GetGuidedTourMessageControl(Control.Page), mode);
            // The three early returns limit the buttons to a non-POST edit of a site that has a
            // key set; ToolkitSite is read only after the mode check has passed.
            if (mode != GuidedTourStages.ModifyToolkitSite)
            {
                return;
            }
            if (RequestHelper.HttpMethod == "POST")
            {
                return;
            }
            if (string.IsNullOrEmpty(ToolkitSite.ToolkitSiteEncryptionKey))
            {
                return;
            }
            string url = UIContextHelper.GetElementUrl(ToolkitConstants.BS_TOOLS_MODULE, "EditUI", null);
            url = URLHelper.AppendQuery(url, QueryHelper.BuildQuery("source", "wizard"));
            ToolkitUIHelper.AddHeaderButton((CMSUIPage)Control.Page, "Key", url, ButtonStyle.Primary, "_self");
            url = UIContextHelper.GetElementUrl(ToolkitConstants.BS_TOOLS_MODULE, "LISTuiSite", null);
            url = URLHelper.AppendQuery(url, QueryHelper.BuildQuery("source", "wizard"));
            // On top of the source=wizard query shared with the Key link, the Sites link also
            // carries the edited site's GUID as toolkitSiteCurrentGuid.
            url = URLHelper.AppendQuery(url, QueryHelper.BuildQuery("toolkitSiteCurrentGuid", ToolkitSite.ToolkitSiteGUID.ToString()));
            ToolkitUIHelper.AddHeaderButton((CMSUIPage)Control.Page, "Sites", url, ButtonStyle.Primary, "_self");
        }

        private void Control_OnAfterSave(object sender, EventArgs e)
        {
            ToolkitUIHelper.TrackToolkitSiteSave(sender);
        }

        #endregion
    }
}
