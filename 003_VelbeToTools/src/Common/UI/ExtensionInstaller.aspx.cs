using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using CMS.ExtendedControls;
using CMS.UIControls;
using CMS.Helpers;
using VelbeTo.Tools.Extensions;

namespace VelbeTo.Tools.Common.UI
{
    /// <summary>
    /// CMS Modal Page that allows user to install Extensions packages onto a local CMS instance
    /// </summary>
    /// <seealso cref="CMS.UIControls.CMSModalPage" />
    [Title("Extensions Updater")]
    public partial class ExtensionInstallerControl : CMSModalPage
    {
        #region "Fields"

        /// <summary>
        /// The value of the Package type
        /// </summary>
        private string _packageType = "";

        /// <summary>
        /// The value of the Version legend
        /// </summary>
        private string _version = "";

        /// <summary>
        /// The value of the local Version number (if applicable)
        /// </summary>
        private string _localVersion = "";

        /// <summary>
        /// The value of the Package Name
        /// </summary>
        private string _extensionName = "";

        /// <summary>
        /// The TextBox containing the Login name
        /// </summary>
        private TextBox _txtLogin;

        /// <summary>
        /// The TextBox containing the Password
        /// </summary>
        private TextBox _txtPassword;

        /// <summary>
        /// The TextBox containing the Domain
        /// </summary>
        private TextBox _txtDomain;

        /// <summary>
        /// The Button that initiates the download and installation of a remote package
        /// </summary>
        private LocalizedButton _btnAutoUpdate;

        /// <summary>
        /// The Close button that closes the dialog
        /// </summary>
        private LocalizedButton _btnClose;

        /// <summary>
        /// The panel containing the auto-update fields
        /// </summary>
        private Panel _pnlFormAutoUpdate;

        /// <summary>
        /// The panel containing the download link
        /// </summary>
        private Panel _pnlLinkDownload;

        /// <summary>
        /// The literal containing the module legend and the completion message
        /// </summary>
        private Literal _dwnlVersion;

        /// <summary>
        /// The literal containing the remote site legend
        /// </summary>
        private Literal _ltlPackageSite;

        /// <summary>
        /// The literal containing the version caption
        /// </summary>
        private Literal _ltlVersionCaption;

        /// <summary>
        /// The literal containing the package version legend
        /// </summary>
        private Literal _currentV;

        /// <summary>
        /// The literal containing the package URL legend
        /// </summary>
        private Literal _ltlPackageName;

        #endregion "Fields"

        #region "ViewState"

        /// <summary>
        /// Gets or sets the site information associated with this instance.
        /// </summary>
        private ToolkitSiteInfo CurrentSite
        {
            // Even reading this property stores an empty ToolkitSiteInfo under the key when none
            // is present, so Page_Load takes the install branch on every later postback.
            get
            {
                if (ViewState[CurrentSiteViewStateKey] == null)
                {
                    ViewState[CurrentSiteViewStateKey] = new ToolkitSiteInfo();
                }
                return ValidationHelper.GetValue<ToolkitSiteInfo>(ViewState[CurrentSiteViewStateKey]);
            }

            set
            {
                ViewState[CurrentSiteViewStateKey] = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of the path of the exported module package .
        /// </summary>
        private string PackageUrl
        {
            get
            {
                if (ViewState[PackageUrlKey] == null)
                {
                    ViewState[PackageUrlKey] = string.Empty;
                }
                // Never returns null. An unset URL reads as an empty string.
                return ValidationHelper.GetString(ViewState[PackageUrlKey], string.Empty);
            }

            set
            {
                ViewState[PackageUrlKey] = value;
            }
        }

        #endregion "ViewState"

        #region "Initialization"

        /// <summary>
        /// Initializes the component Fields and event handler methods
        /// </summary>
        private void InitializeComponent()
        {
            // textboxes
            _txtLogin = (TextBox)ControlHelper.FindControlRecursive(this.Page, TxtWindowsLoginUserId);
            _txtPassword = (TextBox)ControlHelper.FindControlRecursive(this.Page, TxtWindowsLoginPassword);
            _txtDomain = (TextBox)ControlHelper.FindControlRecursive(this.Page, TxtWindowsLoginDomain);

            // buttons
            _btnAutoUpdate = (LocalizedButton)ControlHelper.FindControlRecursive(this.Page, BtnAutoUpdate);
            _btnClose = (LocalizedButton)ControlHelper.FindControlRecursive(this.Page, BtnClose);

            // panels
            _pnlFormAutoUpdate = (Panel)ControlHelper.FindControlRecursive(this.Page, PanelAutoUpdate);
            _pnlLinkDownload = (Panel)ControlHelper.FindControlRecursive(this.Page, PnlLinkDownload);

            // literals
            _dwnlVersion = (Literal)ControlHelper.FindControlRecursive(this.Page, DwnlVersion);
            _ltlPackageSite = (Literal)ControlHelper.FindControlRecursive(this.Page, LtlPackageSite);
            _ltlVersionCaption = (Literal)ControlHelper.FindControlRecursive(this.Page, LtlVersionCaption);
            _currentV = (Literal)ControlHelper.FindControlRecursive(this.Page, CurrentModVersion);
            _ltlPackageName = (Literal)ControlHelper.FindControlRecursive(this.Page, LtlPackageName);
        }

        #endregion Initialization

        #region "Page Events"

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Initializes the component Fields and event handler methods.
            InitializeComponent();

            PageTitle.IsDialog = true;
            PageTitle.TitleText = GetString("Ext_Installer.ModalPanelTitle");
            // The close button is shown only by ShowErrorMessage or after a successful install.
            _btnClose.Visible = false;

            // without a stored site the panels are set up, otherwise the package is installed
            if (this.ViewState[CurrentSiteViewStateKey] == null)
            {
                // ViewState is checked directly because going through CurrentSite would create the
                // entry and force the install branch.
                LoadPanels();
            }
            else
            {
                InstallPackage();
            }
            // Registered on both branches, so the scripts are present on every load.
            ResourceHelper.Register_ExtensionsInstaller(Page.ClientScript);
            ScriptHelper.RegisterClientScriptBlock(this.Page, typeof(string), "ToggleCustomDomainHtmlType", ScriptHelper.GetScript("jQuery('#custom_domain_idShortID-btn').css('display', 'none');"), false);
        }

        /// <summary>
        /// Sets up the view values based on the query string.
        /// </summary>
        private bool SetupViewBasedOnQueryString()
        {
            string remoteModuleID = QueryHelper.GetString("remoteModuleID", string.Empty);

            #region "Setup fields based on query string values"

            // A remote module id was given, so we build our model on the repository extension
            if (!string.IsNullOrEmpty(remoteModuleID))
            {
                // This type makes LoadPanels use the export layout rather than the autoupgrade
                // one.
                _packageType = "localVersion";
                _version = QueryHelper.GetString("localVersionNumber", DefaultVersion);

                RepositoryExtension remoteModule = RepositoryExtensionProvider.GetRepositoryExtension(remoteModuleID, _version);
                if (remoteModule != null)
                {
                    // Kept in ViewState so the install postback still knows which package to
                    // fetch.
                    PackageUrl = remoteModule.DownloadUrl;

                    _localVersion = remoteModule.LocalVersion;
                    _extensionName = remoteModule.Name;

                }
                else
                {
                    // if not found in the provider, bail out with a little information
                    string noModuleReturned = QueryHelper.GetString("noRepRet", string.Empty);
                    // Without a "noRepRet" value the method still returns true, with PackageUrl
                    // and the names left at their defaults.
                    if (!string.IsNullOrEmpty(noModuleReturned))
                    {
                        ShowErrorMessage(noModuleReturned);
                        return false;
                    }
                }
            }
            else
            {
                // Package URL
                PackageUrl = QueryHelper.GetString("downloadUrl", string.Empty);

                // Set the local version and the version of the remote package
                _localVersion = QueryHelper.GetString("packageVersion", DefaultVersion);
                // The query keys map across fields: "packageType" feeds _version, "packageName"
                // feeds _packageType, and "image" feeds _extensionName.
                _version = QueryHelper.GetString("packageType", DefaultVersion);

                // Package type
                _packageType = QueryHelper.GetString("packageName", DefaultPackageName);

                // Package Name
                _extensionName = QueryHelper.GetString("image", string.Empty);
            }

            #endregion "Setup fields based on query string values"

            return true;

        }

        /// <summary>
        /// Shows the error message.
        /// </summary>
        /// <param name="formatMessage">The format message.</param>
        private void ShowErrorMessage(string formatMessage)
        {
            _pnlFormAutoUpdate.Visible = false;
            _pnlLinkDownload.Visible = true;
            _btnAutoUpdate.Visible = false;
            _btnClose.Visible = true;
            // Only the message is encoded. Any markup comes from the NoRemoteModuleReturned format
            // string.
            _pnlLinkDownload.Controls.Add(new Literal() { Text = string.Format(NoRemoteModuleReturned, HTMLHelper.HTMLEncode(formatMessage)) });
        }

        /// <summary>
        /// Loads the "from" site panels.
        /// </summary>
        /// <returns></returns>
        private bool LoadPanels()
        {
            // On failure CurrentSite is never stored, so the next load runs LoadPanels again.
            if (!SetupViewBasedOnQueryString())
            {
                return false;
            }

            #region "Get the display properties"

            // Local Site URL
            string localUrl = ToolkitHelper.GetCurrentSiteUrl();

            // Remote Site URL
            CurrentSite = ToolkitSiteInfoProvider.GetCurrentSiteInfo();
            // CurrentSite is stored before this check, so even when it fails the next postback
            // goes to InstallPackage. A null from the provider comes back from the getter as an
            // empty ToolkitSiteInfo, so the empty URL test is what rejects it.
            if (CurrentSite == null || String.IsNullOrEmpty(CurrentSite.ToolkitSiteUrl))
            {
                this.ShowError(NoSiteLocalConfigSettings + localUrl, null, null);
                return false;
            }

            _ltlPackageSite.Text = string.Format(FormatRemoteLocalUrl, CurrentSite.ToolkitSiteDisplayName, CurrentSite.ToolkitSiteUrl);

            // Account for autoUpgrade
            if (_packageType.ToLower() == "autoupgrade")
            {
                // The comparison ignores case. Any other type, including "localVersion", falls
                // through to the export layout.
                _ltlVersionCaption.Text = NewVersionLegend;
                _currentV.Text = HTMLHelper.HTMLEncode(_version);
                _dwnlVersion.Text = UpgradeOfLegend + HTMLHelper.HTMLEncode(_extensionName) + LegendLineBreak;
            }
            else
            {
                _ltlVersionCaption.Text = ModVersionExportLegend;
                // The whole string is encoded. For example, local "2.1" and version "12" give "2.1
                // (Exported from KX v12)".
                _currentV.Text = HTMLHelper.HTMLEncode(_localVersion + " (Exported from KX v" + _version + ")");
                _dwnlVersion.Text = FormatDisplayModule_Full + HTMLHelper.HTMLEncode(_extensionName) + LegendLineBreak;
            }

            _ltlPackageName.Text = string.Format(FormatDisplayPackageName_Full, HTMLHelper.HTMLEncode(PackageUrl));

            #endregion "Get the display properties"
            
            return true;
        }

        /// <summary>
        /// Downloads and installs the remote package.
        /// </summary>
        private void InstallPackage()
        {
            bool linkedCredentialsExists = false;

            string returnValue;

            // if credentials were entered, authenticate the windows user first
            if (!string.IsNullOrEmpty(_txtPassword.Text) || !string.IsNullOrEmpty(_txtDomain.Text))
            {
                linkedCredentialsExists = true;
                string userLoginAuthError = CompareHelper.AuthenticateWindowsUser(CurrentSite, _txtDomain.Text, _txtLogin.Text, _txtPassword.Text);
                if (!string.IsNullOrEmpty(userLoginAuthError))
                {
                    this.ShowError(InstallationPathNoWebsiteConfig + CurrentSite.ToolkitSiteUrl, userLoginAuthError, string.Empty);
                    // Returning here leaves the auto-update form and button visible so the user
                    // can retry.
                    return;
                }
            }

            // PackageUrl comes from ViewState here, because the query string is only parsed on the
            // first load.
            returnValue = CompareHelper.ImportRemotePackage(CurrentSite, linkedCredentialsExists, _txtDomain.Text, _txtLogin.Text, _txtPassword.Text, PackageUrl);
            if (!string.IsNullOrEmpty(returnValue))
            {
                string headerErrorMessage = AutoDownloadError + CurrentSite.ToolkitSiteUrl;

                // These two errors get a generic header that does not include the site URL.
                if (returnValue.Contains(AppIsNotWeb) || returnValue.Contains(ExportPathNoWebsite))
                {
                    headerErrorMessage = AutoDownloadWebsiteOrContent;
                }

                this.ShowError(headerErrorMessage, returnValue, string.Empty);
                return;
            }

            // On success the form is hidden and the module legend is replaced by the completion
            // legend.
            _btnAutoUpdate.Visible = _pnlFormAutoUpdate.Visible = false;
            _btnClose.Visible = true;
            _dwnlVersion.Text = DownloadCompleteLegend;
            this.ShowConfirmation(DownloadCompleteMessage, true);
        }

        /// <summary>
        /// Handles the Click event of the BtnAutoUpdate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void btnAutoUpdate_Click(object sender, EventArgs e)
        {
        }

        #endregion Page Events:
    }
}
