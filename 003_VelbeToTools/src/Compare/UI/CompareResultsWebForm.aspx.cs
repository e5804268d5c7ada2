using System;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using VelbeTo.Tools.Common.UI;
using VelbeTo.Core;
using VelbeTo.Tools.Common;
using VelbeTo.Tools.Common.Constants;
using CMS.Base;
using CMS.ExtendedControls;
using CMS.Helpers;
using CMS.UIControls;
using CompareProfile = VelbeTo.Core.CompareProfile;

namespace VelbeTo.Tools.Compare.UI
{
    public class CompareResultsWebForm : GlobalAdminPage
    {
        private ToolkitSiteInfo LeftToolkitSiteInfo;
        private ToolkitSiteInfo RightToolkitSiteInfo;
        private Guid PassedGuidCompareProject;
        private CompareProjectInfo PassedCompareProjectInfo;
        private ObjectFilterControl ObjectFilter;
        private PlaceHolder FilterResults;
        private Panel ErrorMessagePanel;
        private Literal CompareTime;
        private Literal GuidedTourMessage;
        private Literal LeftToolkitSite;
        private Literal RightToolkitSite;
        private Literal LeftToolkitSiteAddress;
        private Literal RightToolkitSiteAddress;
        private ToolkitGridControl gridLeft;
        private ToolkitGridControl gridRight;
        private ToolkitGridControl gridMissingLeft;
        private ToolkitGridControl gridMissingRight;
        private ToolkitGridControl gridIdentical;
        private ToolkitGridControl gridSkipped;
        private LocalizedLinkButton btnClearCache;
        private bool errorDisplayedAtTop = false;
        private bool warningDisplayedAtTop = false;

        #region "FindControl"

        /// <summary>
        /// Find all the controls on the page using FindControlRecursive
        /// </summary>
        public void FindControls()
        {
            //Find all the ui controls and assign them to private objects

            ErrorMessagePanel = ControlHelper.FindControlRecursive(Page, "divCompareResults") as Panel;
            CompareTime = ControlHelper.FindControlRecursive(Page, "litCompareTime") as Literal;
            GuidedTourMessage =
                ControlHelper.FindControlRecursive(Page, "litGuidedTourMessage") as Literal;
            LeftToolkitSite = ControlHelper.FindControlRecursive(Page, "litLeftToolkitSite") as Literal;
            RightToolkitSite = ControlHelper.FindControlRecursive(Page, "litRightToolkitSite") as Literal;
            LeftToolkitSiteAddress =
                ControlHelper.FindControlRecursive(Page, "litLeftToolkitSiteAddress") as Literal;
            RightToolkitSiteAddress =
                ControlHelper.FindControlRecursive(Page, "litRightToolkitSiteAddress") as Literal;
            gridLeft = ControlHelper.FindControlRecursive(Page, "gridLeft") as ToolkitGridControl;
            gridRight = ControlHelper.FindControlRecursive(Page, "gridRight") as ToolkitGridControl;
            gridMissingLeft =
                ControlHelper.FindControlRecursive(Page, "gridMissingLeft") as ToolkitGridControl;
            gridMissingRight =
                ControlHelper.FindControlRecursive(Page, "gridMissingRight") as ToolkitGridControl;
            gridIdentical =
                ControlHelper.FindControlRecursive(Page, "gridIdentical") as ToolkitGridControl;
            gridSkipped = ControlHelper.FindControlRecursive(Page, "gridSkipped") as ToolkitGridControl;
            btnClearCache =
                ControlHelper.FindControlRecursive(Page, "btnClearCache") as LocalizedLinkButton;
            ObjectFilter = ControlHelper.FindControlRecursive(Page, "ObjectFilter") as ObjectFilterControl;
            FilterResults =
                ControlHelper.FindControlRecursive(Page, "FilterResults") as PlaceHolder;
        }

        #endregion

        #region "Page Events"

        protected void Page_Load(object sender, EventArgs e)
        {
            FindControls();

            //Add the run and refresh buttons
            ObjectFilter.AddRunButton("CompareResults.btnRun",
                new EventHandler(btnFilter_Clicked), false);
            ObjectFilter.AddRunButton("CompareResults.btnRefresh",
                new EventHandler(btnFilter_Clicked), true);

            // The deploy link posts the ticked rows; the deployment dialog reads them from the session.
            string deploySelection = Request.Form["deploySelection"];
            if (deploySelection != null)
            {
                string dialogUniqueID = Request.Form["deployDialogId"];
                Session[dialogUniqueID + VelbeTo.Tools.UI.Constants.TildeSplitter + VelbeTo.Tools.UI.QueryStringParam.QSDataRowExport] = deploySelection;
                ScriptHelper.RegisterStartupScript(this, typeof(string), "BSToolkitJS_OPEN_DEPLOY", ScriptHelper.GetScript("var BSToolkitJS_OPEN_DEPLOY = " + ScriptHelper.GetString(dialogUniqueID) + ";"), false);
            }
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            GetToolkitServerList();
            PopulateToolkitSiteInfo();
            GuidedTourMessage.Visible = false;

            //Without the project and both its sites the warnings are all the page shows
            if (LeftToolkitSiteInfo == null || RightToolkitSiteInfo == null)
            {
                ObjectFilter.Visible = false;
                FilterResults.Visible = false;
                return;
            }

            //we need to determine the list of servers to show
            CompareProjectInfo projInfo = CompareProjectInfoProvider.GetCompareProjectInfo(QueryHelper.GetGuid("guid", Guid.Empty).ToString().ToGuid(Guid.Empty));

            //Pass these compare project servers to the object filter
            ObjectFilter.InitializeSiteGuids(new Guid[]
            {projInfo.CompareProjectLeftToolkitSiteGUID, projInfo.CompareProjectRightToolkitSiteGUID});

            //Only do this if its not a PostBack
            if (!RequestHelper.IsPostBack())
            {
                InitializePageObjects();

                //Update the compare servers on the control to the default project value pair
                ObjectFilter.InitializeSiteGuids(new Guid[]
                { PassedCompareProjectInfo.CompareProjectLeftToolkitSiteGUID, PassedCompareProjectInfo.CompareProjectRightToolkitSiteGUID});

                //Initialize the filter control with the specific project configuration compare profile  
                ObjectFilter.Initialize(PassedCompareProjectInfo.CompareProjectCompareConfigurationGuid);
                FilterResults.Visible = false;
                GuidedTourHelper.AddGuidedTourMessage(GuidedTourMessage,
                    string.Format(GuidedTourHelper.NoResultsMessageCompareResultsTemplate,
                        GetString("CompareFilter.btnRun")), false);
            }
            else
            {
                //set a profile from the config control
                ObjectFilter.SetProfile();
                ObjectFilter.CompareProfile.ShowIdenticaldDetail = gridIdentical.ShowHideCheckBox.Checked;
                ObjectFilter.CompareProfile.ShowSkippedDetail = gridSkipped.ShowHideCheckBox.Checked;

                //Only do these steps if the results list is visible
                if(FilterResults.Visible)
                { 
                    LaunchJavaScriptCompareServers();
                    ScriptHelper.RegisterDialogScript(this);
                }

                //save the modified profile params to the project
                ObjectFilter.SaveProfileToObject(PassedCompareProjectInfo);
            }
            ResourceHelper.Register_CompareResults(Page.ClientScript);
        }
        #endregion

        #region "Compare Engine Methods"

        /// <summary>
        /// Populates the CompareServerInfo objects from the compare config.
        /// </summary>
        private void PopulateToolkitSiteInfo()
        {
            //Get a site information object for the left and right compare servers in the config
            if (PassedCompareProjectInfo != null)
            {
                LeftToolkitSiteInfo =
                    ToolkitSiteInfoProvider.GetToolkitSiteInfo(
                        PassedCompareProjectInfo.CompareProjectLeftToolkitSiteGUID);
                RightToolkitSiteInfo =
                    ToolkitSiteInfoProvider.GetToolkitSiteInfo(
                        PassedCompareProjectInfo.CompareProjectRightToolkitSiteGUID);
            }
            if (LeftToolkitSiteInfo == null)
            {
                AddWarning(GetString("compareresults.nodataflags"), null);
            }
            if (RightToolkitSiteInfo == null)
            {
                AddWarning(GetString("compareresults.nodataflags"), null);
            }
        }

        /// <summary>
        /// Create a compairson configuration object which is obtained from the provided SysGuid
        /// </summary>
        private void GetToolkitServerList()
        {
            //Get the guid passed via the url
            string guid = QueryHelper.GetGuid("guid", Guid.Empty).ToString();
            //Try and set the guid as a Guid object. 
            PassedGuidCompareProject = guid.ToGuid(Guid.Empty);
            if (PassedGuidCompareProject != Guid.Empty)
            {
                //this means the request came from the sys interface and we need to render results
                PassedCompareProjectInfo = CompareProjectInfoProvider.GetCompareProjectInfo(PassedGuidCompareProject);
            }
        }

        private void InitializePageObjects()
        {
            //set display names page
            LeftToolkitSite.Text = LeftToolkitSiteInfo.ToolkitSiteDisplayName;
            RightToolkitSite.Text = RightToolkitSiteInfo.ToolkitSiteDisplayName;
            LeftToolkitSiteAddress.Text = string.Format("({0})", LeftToolkitSiteInfo.ToolkitSiteUrl);
            RightToolkitSiteAddress.Text = string.Format("({0})", RightToolkitSiteInfo.ToolkitSiteUrl);
        }

        private void LaunchJavaScriptCompareServers()
        {
            //Start the stopwatch to keep the time it took to perform the compare
            var compareTimer = new System.Diagnostics.Stopwatch();
            compareTimer.Start();

            // Save profile.
            ObjectFilter.HiddenProfileID = VelbeTo.Core.SessionHelper.SetProfile(ObjectFilter.CompareProfile, ObjectFilter.HiddenProfileID);
            ObjectFilter.UpdateFilterDescription();
            ObjectFilter.CompareProfile.RequestFrom = CompareProfile.ToolkitModule.Compare;
            //Set the profile for no-caching
            SetNoCachingForProfile();

            //Create two list of sys urls objects ready to send to grid
            ToolkitSiteInfo displaySiteLeft;
            ToolkitSiteInfo displaySiteRight;
            bool userCacheExists = false;

            dynamic results = CompareHelper.GetResultList(ObjectFilter.CompareProfile, PassedGuidCompareProject, out displaySiteLeft, out displaySiteRight, out userCacheExists);
            RequestResponseCompareList listCompareLeft = results.ToolkitSiteToolkitListOutputObject;
            RequestResponseCompareList listCompareRight = results.ToolkitSiteToolkitListInputObject;

            //Abort if there is just a critical error or warning
            if (HandlerDisplayErrors(listCompareLeft.ErrorInfo, LeftToolkitSiteInfo)) return;
            if (HandlerDisplayErrors(listCompareRight.ErrorInfo, RightToolkitSiteInfo)) return;
            CacheInformationMessage(userCacheExists);

            String displayedServerLeft = CompareHelper.FormatServerDescription(displaySiteLeft);
            String displayedServerRight = CompareHelper.FormatServerDescription(displaySiteRight);

            //Generate grids
            ToolkitUIGridHelper.GenerateJavascriptUrlGrids(this, ObjectFilter.HiddenProfileID, ObjectFilter.CompareProfile,
            displaySiteLeft, displaySiteRight);

            //Bind the left urls to the grid the display name should be used if present
            gridLeft.LoadGrid(results.LeftUrlList);
            gridLeft.AppendToCountText(displayedServerLeft);
            //Bind the right urls to the grid the display name should be used if present
            gridRight.LoadGrid(results.RightUrlList);
            gridRight.AppendToCountText(displayedServerRight);

            //Bind the remaining result lists
            gridMissingLeft.LoadGrid(results.MissingLeftUrlList);
            gridMissingRight.LoadGrid(results.MissingRightUrlList);
            gridIdentical.LoadGrid(results.IdenticalUrlList);

            //Show the skipped grid only when there are skipped urls
            if (results.SkippedUrlList.Count > 0)
            {
                gridSkipped.LoadGrid(results.SkippedUrlList);
                gridSkipped.Visible = true;
            }
            else
            {
                gridSkipped.Visible = false;
            }

            // Show the compare summary.
            try
            {
                compareTimer.Stop();
                int compareCount = results.LeftUrlList.Count + results.RightUrlList.Count + results.MissingLeftUrlList.Count * 2 + results.MissingRightUrlList.Count * 2 + results.IdenticalUrlList.Count;
                CompareTime.Text =
                    string.Format(
                        GetString("compareresults.summary"),
                        compareCount,
                        FormatElapsedTimeCommentWithMinutes(compareTimer));
            }
            catch (Exception)
            {
            }

            RegisterCompareSitesScript(displaySiteLeft, displaySiteRight);
        }

        /// <summary>
        /// Given a stopwatch, return a concatenated string of the minutes if present and the seconds
        /// </summary>
        /// <param name="timer"></param>
        private static string FormatElapsedTimeCommentWithMinutes(System.Diagnostics.Stopwatch timer)
        {
            //calculate full minutes and seconds
            var actualSeconds = (decimal)Math.Floor(timer.ElapsedMilliseconds / 1000.0);
            var seconds = String.Format("{0}s", actualSeconds % 60);
            if (actualSeconds % 60 == 1) seconds = String.Format("{0}s", actualSeconds % 60);
            //less than 60 seconds return seconds only string
            if (actualSeconds < 60) return seconds;
            var minutes = Math.Floor(timer.ElapsedMilliseconds / 1000.0 / 60);
            var minutesText = String.Format("{0}min ", minutes);
            if (minutes == 1) minutesText = String.Format("{0}min ", minutes);
            return String.Format("{0} {1}", minutesText, seconds);
        }

        /// <summary>
        /// Determines to show the error grid list and adds an error information object as a warning or error
        /// </summary>
        private bool HandlerDisplayErrors(ErrorInfo errorInfo, ToolkitSiteInfo toolkitSiteInfo)
        {
            if (errorInfo.IsError || errorInfo.IsWarning)
            {
                //form error if critical error is received
                if (errorInfo.IsCriticalError)
                {
                    FormCriticalError(errorInfo, toolkitSiteInfo);
                    return true;
                }
                //form error
                if (errorInfo.IsError)
                {
                    FormError(errorInfo, toolkitSiteInfo);
                    return true;
                }
                //form warning
                if (errorInfo.IsWarning)
                {
                    FormWarning(errorInfo, toolkitSiteInfo);
                }
            }
            return false;
        }

        /// <summary>
        /// Form a critical error
        /// </summary>
        /// <param name="errorInfo"></param>
        private void FormCriticalError(ErrorInfo errorInfo, ToolkitSiteInfo toolkitSiteInfo)
        {
            FormError(errorInfo, toolkitSiteInfo);
            ErrorMessagePanel.Visible = false;
        }

        /// <summary>
        /// Form a new user error
        /// </summary>
        /// <param name="errorInfo"></param>
        private void FormError(ErrorInfo errorInfo, ToolkitSiteInfo toolkitSiteInfo)
        {
            if (errorDisplayedAtTop)
            {
                return;
            }
            ShowError(ErrorInfoHelper.GetUserErrorMessage(errorInfo, toolkitSiteInfo), null, null, true);
            errorDisplayedAtTop = true;
        }

        /// <summary>
        /// Form a new user warning
        /// </summary>
        /// <param name="errorInfo"></param>
        private void FormWarning(ErrorInfo errorInfo, ToolkitSiteInfo toolkitSiteInfo)
        {
            if (warningDisplayedAtTop)
            {
                return;
            }
            ShowWarning(ErrorInfoHelper.GetUserErrorMessage(errorInfo, toolkitSiteInfo), null, null, true);
            warningDisplayedAtTop = true;
        }

        /// <summary>
        /// Set any additional cache flags for profile, etc
        /// </summary>
        private void SetNoCachingForProfile()
        {
            // Set to no cache on page source.
            if (this.ViewState[ControlHelper.CacheFlush] != null && this.ViewState[ControlHelper.CacheFlush].ToString() == ControlHelper.CachingClear)
            {
                this.ViewState["NoCache"] = DateTime.Now.ToString();
            }
            if (this.ViewState["NoCache"] != null)
            {
                ObjectFilter.CompareProfile.NoCache = this.ViewState["NoCache"].ToString();
            }
        }

        /// <summary>
        /// Cache message
        /// /// </summary>
        /// <param name="displayMessage"></param>
        private void CacheInformationMessage(bool displayMessage)
        {
            btnClearCache.Visible = true;

            if (displayMessage)
            {
                btnClearCache.CssClass = ControlHelper.BtnPrimary;
            }
            else
            {
                btnClearCache.CssClass = ControlHelper.BtnDefault;
            }

            // Set up cache button
            if (displayMessage)
            {
                if (this.ViewState["NoCache"] != null)
                {
                    btnClearCache.ResourceString = string.Format(GetString("object.filter.cachelastupdatedon"), this.ViewState["NoCache"].ToString());
                }
                else
                {
                    btnClearCache.ResourceString = string.Format("object.filter.cachecontaincompareresults");
                }
            }
        }

        /// <summary>
        /// Registers the startup script with the urls of both compared sites
        /// </summary>
        private void RegisterCompareSitesScript(ToolkitSiteInfo leftSite, ToolkitSiteInfo rightSite)
        {
            string urlSuffix = "";
            string script = "var BSToolkitJS_COMPARE_SITES = {deployUrl:" + ScriptHelper.GetString(ResolveUrl(Paths.CompareDeployModal) + "?sourceSiteGuid=" + leftSite.ToolkitSiteGUID.ToString() + "&targetSiteGuid=" + rightSite.ToolkitSiteGUID.ToString() + "" + urlSuffix)
                + ", detailsUrl:" + ScriptHelper.GetString(ResolveUrl(Paths.CompareDetails)) + "};";
            ScriptHelper.RegisterStartupScript(this, typeof(string), "BSToolkitJS_COMPARE_SITES", ScriptHelper.GetScript(script), false);
        }
        #endregion

        #region "Behaviour"

        protected void btnFilter_Clicked(object sender, EventArgs e)
        {
            FilterResults.Visible = true;
            ViewState[ControlHelper.CacheFlush] = ControlHelper.Caching;
            ViewState["NoCache"] = null;
        }

        protected void btnRun_Clicked(object sender, EventArgs e)
        {
            FilterResults.Visible = true;
            ViewState[ControlHelper.CacheFlush] = ControlHelper.Caching;
        }

        protected void btnClearCache_Clicked(object sender, EventArgs e)
        {
            ViewState[ControlHelper.CacheFlush] = ControlHelper.CachingClear;
        }
        #endregion
    }
}
