/*
 * Builds version-mismatch information for a toolkit site. It gathers the remote agent version, the
 * local component version, the remote Kentico version and the agent package links from
 * ToolkitHelper and VersionInfo. It then joins the links into one HTML string. The result is an
 * ErrorVersionInfo whose message comes from ToolkitHelper.GetErrorMessage. GetVersionErrorMessage
 * returns a fixed HTML heading for such warnings.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using VelbeTo.Core;

namespace VelbeTo.Tools
{
    public static class ErrorHelper
    {
        /// <summary>
        /// Checks the versions on all of the websites and verifies 
        /// that the BelnoVelUtilities component matches the tool
        /// </summary>
        /// <param name="siteInfo"></param>
        /// <param name="comp"></param>
        /// <returns></returns>
        public static ErrorVersionInfo CheckVersionDifferences(ToolkitSiteInfo siteInfo, VersionInfo.Component comp)
        {
            string remoteVersion = ToolkitHelper.GetRemoteVersion(siteInfo, false, string.Empty);

            Version localVersion = VersionInfo.GetComponentVersion(comp);
            string remoteKenticoVersion = ToolkitHelper.GetRemoteKenticoVersion(siteInfo.ToolkitSiteUrl, true);
            // Passing true with the remote Kentico version asks for the list form of the packages.
            // ErrorInfoHelper uses the same flag when a single match is not found.
            List<string> downloadLinks = ToolkitHelper.GetAgentInstallationPackages(true, remoteKenticoVersion);

            //Create Links

            string downloadLinksString = string.Empty;
            foreach (var item in downloadLinks)
            {
                // Each link is followed by a line break, so the string ends with "<br/>" whenever
                // there is at least one link.
                downloadLinksString += item + "<br/>";
            }

            ErrorVersionInfo response = new ErrorVersionInfo();

            response.RemoteVersion = remoteVersion;
            response.LocalVersion = localVersion;
            response.DownoadLinks = downloadLinksString;
            // SetErrorMessage also sets IsError to true, so every response from this method is
            // flagged as an error. The remote version string is passed as the original error text.
            response.SetErrorMessage(siteInfo, remoteVersion);
            return response;
        }

        public static string GetVersionErrorMessage()
        {
            return "<b>Component Version Warning:</b> Some components are not up to date<br/><br/>";
        }
    }
}
