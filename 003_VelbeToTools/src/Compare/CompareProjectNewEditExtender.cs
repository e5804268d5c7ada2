/*
 * Adds behaviour to the create/edit form for compare projects. On init it registers a client-side
 * resource and, if the subscription reports toolkit add-ons, adds a guided-tour hint; in edit mode
 * it also adds a header button that runs the compare. When creating with a parseable, non-empty
 * TemplateID query value, it hooks the form's after-data-load event to prefill the configuration
 * GUID field.
 */
using System;
using System.Web.UI;

using CMS.FormControls;
using CMS.ExtendedControls;
using CMS.DataEngine;
using CMS.ExtendedControls.ActionsConfig;
using CMS.UIControls;
using CMS.Helpers;

using VelbeTo.Core;
using VelbeTo.Tools.Common;
using VelbeTo.Tools.Utilities;

namespace VelbeTo.Tools.Compare
{
    public class CompareProjectNewEditExtender : ControlExtender<UIForm>
    {
        public CompareProjectInfo Project
        {
            get
            {
                // Null when the edited object is not a CompareProjectInfo; it is read only in edit
                // mode.
                return Control.UIContext.EditedObject as CompareProjectInfo;
            }
        }


        public override void OnInit()
        {
            ResourceHelper.Register(Control.Page.ClientScript, "CompareProjectNewEditExtender", "VelbeTo.Tools", null);

            SetupUideTour();

            // The handler is attached only when creating and the query holds a non-empty GUID.
            if (!ToolkitHelper.ObjectFormIsEdit() && GetTemplateId() != Guid.Empty)
            {
                Control.OnAfterDataLoad += new EventHandler(control_OnAfterDataLoad);
            }
        }

        /// <summary>
        /// Dynamic, so GetToolkitAddOns is resolved at runtime; filled by LoadSubscriptionInfo
        /// before use.
        /// </summary>
        dynamic subscriptionInfo;

        private void LoadSubscriptionInfo()
        {
            subscriptionInfo = VelbeTo.Tools.Utilities.SubscriptionUtility.GetSubscriptionInfo(VersionInfo.Component.Tool);
        }

        private Guid GetTemplateId()
        {
            Guid templateId;
            if (Guid.TryParse(QueryHelper.GetString("TemplateID", string.Empty), out templateId))
                return templateId;

            // Guid.Empty stands for a missing or unparsable TemplateID.
            return Guid.Empty;
        }

        void control_OnAfterDataLoad(object sender, EventArgs e)
        {
            if (Control.FieldControls != null)
            {
                FormEngineUserControl templaceControl = Control.FieldControls["CompareProjectCompareConfigurationGuid"];

                Guid templateId;
                // The query is parsed again here; if the field control is absent, the loaded value
                // stays.
                if (templaceControl != null && Guid.TryParse(QueryHelper.GetString("TemplateID", string.Empty), out templateId))
                {
                    templaceControl.Value = templateId;
                }
            }
        }

        private void SetupUideTour()
        {
            LoadSubscriptionInfo();
            // Without the add-ons of an active subscription, neither the hint nor the run button
            // is added.
            if (!subscriptionInfo.GetToolkitAddOns)
                return;
            
            // The chosen key both selects the hint text and marks edit mode for the button below.
            var urlForHint = ToolkitHelper.ObjectFormIsEdit() ?
                            "ServiceIntegration.License"
                            : "Licensing";

            GuidedTourHelper.AddHowToCreateCompareProjectMessage(GuidedTourHelper.GetGuidedTourMessageControl(Control.Page), urlForHint);

            if (urlForHint == "ServiceIntegration.License")
            {
                var stateLink = ToolkitHelper.GetUrlForRunCompare(Project.CompareProjectGUID);

                SetupPageButtonHeaderAction("btnRunCompare", stateLink, ButtonStyle.Primary);
            }
            
        }
        private void SetupPageButtonHeaderAction(string localizationKey, string redirectUrl, ButtonStyle buttonStyle)
        {
            // The cast throws if the hosting page is not a CMSUIPage.
            var editPage = (CMSUIPage)Control.Page;

            var action = new HeaderAction
            {
                Text = ResHelper.GetString(localizationKey),
                RedirectUrl = redirectUrl,
                ButtonStyle = buttonStyle,
            };

            editPage.AddHeaderAction(action);
        }
    }
}
