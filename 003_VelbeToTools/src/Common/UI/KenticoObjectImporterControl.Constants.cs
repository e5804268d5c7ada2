/*
 * Aliases the extension installer's control ids, view-state keys, defaults and texts under the
 * same names for the object importer. Only NoToolkitSite and the package-name format hold text of
 * their own.
 */
namespace VelbeTo.Tools.Common.UI
{
    /// <summary>
    /// The ids of the object importer's controls (its markup, ~/CMSModules/VelbeToTools/Common/KenticoObjectImporter.aspx),
    /// its view-state keys, defaults and texts: the installer's, but for the package name, which here names the file.
    /// </summary>
    public partial class KenticoObjectImporterControl
    {
        /// <summary>
        /// Const aliases take the installer's value when compiled, so editing a text there changes
        /// it here as well.
        /// </summary>
        private const string CurrentSiteViewStateKey = ExtensionInstallerControl.CurrentSiteViewStateKey;
        private const string PackageUrlKey = ExtensionInstallerControl.PackageUrlKey;

        private const string TxtWindowsLoginUserId = ExtensionInstallerControl.TxtWindowsLoginUserId;
        private const string TxtWindowsLoginPassword = ExtensionInstallerControl.TxtWindowsLoginPassword;
        private const string TxtWindowsLoginDomain = ExtensionInstallerControl.TxtWindowsLoginDomain;
        private const string BtnAutoUpdate = ExtensionInstallerControl.BtnAutoUpdate;
        private const string BtnClose = ExtensionInstallerControl.BtnClose;
        /// <summary>
        /// Only some of the installer's ids are aliased: PnlLinkDownload and LtlVersionCaption have
        /// no counterpart here.
        /// </summary>
        private const string PanelAutoUpdate = ExtensionInstallerControl.PanelAutoUpdate;
        private const string DwnlVersion = ExtensionInstallerControl.DwnlVersion;
        private const string LtlPackageSite = ExtensionInstallerControl.LtlPackageSite;
        private const string CurrentModVersion = ExtensionInstallerControl.CurrentModVersion;
        private const string LtlPackageName = ExtensionInstallerControl.LtlPackageName;

        /// <summary>
        /// Only the version default is aliased; the installer's DefaultPackageName is not.
        /// </summary>
        private const string DefaultVersion = ExtensionInstallerControl.DefaultVersion;

        private const string FormatRemoteLocalUrl = ExtensionInstallerControl.FormatRemoteLocalUrl;
        /// <summary>
        /// Ends with a colon and space, so the GUID is appended after it rather than formatted in.
        /// </summary>
        private const string NoToolkitSite = "No toolkit site has the GUID that the importer was opened for: ";
        /// <summary>{0} the package's URL or path, {1} its file name.</summary>
        private const string FormatDisplayPackageName_Full = "Package: {1} ({0})";
        private const string InstallationPathNoWebsiteConfig = ExtensionInstallerControl.InstallationPathNoWebsiteConfig;
        private const string AutoDownloadError = ExtensionInstallerControl.AutoDownloadError;
        /// <summary>
        /// Import error fragments, aliased so both controls look for the same texts.
        /// </summary>
        private const string AppIsNotWeb = ExtensionInstallerControl.AppIsNotWeb;
        private const string ExportPathNoWebsite = ExtensionInstallerControl.ExportPathNoWebsite;
        private const string AutoDownloadWebsiteOrContent = ExtensionInstallerControl.AutoDownloadWebsiteOrContent;
        private const string DownloadCompleteLegend = ExtensionInstallerControl.DownloadCompleteLegend;
        private const string DownloadCompleteMessage = ExtensionInstallerControl.DownloadCompleteMessage;
    }
}
