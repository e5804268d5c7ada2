/*
 * Builds the page listing extensions: each enabled repository is downloaded over HTTP, its JSON is
 * turned into extension records, and all of them are merged into one list. That list is passed
 * through RepositoryExtensionProvider.ProcessList and then split by its Installed flag into two
 * grids. The merged list lives in _fullList, and the grid fields are set by FindControls, so
 * Page_Load must find the controls, fetch and process the list, and only then fill the grids.
 * After the grids are filled, the subscription state is read through dynamic to choose a header
 * message, and Control_OnAction uses the same check to block actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.UI;
using System.Web.Script.Serialization;
using CMS.UIControls;
using CMS.Helpers;
using CMS.ExtendedControls;
using CMS.DataEngine;
using VelbeTo.Tools.Common;
using VelbeTo.Tools.Common.UI;
using VelbeTo.Tools.Utilities;
using VelbeTo.Core;

namespace VelbeTo.Tools.Extensions.UI
{
    /// <summary>
    /// Page class for the extensions list UI
    /// </summary>
    public class ExtensionsListWebForm : GlobalAdminPage
    {
        /// <summary>
        /// Set by FindControls. If no control has this ID, the cast of null leaves it null, and
        /// LoadInstalledList then throws.
        /// </summary>
        private ToolkitGridControl _installedExtensionList;
        private ToolkitGridControl _availableExtensionList;
        /// <summary>
        /// Rebuilt on every Page_Load by LoadRepoItemList, then replaced by the list that
        /// ProcessList returns.
        /// </summary>
        private List<RepositoryExtension> _fullList;
        /// <summary>
        /// Overwritten by every SetLatestSubscriptionInfo call and read only through dynamic, so a
        /// member missing at run time throws a RuntimeBinderException.
        /// </summary>
        private object _subscription;

        #region "Constructor(s)"

        /// <summary>
        /// Constructor of the class
        /// </summary>
        public ExtensionsListWebForm()
            : base()
        {
        }

        #endregion

        #region "Page Event Handlers"

        /// <summary>
        /// Searches for all the related UI controls on the page and creates the related objects
        /// </summary>
        public void FindControls()
        {
            _installedExtensionList = (ToolkitGridControl)ControlHelper.FindControlRecursive(this.Page, "installedExtensionList");
            _availableExtensionList = (ToolkitGridControl)ControlHelper.FindControlRecursive(this.Page, "availableExtensionList");
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            RunOnceHelper.AddSelfSiteIfNeeded(true);

            // The order matters: the grids must be found, and the list fetched and processed,
            // before either grid is loaded.
            FindControls();
            LoadRepoItemList();
            // Both grids filter the list this returns, so any entries it changes or drops show up
            // in them.
            _fullList = RepositoryExtensionProvider.ProcessList(_fullList);
            LoadInstalledList();
            LoadAvailableList();

            ToolkitUIGridHelper.GenerateJavascriptGlobalUrls(this);
            ScriptHelper.RegisterDialogScript(this);
            ResourceHelper.Register_ExtensionsList(this.Page.ClientScript);

            ToolkitUIHelper.AddListExtenderCss(this.Page.ClientScript);

            // Runs after the grids are loaded, so the subscription message is added last.
            UpdateSubscriptionInfoUI();
        }

        #endregion

        #region "Private method(s)"

        private void SetLatestSubscriptionInfo()
        {
            _subscription = SubscriptionUtility.GetSubscriptionInfo(VersionInfo.Component.Tool);
        }

        /// <summary>
        /// If the page is not a GlobalAdminPage, the as cast yields null and the call throws
        /// NullReferenceException.
        /// </summary>
        private void AddMessageToScreen(MessageTypeEnum e, string message)
        {
            (this.Page as GlobalAdminPage).AddMessage(e, message);
        }

        private void UpdateSubscriptionInfoUI()
        {
            // get the latest info in the subscription
            SetLatestSubscriptionInfo();

            // The subscription object is read through dynamic: add-ons granted (valid), a serial
            // number needed (status unknown, or a trial with days left), an update required (failed).
            dynamic dynSubscription = _subscription;

            // Worked cases: add-ons granted, serial number needed and 5 days left gives a warning
            // that shows 5. Add-ons granted with 0 days left gives no message. Add-ons not granted
            // with neither flag set also gives no message.
            if (!dynSubscription.GetToolkitAddOns)
            {
                if (dynSubscription.SerialNumberNeeded)
                {
                    // The custom settings are ensured only in the serial-number branch.
                    Settings.EnsureCustomSettingsExist();

                    // change the UI to tell the status of the subscription is unknown
                    AddHeaderMessageUI(MessageTypeEnum.Confirmation, string.Format(GetString("package.subscrval.unknownstatusinfo"), Constants.ProductShortName));
                }
                else if (dynSubscription.UpdateRequired)
                {
                    // change the UI to tell there is something wrong for validating the license       
                    AddHeaderMessageUI(MessageTypeEnum.Confirmation, string.Format(GetString("package.subscrval.fail"), Constants.ProductShortName));
                }
            }
            else if (dynSubscription.SerialNumberNeeded && dynSubscription.SerialNumberNeededDaysLeft > 0)
            {
                AddHeaderMessageUI(MessageTypeEnum.Warning, string.Format(GetString("package.subscrval.active"), Constants.ProductShortName, dynSubscription.SerialNumberNeededDaysLeft));
            }
        }

        private void AddHeaderMessageUI(MessageTypeEnum messageType, string messageData)
        {
            // A direct cast, so a page of another type throws InvalidCastException instead of
            // yielding null.
            GlobalAdminPage page = (GlobalAdminPage)this.Page;
            _ = page.Header;

            string boxClass = string.Empty;
            string iconClass = string.Empty;

            // Information and Confirmation get the same info styling. Any other value, such as an
            // error, falls through to the error box.
            switch (messageType)
            {

                case MessageTypeEnum.Information:
                    boxClass = "information-box";
                    iconClass = @"<i class=""icon-info""></i>";
                    break;

                case MessageTypeEnum.Confirmation:
                    boxClass = "information-box";
                    iconClass = @"<i class=""icon-info""></i>";
                    break;

                case MessageTypeEnum.Warning:
                    boxClass = "warning-box";
                    iconClass = @"<i class=""icon-triangle-warning""></i>";
                    break;

                default:
                    boxClass = "error-box";
                    iconClass = @"<i class=""icon-exclamation-triangle""></i>";
                    break;
            }

            // The markup is an outer div holding a content-msg div with the chosen box class,
            // followed by the icon and the message text.
            LiteralControl control = new LiteralControl(@"<div>
	<div class=""content-msg " + boxClass
                + @""">" + iconClass + messageData + "</div></div>");

            // A Confirmation clears every existing header action so that only the message is left.
            // Other types are inserted at index 0, ahead of the existing actions.
            if (messageType == MessageTypeEnum.Confirmation)
            {
                page.HeaderActions.Controls.Clear();
                page.HeaderActions.Controls.Add(control);
            }
            else
            {
                page.HeaderActions.Controls.AddAt(0, control);
            }
        }

        private void Control_OnAction(string sender, object param)
        {
            // get the latest info in the subscription
            SetLatestSubscriptionInfo();

            dynamic dynSubscription = _subscription;

            // Without add-on rights every action is blocked. extraMessage stays empty unless an
            // update is required, and it fills {0} of the format while the product name fills {1}.
            if (!dynSubscription.GetToolkitAddOns)
            {
                string extraMessage = "";
                if (dynSubscription.UpdateRequired)
                {
                    extraMessage = GetString("package.subscrval.forcenew");
                }

                AddMessageToScreen(MessageTypeEnum.Confirmation, String.Format(GetString("package.subscrval.nofoundinfo"), extraMessage, Constants.ProductShortName));
                return;
            }

            // Only the "AnalyzeCompare" sender is acted on; any other sender does nothing once the
            // check passes.
            if (sender == "AnalyzeCompare")
            {
                URLHelper.Redirect(ToolkitHelper.GetUrlForRunCompare(param));
            }
        }

        private void LoadRepoItemList()
        {
            // Reset on every call, so a repository that fails adds nothing and leaves no earlier
            // entries behind.
            _fullList = new List<RepositoryExtension>();
            // Only repositories whose ExtensionRepoEnabled flag is true are queried.
            ObjectQuery<ExtensionRepoInfo> repositories = RepositoryExtensionProvider.GetRepositories().WhereTrue("ExtensionRepoEnabled");
            foreach (ExtensionRepoInfo repo in repositories)
            {
                try
                {
                    // Each download is synchronous and gets its own WebClient, disposed
                    // afterwards, so the page waits for each repository in turn.
                    using (WebClient web = new WebClient())
                    {
                        string repoResponse = web.DownloadString(repo.ExtensionRepoUrl);
                        // An empty response is skipped without any message.
                        if (!string.IsNullOrEmpty(repoResponse))
                        {
                            JavaScriptSerializer serializer = new JavaScriptSerializer();
                            // Invalid JSON makes Deserialize throw ArgumentException, which is
                            // caught below.
                            RepositoryResponse repoItem = serializer.Deserialize<RepositoryResponse>(repoResponse);
                            // Stamping SourceRepo lets each extension be traced to the repository it
                            // came from once all results are merged into one list.
                            if (repoItem.Extensions != null)
                            {
                                repoItem.Extensions.ForEach(e => e.SourceRepo = repo.ExtensionRepoUrl);
                                _fullList.AddRange(repoItem.Extensions);
                            }
                        }
                    }
                }
                catch (WebException)
                {
                    // After the error is shown, the loop goes on to the next repository.
                    ShowError(String.Format("Cannot fetch extensions from {0}.  Please try again", repo.ExtensionRepoUrl));
                }
                catch (ArgumentException ae)
                {
                    // The exception message is passed as the second argument to ShowError.
                    ShowError("Cannot fetch basic version information - please contact the Toolkit support staff.", ae.Message);
                }
            }
        }

        /// <summary>
        /// Loads the list into the control and adds the related columns
        /// </summary>
        private void LoadInstalledList()
        {
            var installedExtensionsColumns = new List<ToolkitGridColumnInfo>();
            installedExtensionsColumns.Add(new ToolkitGridColumnInfo() { FieldName = "Name", HeaderText = GetString("general.name") });
            installedExtensionsColumns.Add(new ToolkitGridColumnInfo() { FieldName = "Description", HeaderText = GetString("devtools_export_objectoptions_description"), CssClass = "text-left" });
            installedExtensionsColumns.Add(new ToolkitGridColumnInfo() { FieldName = "LocalVersion", HeaderText = GetString("Kentico.LogSubmit_CommentPlaceHolderVersion") });
            installedExtensionsColumns.Add(new ToolkitGridColumnInfo() { FieldName = "Version", HeaderText = GetString("Kentico.LogSubmit_CommentPlaceHolderVersion") });
            installedExtensionsColumns.Add(new ToolkitGridColumnInfo() { FieldName = "Button", HeaderText = string.Empty, ColumnType = "Actions" });

            // Installed entries go here and the rest go to the available grid, so each extension
            // appears in exactly one of the two grids.
            _installedExtensionList.LoadGrid(_fullList.Where(e => e.Installed).ToList(), installedExtensionsColumns);

        }

        /// <summary>
        /// Loads the list into the control and adds the related columns
        /// </summary>
        private void LoadAvailableList()
        {
            // The available grid has the same columns as the installed grid.
            var availableExtensionsColumns = new List<ToolkitGridColumnInfo>();
            availableExtensionsColumns.Add(new ToolkitGridColumnInfo() { FieldName = "Name", HeaderText = GetString("general.name") });
            availableExtensionsColumns.Add(new ToolkitGridColumnInfo() { FieldName = "Description", HeaderText = GetString("devtools_export_objectoptions_description"), CssClass = "text-left" });
            availableExtensionsColumns.Add(new ToolkitGridColumnInfo() { FieldName = "LocalVersion", HeaderText = GetString("Kentico.LogSubmit_CommentPlaceHolderVersion") });
            availableExtensionsColumns.Add(new ToolkitGridColumnInfo() { FieldName = "Version", HeaderText = GetString("Kentico.LogSubmit_CommentPlaceHolderVersion") });
            availableExtensionsColumns.Add(new ToolkitGridColumnInfo() { FieldName = "Button", HeaderText = string.Empty, ColumnType = "Actions" });

            // This is the complement of the installed filter, and both filters read the same
            // processed list.
            _availableExtensionList.LoadGrid(_fullList.Where(e => !e.Installed).ToList(), availableExtensionsColumns);

        }

        #endregion
    }
}
