/*
 * Turns ErrorInfo values into HTML messages for the user and decides when a version comparison
 * produces a version error. GetUserErrorMessage chooses text by ErrorCode and prefixes the encoded
 * original error text. It then wraps the result in a header through its string overload. The
 * private helpers build upgrade guidance. They prefer a direct update link when exactly one
 * installation package matches the remote Kentico version, and otherwise list packages through
 * AppendAgentDownloadLinks. UpdateVersionIssueInformation compares the local and remote component
 * versions and replaces a clean ErrorInfo with a version error.
 */
using VelbeTo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace VelbeTo.Tools
{
    public static class ErrorInfoHelper
    {
        public static string GetUserErrorMessage(ErrorInfo errorInfo, ToolkitSiteInfo siteInfo = null)
        {
            string userErrorMessage = string.Empty;

            // Codes are checked in order. Any code not matched below falls to the final else,
            // which reports it as unknown.
            if (errorInfo.ErrorCode == ErrorCode.Exception)
            {
                userErrorMessage = "An exception occurred while trying to connect to the specified website. This website might not be valid.";
            }
            else if (errorInfo.ErrorCode == ErrorCode.NotInstalled)
            {
                userErrorMessage = "The BelnoVel Kentico Agent has not been installed on the specified site.";
            }
            else if (errorInfo.ErrorCode == ErrorCode.NotUpToDate)
            {
                userErrorMessage = GetNotUpToDateErrorMessage(errorInfo, siteInfo);
            }
            else if (errorInfo.ErrorCode == ErrorCode.VersionOutOfSync)
            {
                // An out-of-sync version gets the same text as an out-of-date one. Severity shows
                // only through the header and IsCriticalError.
                userErrorMessage = GetNotUpToDateErrorMessage(errorInfo, siteInfo);
            }
            else if (errorInfo.ErrorCode == ErrorCode.NotSupportedOnSite)
            {
                userErrorMessage = "Your BelnoVel Digital Services team does not support this action at this time. <br/>Please login to the server and run the task manually.<br/>Or please contact us to schedule a time to perform this action.";
            }
            else if (errorInfo.ErrorCode == ErrorCode.LocalAgent || errorInfo.ErrorCode == ErrorCode.LocalService)
            {
                userErrorMessage = "This tool cannot be ran from the server its managing. It must be run on a different server.";
            }
            else if (errorInfo.ErrorCode == ErrorCode.CustomModuleErrorOnRemote)
            {
                // The word "Description" followed by the download paragraph fills the {0} slot in
                // this sentence.
                userErrorMessage = string.Format("The specified website {0} might have a problem with one of its custom modules. <br/> Please check the Kentico event log or contact us for further investigation", AppendAgentDownloadLinks(errorInfo, siteInfo, "Description"));
            }
            else if (errorInfo.ErrorCode == ErrorCode.CustomError)
            {
                string versionMessage = string.Empty;

                // The version note is added only when a component version was reported and it
                // differs from the local version of that component.
                if (errorInfo.ComponentVersion != null && !VersionInfo.GetComponentVersion(errorInfo.Component).Equals(errorInfo.ComponentVersion))
                {
                    versionMessage = string.Format("<br/>The installation package {0} needs to be updated.", AppendAgentDownloadLinks(errorInfo, siteInfo, "Link"));
                }

                // Only the exception text is HTML-encoded. versionMessage carries link markup and
                // is inserted as it is.
                userErrorMessage = string.Format("<b>Error:</b> There was an exception: <br/>{0}{1}<br/>", HttpUtility.HtmlEncode(errorInfo.ErrorMessage), versionMessage);
            }
            else
            {
                userErrorMessage = string.Format("Unknown error code <i>{0}</i>. The following versions of your installation instance was not be in sync or up to date. <br/>{1}", errorInfo.ErrorCode, AppendAgentDownloadLinks(errorInfo, siteInfo, "Link"));
            }

            if (!string.IsNullOrEmpty(errorInfo.OriginalErrorText))
            {
                // Double quotes become single quotes before encoding. The original text is placed
                // before the chosen message, separated by a line break.
                userErrorMessage = string.Format("{0}<br/>{1}", HttpUtility.HtmlEncode(errorInfo.OriginalErrorText.Replace('"', '\'')), userErrorMessage);
            }

            // IsWarning takes precedence over IsCriticalError. An ErrorInfo with both flags set
            // gets the "Warning" header.
            return GetUserErrorMessage(userErrorMessage, siteInfo, errorInfo.IsWarning ? "Warning" : (errorInfo.IsCriticalError ? "Critical Error" : "Error"));
        }

        public static string GetUserErrorMessage(string errorText, ToolkitSiteInfo siteInfo = null, string errorType = "Error")
        {
            // With a site, its display name follows the message after two line breaks. Without
            // one, the message ends with those breaks.
            if (siteInfo != null)
            {
                return string.Format("<b>{0}:</b> {1}<br/><br/>{2}", errorType, errorText, siteInfo.ToolkitSiteDisplayName);
            }

            return string.Format("<b>{0}:</b> {1}<br/><br/>", errorType, errorText);
        }

        public static ErrorInfo UpdateVersionIssueInformation(ErrorInfo currentErrorInfo, VersionInfo.Component component, string remoteComponentVersion, string remoteKenticoVersion)
        {
            // An ErrorInfo that already reports an error or warning is returned unchanged, so an
            // earlier problem is not overwritten.
            if (!currentErrorInfo.IsError && !currentErrorInfo.IsWarning)
            {
                Version localVersion = VersionInfo.GetComponentVersion(component);
                Version remoteVersion;
                // An unparsable remote version leaves remoteVersion null, which skips the
                // comparison below.
                Version.TryParse(remoteComponentVersion, out remoteVersion);

                if (remoteVersion != null && localVersion != null)
                {
                    // Major is compared first and Build second; Minor is never compared. For
                    // example, local 2.1.50 against remote 3.0.10 gives NotUpToDate, because 3 is
                    // not below 2 but 10 is below 50. Remote 1.4.60 against local 2.1.50 gives
                    // VersionOutOfSync.
                    if (remoteVersion.Major < localVersion.Major)
                    {
                        currentErrorInfo = new ErrorInfo(component, remoteVersion, remoteKenticoVersion, ErrorCode.VersionOutOfSync);
                    }
                    else if (remoteVersion.Build < localVersion.Build)
                    {
                        currentErrorInfo = new ErrorInfo(component, remoteVersion, remoteKenticoVersion, ErrorCode.NotUpToDate);
                    }
                }
            }

            return currentErrorInfo;
        }

        #region Private Functions

        private static string GetNotUpToDateErrorMessage(ErrorInfo errorInfo, ToolkitSiteInfo siteInfo)
        {
            // The local version of the component is shown as the recommended version. The reported
            // ComponentVersion is shown as the current one.
            Version version = VersionInfo.GetComponentVersion(errorInfo.Component);

            string errorHeader = "<b>Warning:</b> The BelnoVel Kentico Agent is out of date. <br/>";
            if (errorInfo.IsCriticalError)
            {
                errorHeader = "<b>Critical Error:</b> The BelnoVel Kentico Agent is out of date. <br/>";
            }

            // A direct update link is preferred. The generic download links are used only when no
            // single matching package exists.
            string betterVersion = AddLinkForNotUpToDateInstallationPackage(errorInfo, siteInfo);

            //if there is no better version then provide the download links
            if (string.IsNullOrEmpty(betterVersion))
            {
                betterVersion = AppendAgentDownloadLinks(errorInfo, siteInfo, "Link");
            }

            string localVersion = errorInfo.ComponentVersion.ToString().Replace(".0.", ".X.");
            // Slot {5} is the header, {0} and {1} are the site name and URL used as the link, {3}
            // is the reported version and {2} is the local version. A null siteInfo leaves the
            // name and URL empty.
            return string.Format("{5}<a href='{1}'>{0}</a><br/>Current Version:  <strong>{3}</strong> Recommend Version: <strong>{2}</strong> to get latest release on {1}<br>{4}", new object[]{siteInfo?.ToolkitSiteDisplayName, siteInfo?.ToolkitSiteUrl, version, localVersion, betterVersion, errorHeader}); 
        }

        /// <summary>
        /// Returns the given text followed by the download links of the Agent installation packages
        /// </summary>
        /// <param name="errorInfo"></param>
        /// <param name="siteInfo"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        private static string AppendAgentDownloadLinks(ErrorInfo errorInfo, ToolkitSiteInfo siteInfo, string text)
        {
            // Passing false with the Kentico version looks for exact package matches. Only a
            // single match produces a download link.
            List<string> links = ToolkitHelper.GetAgentInstallationPackages(false, errorInfo.KenticoVersion);

            string agentInstallationPackage = string.Empty;
            string downloadLink = string.Empty;

            if (links.Count == 1)
            {
                agentInstallationPackage = links.SingleOrDefault().ToString();
                downloadLink = string.Format("<p><a href=\"{0}\">Download the BelnoVel Kentico Agent</a> and install the package on <a href=\"{1}\">{1}</a> to upgrade to the latest release.</p>", agentInstallationPackage, siteInfo?.ToolkitSiteUrl); 
            }
            else
            {
                // With zero or several matches, the list is fetched again with true, and each
                // entry is written out followed by a line break.
                links = ToolkitHelper.GetAgentInstallationPackages(true, errorInfo.KenticoVersion);
                downloadLink += "<p>No package found for the following Kentico versions: ";
                foreach (var item in links)
                {
                    downloadLink = downloadLink + item + "<br/>";
                }
            }

            return string.Format("{0}{1}", text, downloadLink);
        }

        private static string AddLinkForNotUpToDateInstallationPackage(ErrorInfo errorInfo, ToolkitSiteInfo siteInfo)
        {
            if (errorInfo.ComponentVersion.ToString() == "1.0.0.X")
            {
                return string.Empty;
            }

            // Reported builds below 48 never get an update link, so the message falls back to the
            // download links.
            if (errorInfo.ComponentVersion.Build < 48)
            {
                return string.Empty;
            }

            //get install package for the remote server version
            string betterVersion = GetInstallationPackageFilenameOrNothing(errorInfo.KenticoVersion);

            //there is no match, do not return the link
            if (string.IsNullOrEmpty(betterVersion))
            {
                return string.Empty;
            }

            // The link points at the update page under the application root. It opens in a named
            // target, so repeated clicks reuse the same window.
            return string.Format("<br/><a href='" + UrlHelper.ResolveUrl("~/") + "BelnoVelKenticoAgentUpdateStep.aspx?SiteGUID={0}&KenticoVersion={1}&Version={2}&LocalPortalUrl={3}' target='BelnoVelKenticoAgentUpdateStep' >Click on this link to run the update</a> or open the link in a new tab to see detailed instruction on performing the update manually.<br/>", new object[]{ 
                System.Uri.EscapeUriString(siteInfo?.ToolkitSiteGUID.ToString() ?? string.Empty), System.Uri.EscapeUriString(betterVersion), System.Uri.EscapeUriString(errorInfo.ComponentVersion.ToString()), siteInfo?.ToolkitSiteUrl });
        }

        private static string GetInstallationPackageFilenameOrNothing(string kenticoVersion)
        {
            // Without a Kentico version there is nothing to match, so no package is returned.
            if (string.IsNullOrEmpty(kenticoVersion))
            {
                return string.Empty;
            }

            List<string> links = ToolkitHelper.GetAgentInstallationPackages(false, kenticoVersion);

            // The filename is returned only for exactly one match. Ambiguous or missing matches
            // both give an empty string.
            if (links.Count == 1)
            {
                return links.SingleOrDefault().ToString();
            }

            return string.Empty;
        }

        #endregion
    }
}
