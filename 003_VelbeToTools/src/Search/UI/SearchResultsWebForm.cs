using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CMS.Base;
using CMS.DataEngine;
using CMS.Helpers;
using CMS.UIControls;
using CMS.ExtendedControls;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using VelbeTo.Tools.Common.UI;
using VelbeTo.Core;
using VelbeTo.Tools.UI;
using System.Diagnostics;

namespace VelbeTo.Tools.Search.UI
{
    public partial class SearchResultsWebForm : CMS.UIControls.GlobalAdminPage
    {
        /// <summary>
        /// Search term from txtSearch with runs of spaces collapsed and the ends trimmed. It is set
        /// in Page_PreRender on postback, before LoadResults reads it, so it is empty on the first
        /// load.
        /// </summary>
        private string TrimmedInput;
        private ObjectFilterControl ctrlFilter;
        private LocalizedDropDownList lstSites;
        private PlaceHolder phResults;
        private TextBox txtSearch;
        private HiddenField hiddenRun;
        private HiddenField hiddenProfile;
        private Literal litRemoteToolkitSiteUrl;
        private Literal litRemoteToolkitSite;
        private ToolkitGridControl grdResults;

        /// <summary>
        /// Looks up each control by ID anywhere on the page. This must run before anything else
        /// touches these fields, which is why Page_Load calls it first.
        /// </summary>
        public void FindControls()
        {
            ctrlFilter = (ObjectFilterControl)ControlHelper.FindControlRecursive(Page, "ctrlFilter");
            lstSites = (LocalizedDropDownList)ControlHelper.FindControlRecursive(Page, "lstSites");
            phResults = (PlaceHolder)ControlHelper.FindControlRecursive(Page, "phResults");
            txtSearch = (TextBox)ControlHelper.FindControlRecursive(Page, "txtSearch");
            hiddenRun = (HiddenField)ControlHelper.FindControlRecursive(Page, "hdnRun");
            hiddenProfile = (HiddenField)ControlHelper.FindControlRecursive(Page, "innerHiddenProfile");
            litRemoteToolkitSiteUrl = (Literal)ControlHelper.FindControlRecursive(Page, "litRemoteToolkitSiteUrl");
            litRemoteToolkitSite = (Literal)ControlHelper.FindControlRecursive(Page, "litRemoteToolkitSite");
            grdResults = (ToolkitGridControl)ControlHelper.FindControlRecursive(Page, "grdResults");
        }


        /// <summary>
        /// Kept in view state so it survives postbacks. A missing entry is stored as false on first
        /// read. It is set after a search returns an error or warning in under a second, and the
        /// next LoadResults consumes it.
        /// </summary>
        private bool IsSelfSiteOverwritten
        {
            get
            {
                if (ViewState[ViewStateName_SelfSiteIsOverwritten] == null)
                {
                    ViewState[ViewStateName_SelfSiteIsOverwritten] = false;
                }
                return ValidationHelper.GetBoolean(ViewState[ViewStateName_SelfSiteIsOverwritten], false);
            }
            set
            {
                ViewState[ViewStateName_SelfSiteIsOverwritten] = value;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            FindControls();

            // Both buttons share btnRun_Click, which only marks the postback. Click events run
            // after Page_Load and before Page_PreRender, so hiddenRun is already set when
            // Page_PreRender checks it.
            this.ctrlFilter.AddRunButton("icon-play", new EventHandler(btnRun_Click), false);
            this.ctrlFilter.AddRunButton("icon-circle-arrow-right", new EventHandler(btnRun_Click), true);
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            if (!RequestHelper.IsPostBack())
            {
                RunOnceHelper.AddSelfSiteIfNeeded(false);
                InitializeSiteDropDown();

                //Try to parse the site ID from the query string, if it was set we want to use that site.
                Guid queryStringPassedGuid = QueryHelper.GetGuid(ParameterName_SiteGuid, Guid.Empty);
                Guid selectedGuid;
                // A site GUID in the query string wins. Otherwise the dropdown's selection is
                // used; the "<Select site>" item has an empty value, which fails TryParse and
                // leaves Guid.Empty.
                if (queryStringPassedGuid == Guid.Empty && Guid.TryParse(this.lstSites.SelectedValue, out selectedGuid))
                {
                    queryStringPassedGuid = selectedGuid;
                }
                this.ctrlFilter.InitializeSiteGuids(queryStringPassedGuid);
                // Results stay hidden on the first load until a search runs.
                this.phResults.Visible = false;
                this.ctrlFilter.Initialize(Guid.Empty);

                RunOnceHelper.CheckForNewVersion(Page, VersionInfo.Component.Search);
                
            }
            else
            {
                //Initialize the toolkit object with the selected site guid so that it will have accurate auto-complete results.
                Guid selectedSiteNeededForInitialize = lstSites.SelectedValue.ToGuid(Guid.Empty);
                this.ctrlFilter.InitializeSiteGuids(selectedSiteNeededForInitialize);

                //Make any changes to how the filter is setup based on any changes on the UI.
                this.ctrlFilter.SetProfile();

                // Must be set before LoadResults below, which validates and searches with it.
                this.TrimmedInput = RemoveDoubleSpaces(txtSearch.Text);

                //If post back is coming from our remote search
                if (hiddenRun.Value == Action_Run)
                {
                    //Retrieve and display the search results from remote site
                    LoadResults();
                    // LoadResults registers the dialog script itself only when it gets through to
                    // the grid. Its early returns skip that, so this call covers those paths.
                    ScriptHelper.RegisterDialogScript(this);
                }

            }
            // Registered on every request, both on the first load and on postbacks.
            Common.ResourceHelper.Register_SearchResults(Page.ClientScript);
        }

        /// <summary>
        /// Collapses two or more plain spaces into one and then trims the ends. Tabs inside the
        /// text are kept. Null, empty or whitespace-only input gives an empty string. For example,
        /// "  a    b " becomes " a b " and then "a b".
        /// </summary>
        private string RemoveDoubleSpaces(string input)
        {
            if (!string.IsNullOrWhiteSpace(input))
            {
                RegexOptions options = RegexOptions.None;
                Regex regex = new Regex(@"[ ]{2,}", options);
                input = regex.Replace(input, " ");
                return input.Trim();
            }
            return string.Empty;
        }
        protected void drpSite_SelectedIndexChanged(Object sender, EventArgs e)
        {
            SetSelectedSiteGuid();
        }
        /// <summary>
        /// Leaves SiteGuids with exactly one entry; LoadResults searches the site at index 0. The
        /// GUID is also kept in view state. If no toolkit site has this GUID, both literals get
        /// null text.
        /// </summary>
        protected void SetSelectedSiteGuid()
        {
            this.ctrlFilter.SiteGuids.Clear();
            this.ctrlFilter.SiteGuids.Add(this.lstSites.SelectedValue.ToGuid(Guid.Empty));//"<Select site>" gives Guid.Empty, which the search checks for
            this.ctrlFilter.InitializeDropdownsWithRemoteSiteInformation();
            this.ViewState[ViewStateName_SelectedSiteGuid] = ctrlFilter.SiteGuids[0];
            ToolkitSiteInfo toolkitSiteInfo = ToolkitSiteInfoProvider.GetToolkitSiteInfo(ctrlFilter.SiteGuids[0]);
            litRemoteToolkitSiteUrl.Text = toolkitSiteInfo?.ToolkitSiteUrl;
            litRemoteToolkitSite.Text = toolkitSiteInfo?.ToolkitSiteDisplayName;

        }

        /// <summary>
        /// Chooses the selected site in this order: the query-string GUID if it is in the list,
        /// then the listed site whose URL the application URL starts with, then nothing, in which
        /// case a "&lt;Select site&gt;" placeholder is added. With no sites the list is left
        /// unbound and gets no placeholder.
        /// </summary>
        public void InitializeSiteDropDown()
        {
            ObjectQuery<ToolkitSiteInfo> sites = ToolkitSiteInfoProvider.GetToolkitSites();
            if (!DataHelper.DataSourceIsEmpty(sites))
            {
                lstSites.DataSource = sites.OrderBy(x => x.ToolkitSiteDisplayName);
                lstSites.DataTextField = "ToolkitSiteDisplayName";
                lstSites.DataValueField = "ToolkitSiteGUID";
                lstSites.DataBind();
                //Find if a site has been passed as a query string, if so select it.
                bool matchFound = false;
                string selectedSite = QueryHelper.GetGuid(ParameterName_SiteGuid, Guid.Empty).ToString();
                // Guid.Empty means the parameter was absent. FindByValue guards the assignment,
                // because setting SelectedValue to a value that is not in a bound list throws.
                if (selectedSite != Guid.Empty.ToString() && lstSites.Items.FindByValue(selectedSite) != null)
                {
                    this.lstSites.SelectedValue = selectedSite;
                    SetSelectedSiteGuid();
                    matchFound = true;
                }

                //If this is the first time this page has been hit it must not have the site GUID already selected
                //The best approach is always to operate on self first
                if (!matchFound)
                {
                    var fullApplicationUrl = URLHelper.GetFullApplicationUrl();
                    if (!string.IsNullOrEmpty(fullApplicationUrl))
                    {
                        // When several site URLs are prefixes of the application URL, the shortest
                        // one wins. For example, prefixes of length 20 and 25 give the
                        // 20-character site.
                        var matchedByUrl = sites.Where(x => fullApplicationUrl.StartsWith(x.ToolkitSiteUrl)).OrderBy(x => x.ToolkitSiteUrl.Length).FirstOrDefault();
                        if (matchedByUrl != null)
                        {
                            lstSites.SelectedValue = matchedByUrl.ToolkitSiteGUID.ToString();
                            this.SetSelectedSiteGuid();
                            matchFound = true;
                        }
                    }
                }

                //If we were not able to determine a valid site (username doesn't have access to site with current URL)
                //Add <Select site> as the first item so that they can choose a site
                if (!matchFound)
                {
                    // Empty value, so the selection maps to Guid.Empty, which LoadResults rejects
                    // with a warning. Inserted at index 0 after binding, so it becomes the
                    // selected item.
                    lstSites.Items.Insert(0, new ListItem("<Select site>", string.Empty));
                }
            }
        }

        /// <summary>
        /// When the user clicks a run button, mark the postback so that the search is run.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnRun_Click(object sender, EventArgs e)
        {
            // Only marks the request; the search itself runs later, in Page_PreRender.
            hiddenRun.Value = Action_Run;
        }

        /// <summary>
        /// Display errors from the toolkit or any related functions.  Sets all the correct containers to be visible and invisible.
        /// </summary>
        /// <param name="errorInfo">Error information from the remote site and communication object</param>
        /// <param name="toolkitSiteInfo">The remote toolkit site where this request was targeted</param>
        private void DisplayErrorMessage(ErrorInfo errorInfo, ToolkitSiteInfo toolkitSiteInfo)
        {
            DisplayErrorMessageWithoutHidingResults(errorInfo, toolkitSiteInfo);

            // The message is shown first and the results hidden after, so no grid is left beside a
            // critical error.
            phResults.Visible = false;
        }

        private void DisplayErrorMessageWithoutHidingResults(ErrorInfo errorInfo, ToolkitSiteInfo toolkitSiteInfo)
        {
            this.ShowError(ErrorInfoHelper.GetUserErrorMessage(errorInfo, toolkitSiteInfo), null, null, true);
        }

        private void DisplayWarningMessage(ErrorInfo errorInfo, ToolkitSiteInfo toolkitSiteInfo)
        {
            this.ShowWarning(ErrorInfoHelper.GetUserErrorMessage(errorInfo, toolkitSiteInfo), null, null, true);
        }

        /// <summary>
        /// Retrieves the results of the query from the toolkit and updates the grid view.
        /// </summary>
        protected void LoadResults()
        {
            // Hidden up front so that every early return below leaves no stale grid on the page.
            phResults.Visible = false;
            if (!string.IsNullOrWhiteSpace(TrimmedInput))
            {
                if (ctrlFilter.SiteGuids[0] == Guid.Empty)//Site guid can be persisted after they switch pages so gotta always double-check.
                {
                    this.ShowWarning("Search must have a site selected.", null, null, true);
                    return;
                }
            }
            else
            {
                this.ShowWarning("Search box cannot be blank.", null, null, true);
                return;
            }
            // RequestFrom and the search terms must be set before the profile is saved, so the
            // saved profile carries them.
            ctrlFilter.CompareProfile.RequestFrom = CompareProfile.ToolkitModule.Search;

            ctrlFilter.CompareProfile.SetSearchTerms(TrimmedInput);

            // The returned value is kept in the hidden field, so later postbacks and
            // GenerateJavascriptUrlGrids refer to the same saved profile.
            this.hiddenProfile.Value = VelbeTo.Core.SessionHelper.SetProfile(ctrlFilter.CompareProfile, this.hiddenProfile.Value);//Save the current profile.

            ctrlFilter.UpdateFilterDescription();
            if (IsSelfSiteOverwritten)
            {
                // Gives the profile a value that changes on every call. The flag is cleared so
                // that only the one search after a fast error or warning carries it.
                ctrlFilter.CompareProfile.NoCache = DateTime.Now.ToString();
                IsSelfSiteOverwritten = false;
            }
            ToolkitSiteInfo toolkitSiteInfo;
            RequestResponseSearch responseInfo;

            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // Timed so that an error or warning that comes back in under a second can be flagged
            // below.
            SearchHelper.GetResults(ctrlFilter.CompareProfile, ctrlFilter.SiteGuids[0], out responseInfo, out toolkitSiteInfo);
            stopWatch.Stop();

            ToolkitUIGridHelper.GenerateJavascriptUrlGrids(this, hiddenProfile.Value, ctrlFilter.CompareProfile, toolkitSiteInfo, null);

            // A critical error returns with the results hidden. Other errors and warnings show
            // their message and still go on to fill the grid.
            if (responseInfo.ErrorInfo.IsError || responseInfo.ErrorInfo.IsWarning)
            {
                if (responseInfo.ErrorInfo.IsCriticalError)
                {
                    this.DisplayErrorMessage(responseInfo.ErrorInfo, toolkitSiteInfo);
                    return;
                }//The remote site could be too fast before not having a complete column list, send another request backwards.
                if (responseInfo.ErrorInfo.IsError)
                {
                    this.DisplayErrorMessageWithoutHidingResults(responseInfo.ErrorInfo, toolkitSiteInfo);
                }
                else if (responseInfo.ErrorInfo.IsWarning)
                {
                    this.DisplayWarningMessage(responseInfo.ErrorInfo, toolkitSiteInfo);
                }
                // A failure this fast sets the flag, which makes the next search send a NoCache
                // value.
                if (stopWatch.Elapsed.TotalSeconds < 1)
                {
                    this.IsSelfSiteOverwritten = true;
                }
            }

            phResults.Visible = true;

            List<SearchResultInfo> results = responseInfo.SearchResultInfoList;
            // A null result list is treated as empty, so the grid still loads and shows a zero
            // count.
            results = results ?? new List<SearchResultInfo>();

            int maxWeight;//A safe guard for when there are no search results at all, default to 100
            if (results.Count > 0)
            {
                maxWeight = results.Max(x => x.ResultWeight);
            }
            else
            {
                maxWeight = 100;
            }
            // WeightScale maps the top weight to 120; for example, weight 10 with a maximum of 40
            // gives 10 / 40 * 120 = 30. Rows are sorted by weight descending, then count
            // descending, then name ascending. TypeAndId joins type and ID with "|".
            var resultsNeeded = results.Select(x => new
            {
                ResultWeight = x.ResultWeight,
                WeightScale = (int)Math.Round((double)x.ResultWeight / (double)maxWeight * 120.0, 0),//Normalize the weight to 120 being the max to keep the general scale consistent
                Count = x.Count,
                TypeAndId = x.Type + "|" + x.ID,
                Id = x.ID,
                RightObjectId = string.Empty,
                Type = x.Type,
                Name = x.Name,
                FullName = x.FullName,
                Display = x.Display,
                Context = x.Context,
                TimeStamp = x.TimeStamp,
            })
                .OrderByDescending(x => x.ResultWeight)
                .ThenByDescending(x => x.Count)
                .ThenBy(x => x.Name).ToList();

            grdResults.LoadGrid(resultsNeeded);
            // The count text is followed by the cleaned search term, not the raw text box value.
            grdResults.AppendToCountText(string.Format(" found for search: {0}", TrimmedInput));
            ScriptHelper.RegisterDialogScript(this);
        }
    }
}
