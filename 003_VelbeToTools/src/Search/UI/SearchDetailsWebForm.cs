/*
 * Renders a modal dialog describing one object on a remote toolkit site. Page_Load first resolves
 * the controls, then reads the site, object, node ID and type from the query string and loads the
 * compare profile held in session. It fetches the object's columns through CompareDetailsHelper.
 * The returned object info fills the header literals through FillInformationAboutObject. The
 * column list is rendered into litColumns as an HTML table, formatted against the profile's search
 * terms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CMS.Helpers;
using CMS.UIControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VelbeTo.Tools.Common.UI;
using VelbeTo.Core;
using VelbeTo.Tools.UI;

namespace VelbeTo.Tools.Search.UI
{
    [Title("Object Details")]
    public partial class SearchDetailsWebForm : CMSModalPage
    {
        /// <summary>
        /// Control references resolved by FindControls; they stay null until it runs, so Page_Load
        /// calls it before any other step.
        /// </summary>
        private Literal litItalicSearchTerms;
        private Literal litRegularRemoteUrl;
        private Literal litRegularObjType;
        private Literal litDescriptiveObjName;
        private Literal litWorkflowStepColumns;
        private HiddenField hiddenRemoteToolkitUrl;
        private HiddenField hiddenProfile;
        private Literal litColumns;

        public void FindControls()
        {
            litItalicSearchTerms = (Literal)ControlHelper.FindControlRecursive(Page, "litItalicSearchTerms");
            litRegularRemoteUrl = (Literal)ControlHelper.FindControlRecursive(Page, "litRegularRemoteUrl");
            litRegularObjType = (Literal)ControlHelper.FindControlRecursive(Page, "litRegularObjType");
            litDescriptiveObjName = (Literal)ControlHelper.FindControlRecursive(Page, "litDescriptiveObjName");
            litWorkflowStepColumns = (Literal)ControlHelper.FindControlRecursive(Page, "litWorkflowStepColumns");
            hiddenRemoteToolkitUrl = (HiddenField)ControlHelper.FindControlRecursive(Page, "hiddenRemoteToolkitUrl");
            // The hidden profile field is looked up under the ID innerHiddenProfile, not under its
            // own field name.
            hiddenProfile = (HiddenField)ControlHelper.FindControlRecursive(Page, "innerHiddenProfile");
            litColumns = (Literal)ControlHelper.FindControlRecursive(Page, "litColumns");
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.FindControls();

            this.PageTitle.IsDialog = true;

            Guid SiteGUID = QueryHelper.GetGuid(ParameterName_SiteGuid, Guid.Empty);
            // A URL in the query string wins; otherwise the stored toolkit site's URL is used, and
            // an unknown or empty GUID gives an empty string.
            string ToolkitSiteUrl = QueryHelper.GetString(ParameterName_SiteUrl, ToolkitSiteInfoProvider.GetToolkitSiteInfo(SiteGUID)?.ToolkitSiteUrl ?? string.Empty);
            string ToolkitObjectID = QueryHelper.GetString(ParameterName_ObjectName, Constants.CannotRecognizeObjectString);
            int ObjectNodeID = QueryHelper.GetInteger(ParameterName_NodeID, 0);
            string ObjectType = QueryHelper.GetString(ParameterName_ObjectType, string.Empty);
            // Exposes the node ID to page script as CompareDetails_InitialCompareID; a missing
            // parameter yields 0, so the script sees "var CompareDetails_InitialCompareID = 0;".
            ScriptHelper.RegisterClientScriptBlock(Page,
                                                 typeof(string),
                                                 "NodeID",
                                                 ScriptHelper.GetScript(
                                                 string.Format("\nvar CompareDetails_InitialCompareID = {0};\n", ObjectNodeID)),
                                                 false
                                                 );
            // The profile is fetched from session by a key taken from the query string; its search
            // terms and settings drive both the header text and the column formatting below.
            CompareProfile profile = VelbeTo.Core.SessionHelper.GetProfile(QueryHelper.GetString(KeyName_CompareProfile, string.Empty));



            litItalicSearchTerms.Text = "Search Terms: " + HTMLHelper.HTMLEncode(string.Join(", ", profile.SearchTerms));
            var columnsThatCanBeDifferent = new List<string> { };
            var columnsToRemoveFromDifferenceCheck = new List<string> { };
            // Both lists start empty and are filled by reference from the profile and object type
            // before being handed to the column load.
            Utils.SetColumnsThatCanBeDifferent(profile, ObjectType, ref columnsThatCanBeDifferent, ref columnsToRemoveFromDifferenceCheck, false);

            List<ColumnInfo> UICompareResult = null;//Never null if we get to the popover but if there is a critical error at this level we need something.
            hiddenRemoteToolkitUrl.Value = ToolkitSiteUrl;
            // Stripping the unrecognized-object marker and testing for empty detects when no real
            // object ID was passed; in that case the field holds a progress image instead of an
            // ID.
            hiddenProfile.Value = string.IsNullOrEmpty(ToolkitObjectID.Replace(Constants.CannotRecognizeObjectString, string.Empty)) ? "<img src=\"~/Content/Images/UIProgressLLS.gif\" />" : ToolkitObjectID;
            CompareObjectInfo cachedObjectInfo = null;
            string Extras;
            // One remote call fills the column list, the object info used for the header and
            // title, and Extras, which becomes the argument of the revert link.
            CompareDetailsHelper.LoadColumnDataFromRemoteServer("GetObjectColumns", out UICompareResult, out cachedObjectInfo, out Extras, SiteGUID, ToolkitObjectID, ObjectType, profile, columnsThatCanBeDifferent, columnsToRemoveFromDifferenceCheck, false);
            this.FillInformationAboutObject(cachedObjectInfo, ToolkitSiteUrl, Extras);

            // Uses += so any markup already in the literal stays ahead of the table; a null column
            // list gives a single retry-message row instead of column rows.
            litColumns.Text += "<table class=\"VelbeTo-Good\" width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">";
            if (UICompareResult != null)
            {
                litColumns.Text += ColumnInfoProvider.GetFormattedOutputForSearch(profile, UICompareResult);
            }
            else
            {
                litColumns.Text += "<tr><td><em>Column data may not have completed, please close this window and try again.</em></td></tr>";
            }
            this.PageTitle.TitleText = string.Format("{0}(Remote Object): {1} <span style='background: #FFFFCC;border: 2px solid #000000;color: #000000;font-size: 11px; margin-left:8px; padding: 0px 3px 0px 3px;'>{2}</span>", "", HTMLHelper.HTMLEncode(cachedObjectInfo?.FullName), HTMLHelper.HTMLEncode(ToolkitSiteUrl));
            litColumns.Text += Constants.UlTerminate;
            Common.ResourceHelper.Register_CompareDetails(Page.ClientScript);
        }

        /// <summary>
        /// With no object info every header literal keeps its existing value.
        /// </summary>
        private void FillInformationAboutObject(CompareObjectInfo cachedObjectInfo, string ToolkitSiteUrl, string Extras)
        {
            if (cachedObjectInfo == null)
            {
                return;
            }

            litRegularRemoteUrl.Text = HTMLHelper.HTMLEncode(ToolkitSiteUrl);
            litRegularObjType.Text = HTMLHelper.HTMLEncode(cachedObjectInfo.Display) ?? string.Empty;
            litDescriptiveObjName.Text = HTMLHelper.HTMLEncode(cachedObjectInfo.Name) ?? string.Empty;
            // Extras is made a script string literal first and then HTML-encoded, because it lands
            // inside an onclick attribute as the argument to openRemoteDocumentName.
            Extras = HTMLHelper.HTMLEncode(ScriptHelper.GetString(Extras));
            var revertToDocumentTabIfExists = "<a href='#;' onclick='openRemoteDocumentName({0});passElementInformation();return false;'>(revert to Content Tree)</a>";
            if (litWorkflowStepColumns.Text == string.Empty)
            {
                //Only set the column values for Workflow step if the string is set that was derived from the call to the site.
                litWorkflowStepColumns.Text = string.Format(revertToDocumentTabIfExists, Extras);
            }
            else
            {
                //We prefer to use the Workflow condition because that is a status of what the workflow session is currently waiting on.
                litWorkflowStepColumns.Text = string.Format(
                    "</td></tr><tr><td>&nbsp;</td><td>&nbsp;{1}</td></tr><tr><td>Workflow&nbsp;</td><td>" + revertToDocumentTabIfExists, Extras, litWorkflowStepColumns.Text);
            }
        }
    }
}
