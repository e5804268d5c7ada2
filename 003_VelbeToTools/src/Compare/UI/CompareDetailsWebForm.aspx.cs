/*
 * Shows a modal dialog that compares one object across two sites, left and right, and renders
 * their columns side by side. Page_Load reads the object, site and version identifiers from the
 * query string and gets the compare profile from session. It builds the rules for columns allowed
 * to differ and loads each side through CompareDetailsHelper with the same rules. It then fills
 * the header literals and writes an HTML table into lReferences, combined when both sides returned
 * columns and one-sided otherwise. Finally it sets the title and shows or hides the buttons by
 * view type. FindControls must run before any of this, since every step writes to the control
 * fields.
 */
using System;
using System.Collections.Generic;

using VelbeTo.Core;
using VelbeTo.Tools.Common;
using VelbeTo.Tools.Common.UI;
using VelbeTo.Tools.UI;

using CMS.ExtendedControls;
using CMS.Helpers;
using CMS.UIControls;

namespace VelbeTo.Tools.Compare.UI
{
    [Title("Object Details")]
    public class CompareDetailsWebForm : CMSModalPage
    {
        #region "Controls"

        /// <summary>
        /// These control fields are assigned in FindControls, not by a declaration in markup, so
        /// they stay null until that method has run.
        /// </summary>
        private System.Web.UI.WebControls.Literal lDebug;
        private System.Web.UI.WebControls.Literal lDesignModelName;
        private System.Web.UI.WebControls.Literal lLastModified;
        private System.Web.UI.WebControls.Literal lMemberstats;
        private System.Web.UI.WebControls.Literal lMembership;
        private System.Web.UI.WebControls.Literal lReferences;
        private System.Web.UI.WebControls.HiddenField hfCombinedColumnName;
        private System.Web.UI.WebControls.HiddenField hfLeftLevel;
        private System.Web.UI.WebControls.HiddenField hfRightLevel;
        private LocalizedButton btnSynch;
        private LocalizedButton btnShowAll;
        private LocalizedButton btnDeploy;
        private System.Web.UI.HtmlControls.HtmlGenericControl BottomSpace;

        #endregion

        #region "Public dynamic methods"

        /// <summary>
        /// The controls that need to be referenced.
        /// </summary>
        /// <remarks>
        /// When doing an asynchronous page load, the page
        /// is recreated with a new instance of the page.
        /// Since the block of code that is causing the
        /// asynchronous postback cannot control which
        /// page is created, the controls cannot be
        /// found normally and error out.
        /// Will need to re-locate the controls manually
        /// using a recursive implementation.
        /// </remarks>
        public void FindControls()
        {
            // Each lookup searches the whole page tree by ID and casts directly, so a control
            // found under that ID with a different type throws InvalidCastException.
            this.lDebug = (System.Web.UI.WebControls.Literal)ControlHelper.FindControlRecursive(this.Page, "lDebug");
            this.lDesignModelName = (System.Web.UI.WebControls.Literal)ControlHelper.FindControlRecursive(this.Page, "lDesignModelName");
            this.lLastModified = (System.Web.UI.WebControls.Literal)ControlHelper.FindControlRecursive(this.Page, "lLastModified");
            this.lMemberstats = (System.Web.UI.WebControls.Literal)ControlHelper.FindControlRecursive(this.Page, "lMemberstats");
            this.lMembership = (System.Web.UI.WebControls.Literal)ControlHelper.FindControlRecursive(this.Page, "lMembership");
            this.lReferences = (System.Web.UI.WebControls.Literal)ControlHelper.FindControlRecursive(this.Page, "lReferences");
            this.hfCombinedColumnName = (System.Web.UI.WebControls.HiddenField)ControlHelper.FindControlRecursive(this.Page, "hfCombinedColumnName");
            this.hfLeftLevel = (System.Web.UI.WebControls.HiddenField)ControlHelper.FindControlRecursive(this.Page, "hfLeftLevel");
            this.hfRightLevel = (System.Web.UI.WebControls.HiddenField)ControlHelper.FindControlRecursive(this.Page, "hfRightLevel");
            this.btnSynch = (LocalizedButton)ControlHelper.FindControlRecursive(this.Page, "btnSynch");
            this.btnShowAll = (LocalizedButton)ControlHelper.FindControlRecursive(this.Page, "btnShowAll");
            this.btnDeploy = (LocalizedButton)ControlHelper.FindControlRecursive(this.Page, "btnDeploy");
            this.BottomSpace = (System.Web.UI.HtmlControls.HtmlGenericControl)ControlHelper.FindControlRecursive(this.Page, "BottomSpace");
        }

        #endregion



        /// <summary>
        /// Control flow runs in order: locate controls, read parameters, load both sides, write
        /// headers and the table, then apply view-specific button settings.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // This must come first; every later line writes to fields that FindControls assigns.
            this.FindControls();

            this.PageTitle.IsDialog = true;

            // Info for how to manage this page
            string viewType = QueryHelper.GetString("viewtype", "All").ToLower();
            string serverAlias = QueryHelper.GetString("serverAlias", string.Empty);
            string left_level = QueryHelper.GetString("left_level", CompareSettingsHelper.LocalDevelopmentString);
            Guid left_versionGuid = QueryHelper.GetGuid("left_HistoryId", Guid.Empty);
            string right_level = QueryHelper.GetString("right_level", CompareSettingsHelper.LocalDevelopmentString);
            Guid right_versionGuid = QueryHelper.GetGuid("right_HistoryId", Guid.Empty);
            string objType = QueryHelper.GetString("objType", string.Empty);
            Guid left_siteGuid = QueryHelper.GetGuid("csiGuid", Guid.Empty);
            string left_objectId = QueryHelper.GetString("left_ObjectId", string.Empty);
            Guid right_siteGuid = QueryHelper.GetGuid("csiGuid2", Guid.Empty);
            string right_objectId = QueryHelper.GetString("right_ObjectId", string.Empty);

            // Defines a client function SetCurrentTab that calls the window function named by
            // objType plus "SetCurrentTab", so the object type picks which tab script runs.
            ScriptHelper.RegisterClientScriptBlock(
                this.Page,
                typeof(string),
                "SetCurrentTabScript",
                ScriptHelper.GetScript(@"
function SetCurrentTab() {window[" + ScriptHelper.GetString(objType + "SetCurrentTab") + @"]();}"),
                false
            );

            // The profile is looked up from session by the "cpGuid" query value and feeds both the
            // difference rules and the two remote loads.
            CompareProfile profile = VelbeTo.Core.SessionHelper.GetProfile(
                                        QueryHelper.GetString("cpGuid", string.Empty)
                                    );

            // Both lists are filled by the next call through ref and are then shared by the left
            // and right loads, so both sides apply the same rules for columns that may differ.
            List<string> canBeDifferentColumnsDifferenceAllowed = new List<string>();
            List<string> canBeDifferentColumnsEndsWith = new List<string>();
            Utils.SetColumnsThatCanBeDifferent(
                profile, serverAlias,
                ref canBeDifferentColumnsDifferenceAllowed,
                ref canBeDifferentColumnsEndsWith,
                false);

            List<ColumnInfo> left_columnList = null;
            List<ColumnInfo> right_columnList = null;
            this.hfCombinedColumnName.Value = serverAlias;
            // Removing the local development string and testing for empty maps a level that holds
            // only that string, or is empty, to the production string; any other level is stored
            // as given.
            this.hfLeftLevel.Value = !String.IsNullOrEmpty(left_level.Replace(CompareSettingsHelper.LocalDevelopmentString, string.Empty))
                                            ? left_level
                                            : CompareSettingsHelper.ProductionString;
            this.hfRightLevel.Value = !String.IsNullOrEmpty(right_level.Replace(CompareSettingsHelper.LocalDevelopmentString, string.Empty))
                                            ? right_level
                                            : CompareSettingsHelper.ProductionString;

            CompareObjectInfo left_coi = null;
            CompareObjectInfo right_coi = null;
            string header_left;
            string header_right;

            // True only when both sides name a history version and neither side is the local
            // development level; one missing version GUID turns it off for both loads.
            bool appendHistoryCode_ToComments = (
                left_versionGuid != Guid.Empty
                && left_level != CompareSettingsHelper.LocalDevelopmentString
                && right_versionGuid != Guid.Empty
                && right_level != CompareSettingsHelper.LocalDevelopmentString);

            #region "Pull information from remote machines"

            // Each side is loaded on its own from its own site with its own object id. A side with no
            // object id (an object only on the other site) loads nothing.
            CompareDetailsHelper.LoadColumnDataFromRemoteServer(
                                    "left",
                                    out left_columnList,
                                    out left_coi,
                                    out header_left,
                                    left_siteGuid,
                                    left_objectId,
                                    serverAlias,
                                    profile,
                                    canBeDifferentColumnsDifferenceAllowed,
                                    canBeDifferentColumnsEndsWith,
                                    appendHistoryCode_ToComments);

            CompareDetailsHelper.LoadColumnDataFromRemoteServer(
                                    "right",
                                    out right_columnList,
                                    out right_coi,
                                    out header_right,
                                    right_siteGuid,
                                    right_objectId,
                                    serverAlias,
                                    profile,
                                    canBeDifferentColumnsDifferenceAllowed,
                                    canBeDifferentColumnsEndsWith,
                                    appendHistoryCode_ToComments);

            #endregion

            // Both sides go through SetHeader in left-then-right order, and that order decides how
            // the site lines stack in lMembership.
            this.SetHeader(left_coi, serverAlias, header_left);
            this.SetHeader(right_coi, serverAlias, header_right);

            // The table is opened before the branch and closed after the title is set, so every
            // branch below, including the no-data message, lands inside it.
            this.lReferences.Text += "<table>";

            // A null list means that side returned no columns, and the branch picks combined,
            // left-only, right-only or the no-data message.
            if ((left_columnList != null) && (right_columnList != null))
            {
                List<CombinedColumnInfo> combinedColumns = CombinedColumnInfoProvider.GetCombinedColumns(left_columnList, right_columnList);
                // Web part properties present on just one side are dropped from the combined list
                // before formatting.
                CombinedColumnInfoProvider.RemoveOneSidedWebPartProperties(ref combinedColumns);
                this.lReferences.Text += CombinedColumnInfoProvider.GetFormattedOutput(combinedColumns);
            }
            else if (left_columnList != null)
            {
                this.lReferences.Text += ColumnInfoProvider.GetFormattedOutput(left_columnList);
            }
            else if (right_columnList != null)
            {
                this.lReferences.Text += ColumnInfoProvider.GetFormattedOutput(right_columnList);
            }
            else
            {
                this.lReferences.Text += "Neither environment has information for this object type.";
            }

            // The prefix is "Page" only when both sides loaded an object; if either is missing it
            // becomes "Node", for example when only left_coi is set.
            string objectProperValuePrefix = "Page";
            if ((left_coi == null) || (right_coi == null))
            {
                objectProperValuePrefix = "Node";
            }

            // The name comes from the left object, falling back to the right; with both null the
            // null-conditional yields null and the name shows as empty.
            this.PageTitle.TitleText = string.Format("{0} Comparison: {1} ({2})",
                objectProperValuePrefix,
                (left_coi ?? right_coi)?.FullName,
                serverAlias);

            this.lReferences.Text += "</table>";

            #region "Apply Context Menu configurations"

            // viewType was lower-cased, so this matches only if the context-menu constant is
            // itself lower case.
            if (viewType == CompareSettingsHelper.ContextMenuCalledView)
            {
                // In the context-menu view, synch, show-all and the bottom spacer are hidden, and
                // the deploy button is shown with the "cmp.buttons.hidenochanges" resource text.
                this.btnSynch.Visible = false;
                this.btnShowAll.Visible = false;
                this.BottomSpace.Visible = false;
                this.btnDeploy.Visible = true;
                this.btnDeploy.ResourceString = "cmp.buttons.hidenochanges";
            }
            else
            {
                this.btnDeploy.Visible = false;
            }

            #endregion

            ResourceHelper.Register_CompareDetails(this.Page.ClientScript);
        }



        /// <summary>
        /// Callers pass the server alias as combinedType and the header string from the remote load
        /// as siteUrl.
        /// </summary>
        private void SetHeader(CompareObjectInfo coi, string combinedType, string siteUrl)
        {
            // A side with no object returns here, so it adds no site line and leaves the other
            // literals as the other side set them.
            if (coi == null) { return; }

            // These three literals are overwritten on each call, so when both sides have objects
            // the right side's values are what display.
            this.lDesignModelName.Text = HTMLHelper.HTMLEncode(combinedType);
            this.lLastModified.Text = HTMLHelper.HTMLEncode(coi.Display) ?? string.Empty;
            this.lMemberstats.Text = HTMLHelper.HTMLEncode(coi.Name) ?? string.Empty;
            string siteUrlText = "<br />Site: {0}";

            // The first call writes one site line; the second keeps it and adds its own, so left
            // "A" and right "B" give "<br />Site: A<br />Site: B".
            if (this.lMembership.Text == string.Empty)
            {
                this.lMembership.Text = string.Format(siteUrlText, siteUrl);
            }
            else
            {
                // The URL from this call goes after the text already stored, so the sites are
                // listed left, then right, as the columns are.
                lMembership.Text = string.Format("{1}" + siteUrlText,
                                                    siteUrl,
                                                    this.lMembership.Text);
            }
        }
    }
}
