using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CMS.ExtendedControls;
using CMS.UIControls;
using CMS.Helpers;
using CMS.IO;

namespace VelbeTo.Tools.Common.UI
{
    /// <summary>
    /// CMS Modal Page that allows user to install Module Resource packages to a local CMS instance
    /// </summary>
    /// <seealso cref="CMS.UIControls.CMSModalPage" />
    [Title("Kentico Module Updater")]
    public partial class KenticoObjectImporterControl : CMSModalPage
    {
        #region "Fields"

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
        /// The literal containing the completion message
        /// </summary>
        private Literal _dwnlVersion;

        /// <summary>
        /// The literal containing the remote site legend
        /// </summary>
        private Literal _ltlPackageSite;

        /// <summary>
        /// The literal containing the package name legend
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

            // literals
            _dwnlVersion = (Literal)ControlHelper.FindControlRecursive(this.Page, DwnlVersion);
            _ltlPackageSite = (Literal)ControlHelper.FindControlRecursive(this.Page, LtlPackageSite);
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

            ResourceHelper.Register_ExtensionsInstaller(Page.ClientScript);
            ScriptHelper.RegisterClientScriptBlock(this.Page, typeof(string), "ToggleCustomDomainHtmlType", ScriptHelper.GetScript("jQuery('#custom_domain_idShortID-btn').css('display', 'none');"), false);

            PageTitle.IsDialog = true;
            PageTitle.TitleText = GetString("KX_Updater.ModalPanelTitle");
            _btnClose.Visible = false;

            // without a stored site the view is set up from the query string, otherwise the package is imported
            if (this.ViewState[CurrentSiteViewStateKey] == null)
            {
                SetupViewBasedOnQueryString();
            }
            else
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
                        return;
                    }
                }

                returnValue = CompareHelper.ImportRemotePackage(CurrentSite, linkedCredentialsExists, _txtDomain.Text, _txtLogin.Text, _txtPassword.Text, PackageUrl.Contains("://") ? PackageUrl : this.Server.MapPath(PackageUrl));
                if (!string.IsNullOrEmpty(returnValue))
                {
                    string headerErrorMessage = AutoDownloadError + CurrentSite.ToolkitSiteUrl;

                    if (returnValue.Contains(AppIsNotWeb) || returnValue.Contains(ExportPathNoWebsite))
                    {
                        headerErrorMessage = AutoDownloadWebsiteOrContent;
                    }

                    ShowError(headerErrorMessage, returnValue, string.Empty);
                    return;
                }

                _btnAutoUpdate.Visible = _pnlFormAutoUpdate.Visible = false;
                _btnClose.Visible = true;
                _dwnlVersion.Text = DownloadCompleteLegend;
                this.ShowConfirmation(DownloadCompleteMessage, true);
            }
        }

        /// <summary>
        /// Sets up the view values based on the query string.
        /// </summary>
        private bool SetupViewBasedOnQueryString()
        {
            // Package URL
            PackageUrl = QueryHelper.GetString("Exportdownload", string.Empty);

            // Module GUID
            Guid module = QueryHelper.GetGuid("packageGuid", Guid.Empty);

            // Package Name
            string packageName = QueryHelper.GetString("subFolder", DefaultVersion);

            // Check URL parameters
            if (module.Equals(Guid.Empty))
            {
                return false;
            }

            // Set up CurrentSite object from the module GUID (the property never reads null, so the site found is checked)
            ToolkitSiteInfo site = ToolkitSiteInfoProvider.GetToolkitSiteInfo(module);
            CurrentSite = site;

            if (site == null)
            {
                _btnAutoUpdate.Visible = _pnlFormAutoUpdate.Visible = false;
                ShowError(NoToolkitSite + module, null, null);
                return false;
            }

            _ltlPackageSite.Text = string.Format(FormatRemoteLocalUrl, CurrentSite.ToolkitSiteDisplayName, CurrentSite.ToolkitSiteUrl);
            _currentV.Text = HTMLHelper.HTMLEncode(packageName);
            _ltlPackageName.Text = string.Format(FormatDisplayPackageName_Full, HTMLHelper.HTMLEncode(PackageUrl), HTMLHelper.HTMLEncode(Path.GetFileName(PackageUrl)));

            return true;

        }


        /// <summary>
        /// Handles the Click event of the BtnAutoUpdate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void btnAutoUpdate_Click(object sender, EventArgs e)
        {
        }
        #endregion Page Events
    }
}
