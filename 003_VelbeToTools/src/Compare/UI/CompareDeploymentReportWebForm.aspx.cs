/*
 * Runs a modal wizard that shows the compare report for items picked on a source site and can then
 * deploy them to a target site. On the first render it reads query-string values and session
 * entries keyed by the dialog's unique ID, builds the report list, removes those session entries,
 * and keeps the list and the settings in view state; later postbacks read them back from there.
 * Click handlers only validate the step being left and change CurrentStep or deployRequested.
 * Page_PreRender then loads the content for the current step, and LoadStep shows that step's
 * panels and buttons. The deploy step pushes the final list through staging and renders the report
 * again with the results.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using CMS.DataEngine;
using CMS.Helpers;
using CMS.UIControls;
using VelbeTo.Tools.UI;

namespace VelbeTo.Tools.Compare.UI
{
    /// <summary>
    /// The control fields below hold nothing between requests and are looked up again on each
    /// request, while the step, the sites, the settings and the report list live in view state; a
    /// new value that must survive a postback needs a view-state property like those below.
    /// </summary>
    public class CompareDeploymentReportWebForm : CMSModalPage
    {
        #region Private Variables
        /// <summary>
        /// Set only on the first render, so it is empty on every later postback; code running after
        /// the first render builds keys from the query string instead, as WindowsPasswordSessionKey
        /// does.
        /// </summary>
        private string dialogUniqueID = string.Empty;
        /// <summary>
        /// Working report list for the current request, filled from view state in Page_PreRender or
        /// LoadDependenciesInfo; LoadDependencies, ProcessRepeater and StartDeploy change it in
        /// place.
        /// </summary>
        private List<DeploymentObjectInfo> diffReportData;
        /// <summary>
        /// Total shown in the step counter; steps are numbered as their enum value minus one, so
        /// DeploymentMethod shows as step 1 of 5 and Deploy as step 5 of 5.
        /// </summary>
        private int maxSteps = 5;
        /// <summary>
        /// Not kept in view state, so it is true only during the postback whose deploy click set
        /// it; click events run before PreRender, which reads it.
        /// </summary>
        private bool deployRequested = false;

        /// <summary>
        /// Each control field is assigned in InitializeControls by its markup ID, so a renamed ID
        /// in the markup must be renamed in the lookup strings as well.
        /// </summary>
        private Literal FinalReportWrapper;
        private Literal StepNumberText;
        private Panel StepOverview;
        private Panel StepDeploymentMethod;
        private Panel WrapIncludesFiles;
        private Panel WrapIncludesKenticoActions;
        private Panel StepDependencies;
        private Panel StepBackup;
        private Panel pnlDiffCompleteNoAutoDepError;
        private Panel WrapRightSide;
        private Panel WrapDependencies;
        private Repeater dlRightSlideOut;
        private CheckBox ckbBackupFileSystem;
        private CheckBox ckbBackupDatabase;
        private CheckBox ckbBackupDynamicComponents;
        private CMS.ExtendedControls.LocalizedButton btnNext;
        private CMS.ExtendedControls.LocalizedButton btnBack;
        private CMS.ExtendedControls.LocalizedButton btnDeploy;
        private CMS.ExtendedControls.LocalizedButton btnClose;
        private CMS.ExtendedControls.LocalizedButton btnCloseAndRerunCompare;
        private Literal litStepHeader;
        private Literal lblConnectionDetails;
        private Literal litTempDeployFolder;
        private Literal SourceServerTitle;
        private Literal SourceServerUrl;
        private Literal TargetServerTitle;
        private Literal TargetServerUrl;
        private Literal lblWillInclude;
        private Literal lblWillFiles;
        private Literal lblWillDatabase;
        private Literal lblWillExclude;
        private Literal lblWillIgnore;
        private Literal litDiffCompleteNoAutoDepError;
        /// <summary>
        /// Their Visible values, set in LoadBackupOptions, decide which backup checkboxes
        /// SaveBackupSettings requires to be checked.
        /// </summary>
        private Literal WrapBackupDatabase;
        private Literal WrapBackupFileSystem;
        private Panel mpeError;
        private Literal litMpeBody;
        private Panel pnlDifferentUser;
        /// <summary>
        /// The value "Other" means files are deployed as another Windows user, which reveals
        /// pnlDifferentUser and makes SaveActiveFileSettings check the typed credentials.
        /// </summary>
        private RadioButtonList radFileDeploymentMethod;
        private TextBox txtSystemName;
        private TextBox txtSystemPassword;
        private TextBox txtSystemDomain;

        /// <summary>
        /// The getter puts an empty ToolkitSiteInfo into view state when none is stored, so reads
        /// before the first-load assignment get an object rather than null.
        /// </summary>
        private ToolkitSiteInfo CurrentTargetSite
        {
            get
            {
                if (ViewState[Constants.CURRENT_TARGET_SITE_VIEWSTATE_KEY] == null)
                {
                    ViewState[Constants.CURRENT_TARGET_SITE_VIEWSTATE_KEY] = new ToolkitSiteInfo();
                }

                return ValidationHelper.GetValue<ToolkitSiteInfo>(ViewState[Constants.CURRENT_TARGET_SITE_VIEWSTATE_KEY]);
            }
            set { ViewState[Constants.CURRENT_TARGET_SITE_VIEWSTATE_KEY] = value; }
        }

        private ToolkitSiteInfo CurrentSourceSite
        {
            get
            {
                if (ViewState[Constants.CURRENT_SOURCE_SITE_VIEWSTATE_KEY] == null)
                {
                    ViewState[Constants.CURRENT_SOURCE_SITE_VIEWSTATE_KEY] = new ToolkitSiteInfo();
                }

                return ValidationHelper.GetValue<ToolkitSiteInfo>(ViewState[Constants.CURRENT_SOURCE_SITE_VIEWSTATE_KEY]);
            }
            set { ViewState[Constants.CURRENT_SOURCE_SITE_VIEWSTATE_KEY] = value; }
        }

        /// <summary>
        /// Code in this page sets properties on the object this getter returns (for example
        /// Settings.SupportsDeploy = ...) and never assigns Settings itself, so the getter must
        /// hand back the stored object for those changes to last.
        /// </summary>
        private DeploymentSettings Settings
        {
            get
            {
                if (ViewState[Constants.DEPLOYMENT_SETTINGS_VIEWSTATE_KEY] == null)
                {
                    ViewState[Constants.DEPLOYMENT_SETTINGS_VIEWSTATE_KEY] = new DeploymentSettings();
                }

                return ValidationHelper.GetValue<DeploymentSettings>(ViewState[Constants.DEPLOYMENT_SETTINGS_VIEWSTATE_KEY]);
            }
            set { ViewState[Constants.DEPLOYMENT_SETTINGS_VIEWSTATE_KEY] = value; }
        }

        /// <summary>
        /// Built from the query string on every request rather than from dialogUniqueID, so it
        /// yields the same key on each postback; with DialogUniqueID "abc" it is "abc" followed by
        /// TildeSplitter and "WindowsPassword".
        /// </summary>
        private string WindowsPasswordSessionKey => QueryHelper.GetString("DialogUniqueID", string.Empty) + VelbeTo.Tools.UI.Constants.TildeSplitter + "WindowsPassword";

        /// <summary>
        /// Defaults to Summary when nothing is stored. Page_PreRender checks the raw
        /// ViewState["CurrentStep"] entry to detect the first render, so reading this getter before
        /// that check would store Summary and make the first render look like a postback.
        /// </summary>
        private Steps CurrentStep
        {
            get
            {
                if (ViewState["CurrentStep"] == null)
                {
                    ViewState["CurrentStep"] = Steps.Summary;
                }

                return (Steps)ViewState["CurrentStep"];
            }
            set { ViewState["CurrentStep"] = value; }
        }

        /// <summary>
        /// The numbers matter: Next and Back move by adding or subtracting one, the counter shows
        /// the value minus one, and Deploy is the last value, past which Next does not move.
        /// </summary>
        private enum Steps
        {
            Summary = 1,
            DeploymentMethod = 2,
            Backups = 3,
            Dependencies = 4,
            FinalReview = 5,
            Deploy = 6
        }
        #endregion

        #region Control Element Accessors
        /// <summary>
        /// Called at the start of Page_PreRender and of the Back and Next click handlers, because
        /// those handlers run before PreRender and the fields are not kept from the previous
        /// request.
        /// </summary>
        private void InitializeControls()
        {
            //Step 0 - no step
            FinalReportWrapper = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "FinalReportWrapper");
            StepNumberText = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "StepNumberText");

            //Step 1 - Overview
            StepOverview = (Panel)Common.UI.ControlHelper.FindControlRecursive(Page, "StepOverview");

            //Step 2 - Deployment Method
            StepDeploymentMethod = (Panel)Common.UI.ControlHelper.FindControlRecursive(Page, "StepDeploymentMethod");
            WrapIncludesFiles = (Panel)Common.UI.ControlHelper.FindControlRecursive(Page, "WrapIncludesFiles");
            WrapIncludesKenticoActions = (Panel)Common.UI.ControlHelper.FindControlRecursive(Page, "WrapIncludesKenticoActions");

            //Step 4 - Dependencies
            StepDependencies = (Panel)Common.UI.ControlHelper.FindControlRecursive(Page, "StepDependencies");

            //Step 3 - Backups
            StepBackup = (Panel)Common.UI.ControlHelper.FindControlRecursive(Page, "StepBackup");

            // Shared by DeploymentActionHelper and LoadDefaultFileDeploySettings, so either one
            // can show this error panel or change its text.
            pnlDiffCompleteNoAutoDepError = (Panel)Common.UI.ControlHelper.FindControlRecursive(Page, "pnlDiffCompleteNoAutoDepError");
            WrapRightSide = (Panel)Common.UI.ControlHelper.FindControlRecursive(Page, "WrapRightSide");
            WrapDependencies = (Panel)Common.UI.ControlHelper.FindControlRecursive(Page, "WrapDependencies");
            dlRightSlideOut = (Repeater)Common.UI.ControlHelper.FindControlRecursive(Page, "dlRightSlideOut");

            ckbBackupFileSystem = (CheckBox)Common.UI.ControlHelper.FindControlRecursive(Page, "ckbBackupFileSystem");
            ckbBackupDatabase = (CheckBox)Common.UI.ControlHelper.FindControlRecursive(Page, "ckbBackupDatabase");
            ckbBackupDynamicComponents = (CheckBox)Common.UI.ControlHelper.FindControlRecursive(Page, "ckbBackupDynamicComponents");

            btnNext = (CMS.ExtendedControls.LocalizedButton)Common.UI.ControlHelper.FindControlRecursive(Page, "btnNext");
            btnBack = (CMS.ExtendedControls.LocalizedButton)Common.UI.ControlHelper.FindControlRecursive(Page, "btnBack");
            btnDeploy = (CMS.ExtendedControls.LocalizedButton)Common.UI.ControlHelper.FindControlRecursive(Page, "btnDeploy");
            btnClose = (CMS.ExtendedControls.LocalizedButton)Common.UI.ControlHelper.FindControlRecursive(Page, "btnClose");
            btnCloseAndRerunCompare = (CMS.ExtendedControls.LocalizedButton)Common.UI.ControlHelper.FindControlRecursive(Page, "btnCloseAndRerunCompare");

            litStepHeader = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "litStepHeader");
            lblConnectionDetails = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "lblConnectionDetails");
            litTempDeployFolder = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "litTempDeployFolder");
            SourceServerTitle = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "SourceServerTitle");
            SourceServerUrl = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "SourceServerUrl");
            TargetServerTitle = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "TargetServerTitle");
            TargetServerUrl = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "TargetServerUrl");
            lblWillInclude = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "lblWillInclude");
            lblWillFiles = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "lblWillFiles");
            lblWillDatabase = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "lblWillDatabase");
            lblWillExclude = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "lblWillExclude");
            lblWillIgnore = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "lblWillIgnore");
            litDiffCompleteNoAutoDepError = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "litDiffCompleteNoAutoDepError");
            WrapBackupDatabase = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "WrapBackupDatabase");
            WrapBackupFileSystem = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "WrapBackupFileSystem");
            txtSystemName = (TextBox)Common.UI.ControlHelper.FindControlRecursive(Page, "txtSystemName");
            txtSystemPassword = (TextBox)Common.UI.ControlHelper.FindControlRecursive(Page, "txtSystemPassword");
            txtSystemDomain = (TextBox)Common.UI.ControlHelper.FindControlRecursive(Page, "txtSystemDomain");
            mpeError = (Panel)Common.UI.ControlHelper.FindControlRecursive(Page, "mpeError");
            litMpeBody = (Literal)Common.UI.ControlHelper.FindControlRecursive(Page, "litMpeBody");

            // Also called alone from the radio-button change handler, which needs only these two
            // controls.
            FindCredentialControls();
        }

        private void FindCredentialControls()
        {
            pnlDifferentUser = (Panel)Common.UI.ControlHelper.FindControlRecursive(Page, "pnlDifferentUser");
            radFileDeploymentMethod = (RadioButtonList)Common.UI.ControlHelper.FindControlRecursive(Page, "radFileDeploymentMethod");
        }
        #endregion

        #region Control Load
        /// <summary>
        /// Runs in PreRender so that any click handler of this postback has already changed
        /// CurrentStep or set deployRequested; the step it finds here decides what is loaded and
        /// shown.
        /// </summary>
        protected void Page_PreRender(object sender, System.EventArgs e)
        {
            InitializeControls();

            //Setup Header Text
            PageTitle.IsDialog = true;
            PageTitle.TitleText = GetString("CompareDeploy.GridTitle");

            // Assigned only on the first render; on later postbacks the report list comes from
            // view state and this stays unused.
            List<Tuple<string, string, string, string>> supportedObjectTypes;

            //NOTE: First time load, fill report data stuff.  After that, viewstate holds data.
            if (ViewState["CurrentStep"] == null)
            {
               //First-time load, retrieve important port info.
                Settings.SupportsDeploy = QueryHelper.GetBoolean("SupportsDeploy", false);
                CurrentSourceSite = ToolkitSiteInfoProvider.GetToolkitSiteInfo(QueryHelper.GetGuid("sourceSiteGuid", Guid.Empty));
                CurrentTargetSite = ToolkitSiteInfoProvider.GetToolkitSiteInfo(QueryHelper.GetGuid("targetSiteGuid", Guid.Empty));
                // Every session key below is this ID, then TildeSplitter, then a constant name,
                // which matches what the opener of the dialog stored.
                dialogUniqueID = QueryHelper.GetString("DialogUniqueID", string.Empty);

                //Grab the current step of the wizard
                CurrentStep = Steps.Summary;

                //Determine Settings
                Settings.TargetServerId = ValidationHelper.GetInteger(DeploymentReportHelper.GetValueFromSession(dialogUniqueID + VelbeTo.Tools.UI.Constants.TildeSplitter + Constants.SESSION_VAR_TARGET_SERVER, Constants.SESSION_VAR_TARGET_SERVER), -1);
                // TargetServerId is -1 when the session value is not an integer; when deploy is
                // supported, LoadDefaultFileDeploySettings then overwrites it through
                // GetTargetStagingServer.
                if (Settings.SupportsDeploy)
                {
                    LoadDefaultFileDeploySettings();
                }

                // The report is the selected items, then the failed dependencies, then the
                // deployed items, each parsed against the supported object types read just above.
                diffReportData = new List<DeploymentObjectInfo>();
                supportedObjectTypes = DeploymentReportHelper.GenerateListFromNotes(dialogUniqueID, Constants.SESSION_VAR_SUPPORTED_OBJECT_TYPES);
                diffReportData.AddRange(DeploymentReportHelper.GenerateListFromInput(dialogUniqueID, Constants.SESSION_VAR_SELECTED_ITEMS, supportedObjectTypes));
                diffReportData.AddRange(DeploymentReportHelper.GenerateListFromInput(dialogUniqueID, Constants.SESSION_VAR_FAILED_DEPENDENCIES, supportedObjectTypes));
                diffReportData.AddRange(DeploymentReportHelper.GenerateListFromInput(dialogUniqueID, Constants.SESSION_VAR_DEPLOYED_ITEMS, supportedObjectTypes));

                // Once copied, the five session entries are removed, so from here on the report
                // data exists only in this page's view state.
                HttpContext.Current.Session.Remove(dialogUniqueID + VelbeTo.Tools.UI.Constants.TildeSplitter + Constants.SESSION_VAR_TARGET_SERVER);
                HttpContext.Current.Session.Remove(dialogUniqueID + VelbeTo.Tools.UI.Constants.TildeSplitter + Constants.SESSION_VAR_SELECTED_ITEMS);
                HttpContext.Current.Session.Remove(dialogUniqueID + VelbeTo.Tools.UI.Constants.TildeSplitter + Constants.SESSION_VAR_FAILED_DEPENDENCIES);
                HttpContext.Current.Session.Remove(dialogUniqueID + VelbeTo.Tools.UI.Constants.TildeSplitter + Constants.SESSION_VAR_DEPLOYED_ITEMS);
                HttpContext.Current.Session.Remove(dialogUniqueID + VelbeTo.Tools.UI.Constants.TildeSplitter + Constants.SESSION_VAR_SUPPORTED_OBJECT_TYPES);

                // Stored under the final report key; LoadDependencies, LoadDependenciesInfo and
                // the step loads read and rewrite this entry.
                ViewState[Constants.FINAL_DIFF_REPORT_VIEWSTATE_KEY] = diffReportData;
            }
            else
            {
                // Later postbacks reuse the stored list; it is modified in place by the dependency
                // and deploy steps.
                diffReportData = (List<DeploymentObjectInfo>)ViewState[Constants.FINAL_DIFF_REPORT_VIEWSTATE_KEY];
            }

            //Always Hide h2 but show individual as needed
            FinalReportWrapper.Visible = false;

            // Content is loaded before LoadStep runs. LoadStep only changes Visible and resource
            // strings, so the Enabled values set by loaders such as DeploymentActionHelper and
            // LoadDeploymentMethod stay in effect.
            switch (CurrentStep)
            {
                case Steps.Summary:
                    LoadSummary(false);
                    break;
                case Steps.DeploymentMethod:
                    LoadDeploymentMethod();
                    break;
                case Steps.Backups:
                    LoadBackupOptions();

                    break;
                case Steps.Dependencies:
                    LoadDependencies();
                    break;
                case Steps.FinalReview:
                    LoadSummary(isFinalReport: true);
                    break;
                case Steps.Deploy:
                    // Only the postback of the deploy button deploys; later postbacks show the results again.
                    if (deployRequested)
                    {
                        StartDeploy();
                    }
                    else
                    {
                        // A postback while already on the Deploy step only renders the report
                        // again with deployComplete wording, from the stored list.
                        GenerateReport(true, true, diffReportData);
                    }
                    break;
                default:
                    // Reached only for a step value outside the enum; the raw step name is shown
                    // as text.
                    FinalReportWrapper.Text = CurrentStep.ToString();
                    FinalReportWrapper.Visible = true;
                    break;
            }

            LoadStep(CurrentStep);

            // Registers the client scripts for this report page on every render.
            Common.ResourceHelper.Register_CompareDeploymentReport(Page.ClientScript);
        }

        /// <summary>
        /// stepName is a resource key; an empty key hides the counter. Example: Backups (value 3)
        /// passes stepNumber 2, so the text is formatted with 2, maxSteps 5 and the localized
        /// backup header.
        /// </summary>
        private void ShowStepsUpdate(int stepNumber, string stepName)
        {
            if (string.IsNullOrEmpty(stepName))
            {
                StepNumberText.Visible = false;
            }
            else
            {
                StepNumberText.Text = string.Format(GetString("CompareDeploy.StepCountReport"), stepNumber, maxSteps, GetString(stepName));
                StepNumberText.Visible = true;
            }
        }

        /// <summary>
        /// Every step panel and button is hidden and given its default text first, and then only
        /// the current step's parts are shown, so nothing visible is left over from the previous
        /// step.
        /// </summary>
        private void LoadStep(Steps step)
        {
            //Hide All Wizard Steps
            StepOverview.Visible = false;
            StepDeploymentMethod.Visible = false;
            StepDependencies.Visible = false;
            StepBackup.Visible = false;

            // Default texts are restored on every render; the Summary branch below swaps in its
            // own.
            btnNext.ResourceString = "CompareDeploy.BtnReDeploy";
            btnNext.Visible = false;

            btnBack.ResourceString = "CompareDeploy.BtnCloseRerun";
            btnBack.Visible = false;

            btnDeploy.Visible = false;
            btnClose.Visible = false;

            // The header is hidden on Summary; Back is hidden on Summary and on Deploy, so the
            // wizard cannot step back after a deployment.
            litStepHeader.Visible = step != Steps.Summary;
            btnBack.Visible = (step != Steps.Summary) && (step != Steps.Deploy);

            switch (step)
            {
                case Steps.Summary:
                    btnClose.Visible = true;
                    StepOverview.Visible = true;
                    btnNext.Visible = true;

                    if (Settings.SupportsDeploy)
                    {
                        btnNext.ResourceString = "CompareDeploy.BtnMoveToDeploy";
                    }
                    else
                    {
                        btnNext.ResourceString = "CompareDeploy.BtnCloseCompareAgain";
                        // SupportsDeploy is fixed on the first render, so without deploy support
                        // Next stays disabled and the wizard never leaves the summary.
                        btnNext.Enabled = false;
                    }
                    break;
                case Steps.DeploymentMethod:
                    // Summary is not counted as a numbered step, hence the minus one.
                    ShowStepsUpdate((int)CurrentStep - 1, "CompareDeploy.DeployMethodHeader");
                    //Setup the current step
                    StepDeploymentMethod.Visible = true;
                    // These flags were set by SetDeploymentMethod when the summary's report was
                    // generated and come back through Settings in view state, since this step does
                    // not generate the report.
                    WrapIncludesFiles.Visible = Settings.HasFilesInDeployment;
                    WrapIncludesKenticoActions.Visible = Settings.HasKenticoObjectsInDeployment;
                    btnNext.Visible = true;
                    break;
                case Steps.Backups:
                    ShowStepsUpdate((int)CurrentStep - 1, "CompareDeploy.BackupSettingsHeader");
                    StepBackup.Visible = true;
                    btnNext.Visible = true;
                    break;
                case Steps.Dependencies:
                    ShowStepsUpdate((int)CurrentStep - 1, "CompareDeploy.DependenciesHeader");
                    StepDependencies.Visible = true;
                    btnNext.Visible = true;
                    break;
                case Steps.FinalReview:
                    ShowStepsUpdate((int)CurrentStep - 1, "CompareDeploy.FinalReview");
                    btnClose.Visible = true;
                    StepOverview.Visible = true;
                    btnDeploy.Visible = true;
                    break;
                case Steps.Deploy:
                    ShowStepsUpdate((int)CurrentStep - 1, "CompareDeploy.Deploying");
                    btnClose.Visible = true;
                    StepOverview.Visible = true;
                    // Unlike the other buttons, LoadStep never sets this one back to hidden.
                    btnCloseAndRerunCompare.Visible = true;
                    break;
                default:
                    ShowStepsUpdate((int)CurrentStep - 1, CurrentStep.ToString());
                    btnNext.Visible = true;
                    break;
            }
        }

        #endregion

        #region Summary
        /// <summary>
        /// Serves both the opening summary and the final review; only isFinalReport differs. It
        /// fills the source and target headers, renders the report and reports usage counts on
        /// every render of these two steps.
        /// </summary>
        private void LoadSummary(bool isFinalReport)
        {
            SourceServerTitle.Text = CurrentSourceSite.ToolkitSiteDisplayName;
            SourceServerUrl.Text = CurrentSourceSite.ToolkitSiteUrl;
            TargetServerTitle.Text = CurrentTargetSite.ToolkitSiteDisplayName;
            TargetServerUrl.Text = CurrentTargetSite.ToolkitSiteUrl;

            GenerateReport(isFinalReport, false, diffReportData);

            // Counts are Add, Update and File items plus items with notes; for example two Add
            // items, one File item and one note give 2, 0, 1 and 1.
            Services.TrackUsageCompareDeploymentReport(
                CurrentSourceSite.ToolkitSiteGUID,
                CurrentTargetSite.ToolkitSiteGUID,
                diffReportData.Count(i => i.ToolkitAction == Core.Enums.ToolkitAction.Add),
                diffReportData.Count(i => i.ToolkitAction == Core.Enums.ToolkitAction.Update),
                diffReportData.Count(i => i.ToolkitAction == Core.Enums.ToolkitAction.File),
                diffReportData.Count(i => !string.IsNullOrEmpty(i.Notes)));
        }

        /// <summary>
        /// The five labels are emptied first so each render starts from nothing. The three helper
        /// calls then fill them from the Add, Update and File subsets, each call also getting the
        /// whole list, and SetDeploymentMethod and DeploymentActionHelper run afterwards on the
        /// result.
        /// </summary>
        private void GenerateReport(bool finalReport, bool deployComplete, List<DeploymentObjectInfo> data)
        {
            lblWillInclude.Text = lblWillExclude.Text = lblWillFiles.Text = lblWillDatabase.Text = lblWillIgnore.Text = string.Empty;

            string includeLabel = GetString("CompareDeploy.LabelWillInclude");
            string excludeLabel = GetString("CompareDeploy.LabelWillExclude");
            string resultIgnore = GetString("Action.Ignore");

            // After a deployment the same report is shown with wording that reports success or
            // failure instead of intent.
            if (deployComplete)
            {
                includeLabel = GetString("CompareDeploy.LabelHasSuccessfullyIncluded");
                excludeLabel = GetString("CompareDeploy.LabelHasNotSuccessfullyIncluded");
                resultIgnore = GetString("Action.IgnoredBecauseOthers");
            }

            // The helper's literals are objects, files, database objects, pages and custom-table rows, in that order.
            DeploymentReportHelper.AddItemsToReport(finalReport, deployComplete, GetString("CompareDeploy.ForTableHeaderData"), includeLabel,
                data, data.Where(obj => obj.ToolkitAction == Core.Enums.ToolkitAction.Add).ToList(), lblWillInclude,
                lblWillFiles, lblWillDatabase, lblWillExclude, lblWillIgnore);

            // Update items go through the same helper, with the exclude wording as their result
            // label.
            DeploymentReportHelper.AddItemsToReport(finalReport, deployComplete, GetString("CompareDeploy.LabelFilesChange"), excludeLabel,
                data, data.Where(obj => obj.ToolkitAction == Core.Enums.ToolkitAction.Update).ToList(), lblWillInclude,
                lblWillFiles, lblWillDatabase, lblWillExclude, lblWillIgnore);

            // File items go through the same helper, with the ignore wording as their result
            // label.
            DeploymentReportHelper.AddItemsToReport(finalReport, deployComplete, GetString("CompareDeploy.DatabaseObjectsChange"), resultIgnore,
                data, data.Where(obj => obj.ToolkitAction == Core.Enums.ToolkitAction.File).ToList(), lblWillInclude,
                lblWillFiles, lblWillDatabase, lblWillExclude, lblWillIgnore);

            //hide show headings as needed
            DeploymentReportHelper.HideShowHeadingsAsNeeded("_lblWillIncludeHeader", GetString("CompareDeploy.HeaderObjects"), lblWillInclude);
            // Each call pairs a heading element ID with its label, so every section gets its
            // heading.
            DeploymentReportHelper.HideShowHeadingsAsNeeded("_lblWillIgnoreHeader", GetString("CompareDeploy.HeaderCustomTableData"), lblWillIgnore);
            DeploymentReportHelper.HideShowHeadingsAsNeeded("_lblWillExcludeHeader", GetString("CompareDeploy.HeaderPages"), lblWillExclude);
            DeploymentReportHelper.HideShowHeadingsAsNeeded("_lblWillDatabaseHeader", GetString("CompareDeploy.HeaderDatabase"), lblWillDatabase);
            DeploymentReportHelper.HideShowHeadingsAsNeeded("_lblWillFilesHeader", GetString("CompareDeploy.HeaderFiles"), lblWillFiles);

            //Need to deside right then and there - The deployment method
            SetDeploymentMethod();

            // Runs last so the Deploy button's state matches the list that was just rendered.
            DeploymentActionHelper(data);
        }

        /// <summary>
        /// The flags come from which report labels ended up non-empty, not from the list itself. If
        /// only the files label has text, only HasFilesInDeployment is true; these flags drive the
        /// deployment-method panels and the backup checkboxes.
        /// </summary>
        private void SetDeploymentMethod()
        {
            Settings.HasFilesInDeployment = !string.IsNullOrEmpty(lblWillFiles.Text);
            Settings.HasKenticoObjectsInDeployment = !string.IsNullOrEmpty(lblWillInclude.Text) ||
                !string.IsNullOrEmpty(lblWillExclude.Text) || !string.IsNullOrEmpty(lblWillIgnore.Text);
            Settings.HasDatabaseObjectsInDeployment = !string.IsNullOrEmpty(lblWillDatabase.Text);
        }

        /// <summary>
        /// Deploy is disabled when the list is empty or when every item is marked Failed. With 3
        /// items of which 3 failed it is disabled; with 3 items of which 2 failed it stays enabled.
        /// On the first render this runs after LoadDefaultFileDeploySettings, so it decides the
        /// error panel's final visibility and text for that render.
        /// </summary>
        private void DeploymentActionHelper(List<DeploymentObjectInfo> data)
        {
            btnDeploy.Enabled = true;
            int totalItems = data.Count;
            int failedItems = data.Count(obj => obj.ToolkitDependencyAction == Core.Enums.ToolkitDependencyAction.Failed);

            if (totalItems == 0)
            {
                btnDeploy.Enabled = false;
            }
            else if (totalItems == failedItems)
            {
                btnDeploy.Enabled = false;
            }

            if (!btnDeploy.Enabled)
            {
                pnlDiffCompleteNoAutoDepError.Visible = true;
                litDiffCompleteNoAutoDepError.Text = GetString("CompareDeploy.DiffCompletePrereqError");
            }
            else
            {
                pnlDiffCompleteNoAutoDepError.Visible = false;
            }
        }
        #endregion

        #region Dependencies
        /// <summary>
        /// The approache here for teh dependency is a little unique because we have a Repeater that shows the left most items
        /// plus their children.  So for the left list, we need to compare the data set we have (diffReportData) against the
        /// parent structure we'll be building up here (the var data).  The left list only shows things where these is a 
        /// mis-match, such as both exist, but the left doesn't exist where the right does, or vice-verse.  However, we
        /// still need to build up the parent "data" list, because we'll need it to continue to update the res of the
        /// page (such as the grid on the right side to the right)
        /// </summary>
        private void LoadDependencies()
        {
            // Items with IncludedOriginally false, such as dependencies added by an earlier pass
            // through this step, are dropped, so each visit rebuilds from the items that were
            // included originally.
            diffReportData.RemoveAll(obj => !obj.IncludedOriginally);
            // Default layout is the expanded dependency column with the right grid removed; the
            // classes are swapped further down only when dependencies are found.
            WrapRightSide.CssClass = "ColRightGridRemove";
            WrapDependencies.CssClass = "ColLeftDepsExpand";
            dlRightSlideOut.Visible = false;

            List<DeploymentObjectInfo> finalListOfObjects = new List<DeploymentObjectInfo>();

            // One new profile is shared by every helper lookup in this method and by the grid
            // script generated at the end.
            var tempProfile = new Core.CompareProfile();

            // Items whose short type can act as a parent become root entries. They are new objects
            // carrying only Guid, Type, SourceId and FullCodeName, so later changes to the roots
            // leave the diffReportData entries untouched.
            var possibleParents = CompareHelper.GetPossibleParentTypes(getOnlyOldWayOfCoding: false);

            var selectedItemsWithSpecificParents = diffReportData
                .Where(obj => possibleParents.Contains(obj.ShortType))
                .ToList();

            if (selectedItemsWithSpecificParents != null && selectedItemsWithSpecificParents.Count > 0)
            {
                var clones = selectedItemsWithSpecificParents.Select(obj => new DeploymentObjectInfo
                    {
                        Guid = obj.Guid,
                        Type = obj.Type,
                        SourceId = obj.SourceId,
                        FullCodeName = obj.FullCodeName
                    });
                finalListOfObjects.AddRange(clones.ToList());
            }


            //Get a list of all teh parent objects (such as Document Parents)
            var possibleParentsForSelectedItems = diffReportData
                .GroupBy(obj =>
                    new Tuple<string, bool>(CompareHelper.GetParentNameFromObjectName(obj.FullCodeName).ToLower(), obj.IsDependencyItem))
                .Where(item => item.Key.Item2)
                .Select(item => item.Key.Item1)
                .ToList();

            // The grouping above keeps each distinct lowercased parent name among items with
            // IsDependencyItem set; for example, dependency items whose parents are "A" and "a"
            // give the single entry "a".
            var typesThatNeedParentComparisons = CompareHelper.GetTypesThatNeedParents(getOnlyOldWayOfCoding: false);
            // Only this narrower list is used below, to look up parents by type and source ID.
            var typesThatNeedSiteComparisons = CompareHelper.GetTypesThatNeedParents(getOnlyOldWayOfCoding: true);

            //First, check and see if our parents even need to be checked since we may have selected a lower level
            //object (Such as document alias isntead of the actual document with its folder path)
            bool updateDataViewstate = false;
            // For each item of these types, its parent on the source site is looked up. A parent
            // becomes a new root unless a root with the same Type and FullCodeName, compared with
            // case-sensitive Equals, already exists. The flag is set for every parent found, even
            // one that was already present.
            foreach (var obj in diffReportData
                .Where(obj => typesThatNeedSiteComparisons.Contains(obj.ShortType)))
            {
                var parent = CompareHelper.GetParentByTypeAndId(CurrentSourceSite, tempProfile, obj.ShortType, obj.SourceId, TrackUsage: true);
                if (parent != null)
                {
                    updateDataViewstate = true;

                    var found = finalListOfObjects.Any(a => a.Type.Equals(parent.Type) && a.FullCodeName.Equals(parent.FullName));
                    if (!found )
                    {
                        finalListOfObjects.Add(
                            new DeploymentObjectInfo
                            {
                                Guid = parent.Guid,
                                Type = parent.Type,
                                SourceId = parent.Id,
                                FullCodeName = parent.FullName
                            });
                    }
                }
            }

            if (updateDataViewstate)
            {
                // Saves the list, now without the items dropped at the top of this method, under
                // the final report key.
                ViewState[Constants.FINAL_DIFF_REPORT_VIEWSTATE_KEY] = diffReportData;
            }

            //Now do the ones by name, which could be members or fields
            if (possibleParentsForSelectedItems != null && possibleParentsForSelectedItems.Count > 0)
            {
                // Parent names are already lowercased and distinct, so one Remove per root is
                // enough to drop the names that existing roots cover.
                foreach (var obj in finalListOfObjects)
                {
                    possibleParentsForSelectedItems.Remove(obj.FullCodeName.ToLower());
                }

                //Now, foreach of the parent names we don't have, add them in.
                if (possibleParentsForSelectedItems.Count > 0)
                {
                    foreach (var parentCodeName in possibleParentsForSelectedItems)
                    {
                        // Parents that cannot be found by code name are skipped without any
                        // message.
                        var parent = CompareHelper.GetParentByCodeName(CurrentSourceSite, tempProfile, parentCodeName);
                        if (parent != null)
                        {
                            finalListOfObjects.Add(
                                new DeploymentObjectInfo
                                {
                                    Guid = parent.Guid,
                                    Type = parent.Type,
                                    SourceId = parent.Id,
                                    FullCodeName = parent.FullName
                                });
                        }
                    }
                }
            }
            

            //Check for all the child dependencies that we do not have objects for yet.  For example, if we
            //have a class object, but it doens't come with a class resource object assigned by default.
            bool hasDependencies = false;
            // For each root, its compare results become its children. hasDependencies turns true
            // when a root was not originally included or when any compared object is not already
            // in the report.
            if (finalListOfObjects != null && finalListOfObjects.Count > 0)
            {
                foreach (var rootObject in finalListOfObjects)
                {
                    if (!rootObject.IncludedOriginally)
                    {
                        hasDependencies = true;
                    }

                    // The result holds four groups: Source (only on the source site), Changed,
                    // Identical (both sites, so both IDs), and Target (only on the target site).
                    // Each group is passed with its own compare-result and deployment-result keys.
                    dynamic compares = CompareHelper.GetParentChildCompareList(CurrentSourceSite, CurrentTargetSite,
                        tempProfile, rootObject.ShortType, rootObject.ShortCodeName);
                    // Children are rebuilt on every pass, so nothing from a previous visit carries
                    // over.
                    rootObject.Children = new List<DeploymentObjectInfo>();
                    // Overwritten by each GetSourceOrTarget call through ref, so it always
                    // describes the latest compared object.
                    bool bFound = false;

                    foreach (Core.CompareObjectInfo source in compares.Properties.Source)
                    {
                        GetSourceOrTarget(rootObject, source.KCID, source.Guid, source.Id,
                            null, source.Type, source.FullName, source.Display, "CompareDeploy.LabelHasErrors", "CompareDeploy.LabelFilesChange", ref bFound);
                        if (!bFound)
                        {
                            hasDependencies = true;
                        }
                    }

                    foreach (ComparisonObjectInfo modified in compares.Properties.Changed)
                    {
                        GetSourceOrTarget(rootObject, modified.KCID, modified.Guid, modified.Id,
                            modified.RightObjectId, modified.Type, modified.FullName, modified.Display, "CompareDeploy.HasDifferences", "CompareDeploy.ForTableHeaderData", ref bFound);
                        if (!bFound)
                        {
                            hasDependencies = true;
                        }
                    }

                    foreach (ComparisonObjectInfo identical in compares.Properties.Identical)
                    {
                        GetSourceOrTarget(rootObject, identical.KCID, identical.Guid, identical.Id,
                            identical.RightObjectId, identical.Type, identical.FullName, identical.Display, "CompareDeploy.IdenticalNoNeedToDeploy", "CompareDeploy.ForTableHeaderData", ref bFound);
                        if (!bFound)
                        {
                            hasDependencies = true;
                        }
                    }

                    // Target-only objects have no source ID and get FAIL_DEPENDENCY as their
                    // deployment result, the same constant that ProcessRepeater and
                    // OnCheckboxListItemBound look for in cell text.
                    foreach (Core.CompareObjectInfo target in compares.Properties.Target)
                    {
                        GetSourceOrTarget(rootObject, target.KCID, target.Guid, null, target.Id, target.Type, target.FullName, target.Display,
                            "CompareDeploy.LabelHasErrors", Constants.FAIL_DEPENDENCY, ref bFound);
                        if (!bFound)
                        {
                            hasDependencies = true;
                        }
                    }
                }

                // With dependencies, the columns are swapped, the repeater is bound to the roots,
                // and grid and dialog scripts are registered; without them the default layout is
                // kept.
                if (hasDependencies)
                {
                    WrapRightSide.CssClass = "ColLeftDepsExpand";
                    WrapDependencies.CssClass = "ColRightGridRemove";

                    dlRightSlideOut.Visible = true;
                    dlRightSlideOut.DataSource = finalListOfObjects;
                    dlRightSlideOut.DataBind();

                    ToolkitUIGridHelper.GenerateJavascriptUrlGrids(this.Page, string.Empty, tempProfile, CurrentSourceSite, CurrentTargetSite);
                    ScriptHelper.RegisterDialogScript(Page);
                }
                else
                {
                    WrapRightSide.CssClass = "ColRightGridRemove";
                    WrapDependencies.CssClass = "ColLeftDepsExpand";
                    dlRightSlideOut.Visible = false;
                }
            }
            // The roots and their children are saved under their own key, separate from the final
            // report, for ProcessRepeater to match against on the Next postback. This happens even
            // when the list is empty.
            ViewState["diffReportData"] = finalListOfObjects;
        }

        /// <summary>
        /// First it decides whether the compared object is already in the report, either at the top
        /// level or as a child. If the object is the root itself, it updates the root in place and
        /// returns; otherwise it adds a new child under the root. Either way IncludedOriginally
        /// records whether the object was already in the report.
        /// </summary>
        private void GetSourceOrTarget(DeploymentObjectInfo parent, string kcid, string objectGuid, string sourceObjectId,
            string targetObjectId, string objectType, string fullCodeName, string display, string compareResult,
            string deploymentResult, ref bool doesDependencyExist)
        {
            // A top-level match needs the same type plus a full name equal to the given full name
            // or the given GUID, or a GUID equal to the given GUID.
            doesDependencyExist = diffReportData.Any(obj => 
                obj.Type == objectType &&
                (obj.FullCodeName == fullCodeName ||
                obj.FullCodeName == objectGuid ||
                obj.Guid == objectGuid));

            if (!doesDependencyExist)
            {
                // Child entries also match when their type is the given type with UNDERSCORE in
                // front.
                doesDependencyExist = diffReportData.Any(obj =>
                        obj.Children != null &&
                        obj.Children.Any(itm =>
                            (itm.Type == objectType && itm.FullCodeName == fullCodeName) ||
                            (itm.Type == Constants.UNDERSCORE + objectType && itm.FullCodeName == fullCodeName) ||
                            (itm.Type == objectType && itm.Guid == objectGuid) ||
                            (itm.Type == Constants.UNDERSCORE + objectType && itm.Guid == objectGuid)));
            }

            // Null IDs become empty strings; source-only objects pass a null target ID and
            // target-only objects pass a null source ID.
            sourceObjectId = string.IsNullOrEmpty(sourceObjectId) ? string.Empty : sourceObjectId;
            targetObjectId = string.IsNullOrEmpty(targetObjectId) ? string.Empty : targetObjectId;

            // A root typed UNDERSCORE plus CMS_QUERY also counts as the same type as a compared
            // object of plain CMS_QUERY type.
            if (parent.Type == objectType ||
                (parent.Type == Constants.UNDERSCORE + Constants.CMS_QUERY && objectType == Constants.CMS_QUERY))
            {
                if (parent.FullCodeName == fullCodeName ||
                    parent.FullCodeName == objectGuid ||
                    parent.Guid == objectGuid)
                {
                    parent.Display = display;
                    parent.CompareResult = compareResult;
                    parent.IncludedOriginally = doesDependencyExist;
                    parent.SourceId = sourceObjectId;
                    parent.TargetId = targetObjectId;
                    parent.ToolkitObjectType = Core.Enums.ToolkitObjectType.KenticoObject;
                    parent.SetStagingTaskType(deploymentResult);
                    parent.SetToolkitAction(deploymentResult);
                    parent.SetParentInfo();
                    return;
                }
            }

            // The child records its root's type and code name as its parent.
            DeploymentObjectInfo item = new DeploymentObjectInfo
            {
                Guid = objectGuid,
                SourceId = sourceObjectId,
                TargetId = targetObjectId,
                Type = objectType,
                FullCodeName = fullCodeName,
                Display = display,
                IncludedOriginally = doesDependencyExist,
                CompareResult = compareResult,
                ParentType = parent.Type,
                ParentCode = parent.FullCodeName,
            };
            item.ToolkitObjectType = Core.Enums.ToolkitObjectType.KenticoObject;
            item.SetStagingTaskType(deploymentResult);
            item.SetToolkitAction(deploymentResult);
            item.SetParentInfo();

            parent.Children.Add(item);
        }

        /// <summary>
        /// Walks the posted repeater items, and nested "dlLeft" repeaters through recursion. For
        /// each item it finds the matching object among the stored roots and children and removes
        /// any report entry with the same type and full name. The object goes back into the report
        /// only if its checkbox is checked or it is a failed dependency, so an unchecked,
        /// non-failed dependency ends up out of the report.
        /// </summary>
        private string ProcessRepeater(Repeater rep)
        {
            var dependencyList = (List<DeploymentObjectInfo>)ViewState["diffReportData"];
            var typesThatNeedParents = CompareHelper.GetTypesThatNeedParents(getOnlyOldWayOfCoding: false);
            string errorMessage = string.Empty;

            foreach (RepeaterItem repeaterItem in rep.Items)
            {
                // Header, footer and separator items have no data rows and are skipped.
                if (repeaterItem.ItemType == ListItemType.Item || repeaterItem.ItemType == ListItemType.AlternatingItem)
                {
                    // Items rendered without the properties row carry their data attributes on the
                    // fallback row instead.
                    HtmlTableRow row = (HtmlTableRow)repeaterItem.FindControl("hidProperties");
                    if (row == null)
                    {
                        row = (HtmlTableRow)repeaterItem.FindControl("hidNoGridNoCheckboxPropagation");
                    }

                    CheckBox cb = (CheckBox)repeaterItem.FindControl("cbTurnOffDependency");
                    // The cell text is lowercased before a case-sensitive Contains, so this
                    // matches only when FAIL_DEPENDENCY is lowercase.
                    bool isFailedDependency = ((HtmlTableCell)repeaterItem.FindControl("__cb")).InnerText.ToLower().Contains(Constants.FAIL_DEPENDENCY);

                    bool found = false;
                    if (row != null)
                    {
                        string type = row.Attributes["data-type"].ToString();
                        string fullName = row.Attributes["data-fullname"].ToString();
                        string kcid = row.Attributes["data-kcid"].ToString();

                        // The type, full name and ID from the row's data attributes are matched
                        // against the roots first and then their direct children.
                        DeploymentObjectInfo obj = GetParentChild(dependencyList, type, fullName, kcid);
                        if (obj != null)
                        {
                            // Removing first means re-adding the object below cannot leave two
                            // entries for the same type and full name.
                            diffReportData.RemoveAll(item => item.Type == type && item.FullCodeName == fullName);

                            // Each matched object starts as Skipped and is included only when it
                            // is a failed dependency; the branches below replace the action when
                            // they apply.
                            obj.IncludedOriginally = isFailedDependency;
                            obj.ToolkitDependencyAction = Core.Enums.ToolkitDependencyAction.Skipped;

                            // Types that need parents count as unsupported here and get Ignore
                            // instead of AttemptAndFail when checked.
                            var isSupported = !typesThatNeedParents.Contains(obj.ShortType);
                            var errorResult = string.Empty;

                            // A checked box wins over the failed mark: the object is kept for
                            // deployment and any earlier result text is cleared.
                            if (cb != null && cb.Checked)
                            {
                                found = true;
                                if (isSupported)
                                {
                                    obj.ToolkitDependencyAction = Core.Enums.ToolkitDependencyAction.AttemptAndFail;
                                }
                                else
                                {
                                    obj.ToolkitDependencyAction = Core.Enums.ToolkitDependencyAction.Ignore;
                                }
                                obj.DeploymentResult = string.Empty;
                            }
                            else if (isFailedDependency)
                            {
                                found = true;
                                obj.ToolkitDependencyAction = Core.Enums.ToolkitDependencyAction.Failed;
                                if (isSupported)
                                {
                                    errorResult = string.Format("CompareDeploy.ErrFailedNoToolkitSupport");
                                }
                                else
                                {
                                    errorResult = string.Format("CompareDeploy.ErrorParentHeirarchy", obj.ParentCode);
                                }
                                obj.DeploymentResult = errorResult;
                            }

                            // Only objects that were checked or that failed go back into the
                            // report.
                            if (found) diffReportData.Add(obj);
                        }
                    }

                    Repeater repNest = (Repeater)repeaterItem.FindControl("dlLeft");
                    if (repNest != null)
                    {
                        errorMessage += ProcessRepeater(repNest);
                    }
                }
            }

            return errorMessage;
        }

        /// <summary>
        /// Matches the type together with either the full name or the GUID equal to kcid. Roots are
        /// searched before their direct children, deeper levels are not searched, and the first
        /// match wins; null means no match.
        /// </summary>
        private DeploymentObjectInfo GetParentChild(List<DeploymentObjectInfo> original, string type, string fullName, string kcid)
        {
            DeploymentObjectInfo obj = original.FirstOrDefault(item => item.Type == type && (
                item.FullCodeName == fullName || item.Guid == kcid));
            if (obj != null)
            {
                return obj;
            }
            foreach (var item in original)
            {
                if (item.Children != null)
                {
                    obj = item.Children.FirstOrDefault(child => (
                        child.Type == type && 
                        (child.FullCodeName == fullName ||
                        child.Guid == kcid)));
                    if (obj != null)
                    {
                        return obj;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Click handlers run before Page_PreRender has loaded the report list, so it is read from
        /// view state here first. The processed list is saved back only when no error text comes
        /// back, so a failed Next leaves the stored report as it was.
        /// </summary>
        private string LoadDependenciesInfo()
        {
            diffReportData = (List<DeploymentObjectInfo>)ViewState[Constants.FINAL_DIFF_REPORT_VIEWSTATE_KEY];
            FinalReportWrapper.Text = string.Empty;

            string errorHelp = ProcessRepeater(dlRightSlideOut);

            if (string.IsNullOrEmpty(errorHelp))
            {
                ViewState[Constants.FINAL_DIFF_REPORT_VIEWSTATE_KEY] = diffReportData;
            }

            return errorHelp;
        }

        /// <summary>
        /// Sets the two check columns for each bound row. An originally included item gets a
        /// checked, disabled box in __cbck and a spacer in __cb. Otherwise __cbck gets a checked
        /// box only when the compare-result cell contains FAIL_DEPENDENCY, and a spacer when it
        /// does not. Rows that have a properties row end with an empty __cbck.
        /// </summary>
        protected void OnCheckboxListItemBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item ||
               e.Item.ItemType == ListItemType.AlternatingItem)
            {
                const string appendHTMLChk = "<input type=\"checkbox\" checked=\"checked\" disabled=\"disabled\" />";
                const string appendHTMLClearGap = "<span style=\"height:16px; display:inline-block; width:40px;\"></span>";

                bool hasPropertiesRow = e.Item.FindControl("hidProperties") != null;
                HtmlTableCell __cb = (HtmlTableCell)e.Item.FindControl("__cb");
                HtmlTableCell __cbck = (HtmlTableCell)e.Item.FindControl("__cbck");
                HtmlTableCell labelCell = (HtmlTableCell)e.Item.FindControl("__compareResults");
                // Read from the bound DeploymentObjectInfo, which GetSourceOrTarget set from
                // whether the object was already in the report.
                bool original = (bool)DataBinder.Eval(e.Item.DataItem, "IncludedOriginally");

                //No list, but leave slot open
                if (__cb != null && original)
                {
                    __cbck.InnerHtml = appendHTMLChk;
                    __cb.InnerHtml = appendHTMLClearGap;
                }
                else
                {
                    //No list, fix up the columns
                    if (labelCell.InnerText.Contains(Constants.FAIL_DEPENDENCY))
                    {
                        __cbck.InnerHtml = appendHTMLChk;
                    }
                    else
                    {
                        __cbck.InnerHtml = appendHTMLClearGap;
                    }
                    __cb.InnerHtml = appendHTMLClearGap;
                }

                if (hasPropertiesRow) //Hide the repeater item
                {
                    __cbck.InnerHtml = string.Empty;
                }
            }
        }
        #endregion

        #region Deploy Settings
        /// <summary>
        /// Only the backups that apply are offered: a files-only deployment shows just the
        /// file-system box, and the database box appears for Kentico or database objects. The
        /// dynamic-components box is not touched here.
        /// </summary>
        private void LoadBackupOptions()
        {
            WrapBackupFileSystem.Visible = ckbBackupFileSystem.Visible = Settings.HasFilesInDeployment;
            WrapBackupDatabase.Visible = ckbBackupDatabase.Visible = Settings.HasKenticoObjectsInDeployment || Settings.HasDatabaseObjectsInDeployment;
        }

        #endregion

        #region Deployment
        /// <summary>
        /// Runs only on the first render and only when deploy is supported. It picks the temporary
        /// folder name and looks up the target staging server, showing the error panel when the
        /// resulting ID is below zero.
        /// </summary>
        private void LoadDefaultFileDeploySettings()
        {
            Settings.FileDeploymentTempFolder = Core.Utils.GetTemporaryDeployFolderName();

            dynamic targetServer = GetTargetStagingServer();
            // Below zero covers both a negative ResultID and a ResultID of zero, which leaves the
            // default of -1.
            if (targetServer.TargetServerId < 0)
            {
                litDiffCompleteNoAutoDepError.Text = targetServer.ErrorMessage;
                pnlDiffCompleteNoAutoDepError.Visible = true;
            }
        }

        /// <summary>
        /// Builds a dynamic result with defaults and copies the staging lookup into it and into
        /// Settings, so later steps read the server details from view state. A ResultID of zero
        /// keeps the defaults: ID -1, no message and the Evtenex flag false.
        /// </summary>
        private dynamic GetTargetStagingServer()
        {
            dynamic targetServer = new ExpandoObject();

            targetServer.TargetServerId = -1;
            targetServer.StagingServerError = string.Empty;
            targetServer.ErrorMessage = string.Empty;
            targetServer.UsingEvtenexStagingSetup = false;

            Core.GenericResponse serverResponse = CompareHelper.GetTargetStagingServerId(CurrentSourceSite, CurrentTargetSite);
            if (serverResponse.ResultID != 0)
            {
                targetServer.ErrorMessage = serverResponse.ErrorMessage;
                targetServer.TargetServerId = serverResponse.ResultID;
                targetServer.UsingEvtenexStagingSetup = serverResponse.Properties.UsingEvtenexStagingSetup;
            }

            Settings.TargetServerId = targetServer.TargetServerId;
            // The error text is copied even when ResultID is zero.
            Settings.StagingServerError = serverResponse.ErrorMessage;
            // A zero result (no server) carries none of the server's details.
            if (serverResponse.ResultID != 0)
            {
                Settings.StagingServerAuthenticationMethod = serverResponse.Properties.Auth;
                Settings.StagingServerName = serverResponse.Properties.StagingServerName;
                Settings.StagingServerUsername = serverResponse.Properties.StagingServerUsername;
                Settings.StagingServerUrl = serverResponse.Properties.StagingServerUrl;
            }
            Settings.UsingEvtenexStagingSetup = targetServer.UsingEvtenexStagingSetup;

            return targetServer;
        }

        /// <summary>
        /// Staging is the default method; the toolkit staging method is shown when the Evtenex
        /// setup is used or when no staging details exist at all, meaning the authentication
        /// method, name and error are all empty. That happens when the lookup returned zero with no
        /// message.
        /// </summary>
        private void LoadDeploymentMethod()
        {
            string deployMethod = "CompareDeploy.DeployMethodStaging";
            bool noStagingServer = string.IsNullOrEmpty(Settings.StagingServerAuthenticationMethod) &&
                string.IsNullOrEmpty(Settings.StagingServerName) &&
                string.IsNullOrEmpty(Settings.StagingServerError);
            if (Settings.UsingEvtenexStagingSetup || noStagingServer)
            {
                deployMethod = "CompareDeploy.DeployMethodToolkitStaging";
            }

            string stagingError = string.Empty;
            if (!string.IsNullOrEmpty(Settings.StagingServerError))
            {
                stagingError = string.Format(GetString("CompareDeploy.StagingServerErrorFormat"), Settings.StagingServerError);
                if (Settings.HasKenticoObjectsInDeployment)
                {
                    // A staging error blocks Next only when Kentico objects are being deployed; a
                    // files-only deployment can still go ahead.
                    btnNext.Enabled = false;
                }
            }

            string stagingDetails = string.Empty;
            if (!noStagingServer)
            {
                stagingDetails = string.Format(GetString("CompareDeploy.StagingServerDetailsFormat"),
                    Settings.StagingServerName, Settings.StagingServerUrl, Settings.StagingServerAuthenticationMethod,
                    Settings.StagingServerUsername, stagingError);
            }

            lblConnectionDetails.Text = string.Format(GetString("CompareDeploy.ConnectionDetailsFormat"), GetString(deployMethod), stagingDetails);
            // Shows the partial path of the temporary folder picked on the first render.
            litTempDeployFolder.Text = Core.Utils.GetTemporaryDeployPartialPath(Settings.FileDeploymentTempFolder);
        }

        /// <summary>
        /// Moves back one step, staying on Summary when already there; Page_PreRender then loads
        /// and shows the new step.
        /// </summary>
        protected void btnBack_Click(object sender, EventArgs e)
        {
            InitializeControls();
            Steps newStep = CurrentStep;
            if (CurrentStep != Steps.Summary)
            {
                newStep = (Steps)Enum.ToObject(typeof(Steps), (int)CurrentStep - 1);
            }

            CurrentStep = newStep;

            //Not needed anymore
            mpeError.Visible = false;
        }

        /// <summary>
        /// The next step is worked out first, then the step being left is validated. Any error text
        /// keeps the user on the same step and shows it in the modal panel; for example, leaving
        /// Backups with dynamic components unchecked shows the backup warning and stays on Backups.
        /// On Deploy the step does not change.
        /// </summary>
        protected void btnNext_Click(object sender, EventArgs e)
        {
            InitializeControls();
            Steps newStep = CurrentStep;
            if (CurrentStep != Steps.Deploy)
            {
                newStep = (Steps)Enum.ToObject(typeof(Steps), (int)CurrentStep + 1);
            }

            string errorLabel = string.Empty;
            switch (CurrentStep)
            {
                case Steps.DeploymentMethod:
                    errorLabel = SaveActiveFileSettings();
                    break;
                case Steps.Backups:
                    errorLabel = SaveBackupSettings();
                    break;
                case Steps.Dependencies:
                    errorLabel = LoadDependenciesInfo();
                    break;
                default: //Header
                    break;
            }

            if (string.IsNullOrEmpty(errorLabel))
            {
                //Not needed anymore
                mpeError.Visible = false;

                CurrentStep = newStep;
            }
            else
            {
                //Show the error and keep them on the same step
                mpeError.Visible = true;
                litMpeBody.Text = errorLabel;
            }
        }

        /// <summary>
        /// Saves the method chosen on the radio list. "Other" checks the typed credentials against
        /// the target site first; only when that succeeds are the domain and user name kept in
        /// Settings and the password stored in the session.
        /// </summary>
        private string SaveActiveFileSettings()
        {
            Settings.FileDeploymentMethod = radFileDeploymentMethod.SelectedValue;
            Settings.FileDeploymentRunAsAnotherUser = radFileDeploymentMethod.SelectedValue == "Other";
            if (Settings.FileDeploymentRunAsAnotherUser)
            {
                string error = AuthenticateUser(txtSystemDomain.Text, txtSystemName.Text, txtSystemPassword.Text);
                if (string.IsNullOrEmpty(error))
                {
                    Settings.WindowsDomain = txtSystemDomain.Text;
                    Settings.WindowsUsername = txtSystemName.Text;
                    // The password stays in the session on the server, out of the page's view state.
                    Session[WindowsPasswordSessionKey] = txtSystemPassword.Text;
                }
                else
                {
                    // AuthenticateUser puts a line break in front of its error, so the message
                    // reads as the localized prefix, a break and then the error.
                    return GetString("CompareDeploy.IncorrectUserOrPW") + error;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Every visible backup box and the dynamic-components box must be checked. For a
        /// files-only deployment that means the file-system and dynamic-components boxes; the
        /// hidden database box is ignored.
        /// </summary>
        private string SaveBackupSettings()
        {
            bool canProceed = true;

            if (!ckbBackupDynamicComponents.Checked)
            {
                canProceed = false;
            }

            if (WrapBackupFileSystem.Visible && !ckbBackupFileSystem.Checked)
            {
                canProceed = false;
            }

            if (WrapBackupDatabase.Visible && !ckbBackupDatabase.Checked)
            {
                canProceed = false;
            }

            if (!canProceed)
            {
                return GetString("CompareDeploy.OkToLeaveDontBackup");
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the list to deploy in the order Add items, then File items, then Update items;
        /// items with any other action are left out. For an Add item whose SourceId contains
        /// SEMI_COLON, only the part before the first SEMI_COLON is kept, and that change is made
        /// on the object shared with diffReportData.
        /// </summary>
        private void StartDeploy()
        {
            List<DeploymentObjectInfo> finalList = new List<DeploymentObjectInfo>();
            foreach (var obj in diffReportData.Where(item => item.ToolkitAction == Core.Enums.ToolkitAction.Add))
            {
                if (obj.SourceId.Contains(Constants.SEMI_COLON))
                {
                    var split = obj.SourceId.Split(new[] { Constants.SEMI_COLON }, StringSplitOptions.None);
                    obj.SourceId = split[0];
                }

                finalList.Add(obj);
            }

            finalList.AddRange(diffReportData.Where(obj => obj.ToolkitAction == Core.Enums.ToolkitAction.File));
            finalList.AddRange(diffReportData.Where(obj => obj.ToolkitAction == Core.Enums.ToolkitAction.Update));

            // Pushes first, then renders the report with the post-deployment wording from the
            // pushed list.
            PushDeployment(Settings, finalList);

            GenerateReport(true, true, finalList);

            // Results are counted by the lowercased prefix of DeploymentResult: "deployment
            // succeeded", "warning", empty or "ignore", and "deployment error".
            Services.TrackUsageCompareDeploymentComplete(
                CurrentSourceSite.ToolkitSiteGUID,
                CurrentTargetSite.ToolkitSiteGUID,
                finalList.Count(i => i.ToolkitAction == Core.Enums.ToolkitAction.Add),
                finalList.Count(i => i.ToolkitAction == Core.Enums.ToolkitAction.Update),
                finalList.Count(i => i.ToolkitAction == Core.Enums.ToolkitAction.File),
                finalList.Count(i => !string.IsNullOrEmpty(i.Notes)),
                finalList.Count(i => !string.IsNullOrEmpty(i.DeploymentResult) &&
                                    i.DeploymentResult.ToLower().StartsWith("deployment succeeded")),
                finalList.Count(i => !string.IsNullOrEmpty(i.DeploymentResult) &&
                                    i.DeploymentResult.ToLower().StartsWith("warning")),
                finalList.Count(i => string.IsNullOrEmpty(i.DeploymentResult) ||
                                    i.DeploymentResult.ToLower().StartsWith("ignore")),
                finalList.Count(i => !string.IsNullOrEmpty(i.DeploymentResult) &&
                                    i.DeploymentResult.ToLower().StartsWith("deployment error")));
        }

        /// <summary>
        /// Staging is switched on only when at least one item is a Kentico page, Kentico object or
        /// database object, and the earlier staging configuration is restored after the push. The
        /// password is read from the session just for the push and cleared again so it is not kept
        /// in Settings, which lives in view state.
        /// </summary>
        private void PushDeployment(DeploymentSettings settings, List<DeploymentObjectInfo> deployList)
        {
            bool needsStaging = deployList.Any(obj =>
                obj.ToolkitObjectType == Core.Enums.ToolkitObjectType.KenticoPage ||
                obj.ToolkitObjectType == Core.Enums.ToolkitObjectType.KenticoObject ||
                obj.ToolkitObjectType == Core.Enums.ToolkitObjectType.DatabaseObject);

            dynamic stagingState = null;
            if (needsStaging)
            {
                stagingState = CompareHelper.TurnOnStagingAsNeeded(CurrentSourceSite, CurrentTargetSite, settings.TargetServerId);
            }

            settings.WindowsPassword = (string)Session[WindowsPasswordSessionKey];
            DeployHelper.PushViaStaging(CurrentSourceSite, CurrentTargetSite, settings, ref deployList);
            settings.WindowsPassword = null;

            if (needsStaging)
            {
                CompareHelper.RestoreOriginalStagingConfig(CurrentSourceSite, CurrentTargetSite, settings.TargetServerId, stagingState);
            }
        }

        private void AssignMPE()
        {
            btnDeploy.Visible = false;
        }

        /// <summary>
        /// Only moves to the Deploy step and sets the flag; Page_PreRender of this same postback
        /// starts the deployment.
        /// </summary>
        protected void btnDeploy_Click(object sender, EventArgs e)
        {
            CurrentStep = Steps.Deploy;
            deployRequested = true;
        }

        protected void btnCloseAndRerunCompare_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns an empty string when the helper reports no error; otherwise it returns the error
        /// with a line break in front.
        /// </summary>
        private string AuthenticateUser(string domain, string name, string password)
        {
            string error = CompareHelper.AuthenticateWindowsUser(CurrentTargetSite, domain, name, password);

            if (!string.IsNullOrEmpty(error)) return "<br/>" + error;

            return string.Empty;
        }

        /// <summary>
        /// This handler can run without InitializeControls, so it looks up the two controls it uses
        /// itself; the credential panel is shown only while "Other" is selected.
        /// </summary>
        protected void radFileDeploymentMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            //Overide incase people hit back and forth
            FindCredentialControls();

            //Show only if it's the right selected value
            pnlDifferentUser.Visible = (radFileDeploymentMethod.SelectedValue == "Other");
        }
        #endregion
    }
}
