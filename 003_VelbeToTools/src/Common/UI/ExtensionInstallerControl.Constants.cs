namespace VelbeTo.Tools.Common.UI
{
    /// <summary>
    /// The ids of the installer's controls (its markup, ~/CMSModules/VelbeToTools/Common/ExtensionInstaller.aspx),
    /// its view-state keys, defaults and texts. The object importer shares them.
    /// </summary>
    public partial class ExtensionInstallerControl
    {
        // View-state keys
        internal const string CurrentSiteViewStateKey = "VelbeTo.Installer.CurrentSite";
        internal const string PackageUrlKey = "VelbeTo.Installer.PackageUrl";

        // Control ids
        internal const string TxtWindowsLoginUserId = "txtWindowsLoginUserId";
        internal const string TxtWindowsLoginPassword = "txtWindowsLoginPassword";
        internal const string TxtWindowsLoginDomain = "txtWindowsLoginDomain";
        internal const string BtnAutoUpdate = "btnAutoUpdate";
        internal const string BtnClose = "btnClose";
        internal const string PanelAutoUpdate = "pnlAutoUpdate";
        internal const string PnlLinkDownload = "pnlLinkDownload";
        internal const string DwnlVersion = "ltlDownloadVersion";
        internal const string LtlPackageSite = "ltlPackageSite";
        internal const string LtlVersionCaption = "ltlVersionCaption";
        internal const string CurrentModVersion = "ltlModuleVersion";
        internal const string LtlPackageName = "ltlPackageName";

        // Defaults of the query values
        internal const string DefaultVersion = "12.0";
        internal const string DefaultPackageName = "install";

        // Texts (HTML)
        /// <summary>{0} the reason given with the request.</summary>
        internal const string NoRemoteModuleReturned = "The extension was not found in the repositories: {0}";
        internal const string NoSiteLocalConfigSettings = "This site is not a toolkit site yet; open the toolkit's site list once to register it: ";
        /// <summary>{0} the site's name, {1} its URL.</summary>
        internal const string FormatRemoteLocalUrl = "Site: <strong>{0}</strong> ({1})";
        internal const string NewVersionLegend = "New version: ";
        internal const string UpgradeOfLegend = "Upgrade of ";
        internal const string LegendLineBreak = "<br />";
        internal const string ModVersionExportLegend = "Version: ";
        internal const string FormatDisplayModule_Full = "Extension: ";
        /// <summary>{0} the package's URL or path.</summary>
        internal const string FormatDisplayPackageName_Full = "Package: {0}";
        internal const string InstallationPathNoWebsiteConfig = "The Windows account was not accepted by ";
        internal const string AutoDownloadError = "The package could not be installed on ";
        /// <summary>Parts of the import errors of a site that is no web site project or cannot write its content.</summary>
        internal const string AppIsNotWeb = "is not a web site";
        internal const string ExportPathNoWebsite = "export path";
        internal const string AutoDownloadWebsiteOrContent = "The package could not be installed: the site is no web site project, or its files cannot be written.";
        internal const string DownloadCompleteLegend = "Imported on the site.<br />";
        internal const string DownloadCompleteMessage = "The package was installed.";
    }
}
