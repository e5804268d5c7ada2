/*
 * Sends packages, single files, SQL text and staging requests to a remote toolkit site, and
 * fetches object compare lists from one. Each deploy method fills a ToolkitRequestArguments with
 * an action name and its inputs and sends it through ToolkitHelper.GetJsonFromRemoteSite. It then
 * passes the reply through WrapErrorWithSite, which attaches an error code fitting that action.
 * The compare-list fetch instead parses the reply into a RequestResponseCompareList and uses
 * elapsed time to flag a cached answer. The methods share no state.
 */
using VelbeTo.Core;
using CMS.Base;
using CMS.Core;
using CMS.Helpers;
using CMS.Membership;
using CMS.SiteProvider;
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;

namespace VelbeTo.Tools
{
    public static partial class CompareHelper
    {
        #region Toolkit to Toolkit Deployment

        /// <summary>
        /// Reads the zip from a URL or a local path and sends it with the Windows account options;
        /// download or lookup failures return early as wrapped errors.
        /// </summary>
        public static string ImportRemotePackage(ToolkitSiteInfo siteInfo, Boolean runAsAnotherUser, string domain, string username, string password, string fullFilePathToZip)
        {

            ToolkitRequestArguments args = new ToolkitRequestArguments { Action = MethodNames.ImportRemotePackage };

            // An ExpandoObject lets base64FileContent be added after args.Args is assigned,
            // because Args refers to this same object and so still sees the later property.
            dynamic packageArgs = new ExpandoObject();
            packageArgs.runAsAnotherUser = runAsAnotherUser;
            packageArgs.domain = domain;
            packageArgs.username = username;
            packageArgs.password = password;
            args.Args = packageArgs;

            if (fullFilePathToZip.Contains("://"))
            {
                var urlToCheck = fullFilePathToZip;
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        byte[] file = client.DownloadData(urlToCheck);

                        // An empty download ends the import with a FileIssue error instead of
                        // sending an empty package.
                        if (file != null && file.Length > 0)
                        {
                            packageArgs.base64FileContent = Convert.ToBase64String(file);
                        }
                        else
                        {
                            return WrapErrorWithSite(DeploymentErrorMessages.DownloadedPackageEmpty, DeploymentErrorCodes.FileIssue);
                        }
                    }
                }
                catch (WebException)
                {
                    return WrapErrorWithSite(String.Format(DeploymentErrorMessages.ProblemAccessingUrl, urlToCheck), DeploymentErrorCodes.FileIssue);
                }
                catch (Exception ex)
                {
                    return WrapErrorWithSite(String.Format(DeploymentErrorMessages.ProblemDownloadingPackage, ex), DeploymentErrorCodes.FileIssue);
                }
            }
            else
            {


                // A missing local file returns a CompareFiles error and no request is sent.
                if (!File.Exists(fullFilePathToZip))
                {
                    return WrapErrorWithSite(String.Format(DeploymentErrorMessages.CouldNotLocatePackage, fullFilePathToZip), DeploymentErrorCodes.CompareFiles);
                }

                packageArgs.base64FileContent = Utils.ConvertFileToBase64(fullFilePathToZip);
            }
            return WrapErrorWithSite(ToolkitHelper.GetJsonFromRemoteSite(siteInfo, args), DeploymentErrorCodes.CompareFiles);
        }

        /// <summary>
        /// Sends one file's base64 content under the relative path in Id, with the temp folder,
        /// deployment method and Windows account taken from deploymentSettings.
        /// </summary>
        public static string DeployFileObject(ToolkitSiteInfo siteInfo, string relativeFilePath, string base64FileContent, DeploymentSettings deploymentSettings)
        {

            ToolkitRequestArguments args = new ToolkitRequestArguments { Action = MethodNames.DeployFileObject, Id = relativeFilePath };

            args.Args = new
            {
                base64FileContent,
                fileDeploymentTempFolder = deploymentSettings.FileDeploymentTempFolder,
                fileDeploymentMethod = deploymentSettings.FileDeploymentMethod,
                runAsAnotherUser = deploymentSettings.FileDeploymentRunAsAnotherUser,
                domain = deploymentSettings.WindowsDomain,
                username = deploymentSettings.WindowsUsername,
                password = deploymentSettings.WindowsPassword
            };

            return WrapErrorWithSite(ToolkitHelper.GetJsonFromRemoteSite(siteInfo, args), DeploymentErrorCodes.FileIssue);
        }

        /// <summary>
        /// The SQL text travels in AdditionalInfoString1, and the reply is wrapped with the
        /// DatabaseCompareInformation code.
        /// </summary>
        public static string DeployDatabaseObject(ToolkitSiteInfo targetSiteInfo, string sqlText)
        {

            ToolkitRequestArguments args = new ToolkitRequestArguments { Action = MethodNames.DeployDatabaseObject, AdditionalInfoString1 = sqlText };

            return WrapErrorWithSite(ToolkitHelper.GetJsonFromRemoteSite(targetSiteInfo, args), DeploymentErrorCodes.DatabaseCompareInformation);
        }

        /// <summary>
        /// Goes to the source site; both ids travel as strings, e.g. objectId 42 becomes Id "42"
        /// and the staging server id fills AdditionalInfoString1.
        /// </summary>
        public static string DeployKenticoObject(ToolkitSiteInfo sourceSiteInfo, int stagingServerId, int objectId, string objectType)
        {

            ToolkitRequestArguments args = new ToolkitRequestArguments
            {
                Action = MethodNames.DeployKenticoObject,
                Id = objectId.ToString(),
                Type = objectType,
                AdditionalInfoString1 = stagingServerId.ToString()
            };

            return WrapErrorWithSite(ToolkitHelper.GetJsonFromRemoteSite(sourceSiteInfo, args), DeploymentErrorCodes.StagingTask);
        }

        /// <summary>
        /// Null or empty json yields String.Empty. A reply already starting with JSon.ErrorWrapper,
        /// compared case-insensitively, is returned as is, so it is not wrapped twice. Any other
        /// reply becomes ErrorStart + errorCode + ErrorMiddle + json.
        /// </summary>
        private static string WrapErrorWithSite(string json, string errorCode)
        {
            if (String.IsNullOrEmpty(json))
            {
                return String.Empty;
            }
            if (json.ToLower().StartsWith(JSon.ErrorWrapper.ToLower()))
            {
                return json;
            }

            return JSon.ErrorStart + errorCode + JSon.ErrorMiddle + json;
        }

        private static RequestResponseCompareList GetCompareListFromRemoteSite(ToolkitSiteInfo comparesiteInfo, CompareProfile compareProfile)
        {
            // MaxJsonLength is raised to Int32.MaxValue so large compare lists stay within the
            // serializer's limit.
            var js = new JavaScriptSerializer {MaxJsonLength = Int32.MaxValue};
            
            var args = new ToolkitRequestArguments { Action = MethodNames.GetKenticoObjects, Profile = compareProfile };

            // The cache filename comes from the site URL, action and profile, so each such
            // combination maps to its own file.
            string cacheResultsToFile = ToolkitHelper.GenerateCacheFilename(comparesiteInfo.ToolkitSiteUrl, args.Action, args.Profile);
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            var json = ToolkitHelper.GetJsonFromRemoteSite(comparesiteInfo, args, cacheResultsToFile);
            stopwatch.Stop();
            ErrorInfo errorInfo = new ErrorInfo();
            // An error reply returns a list holding only that ErrorInfo, before any parsing is
            // attempted.
            errorInfo.LoadPossibleJson(json);

            if (errorInfo.IsError)
            {
                return new RequestResponseCompareList { ErrorInfo = errorInfo };
            }

            if (!String.IsNullOrEmpty(json))
            {
                try
                {
                    var results = js.Deserialize<RequestResponseCompareList>(json);
                    // The reply's agent and Kentico versions feed UpdateVersionIssueInformation,
                    // which may replace the parsed ErrorInfo.
                    results.ErrorInfo = ErrorInfoHelper.UpdateVersionIssueInformation(results.ErrorInfo, VersionInfo.Component.Agent, results.Version, results.KenticoVersion);

                    // A round trip under 200 ms, e.g. 150, sets IsCached; 200 or more leaves it
                    // unset.
                    if (stopwatch.ElapsedMilliseconds < 200)
                    {
                        results.IsCached = true;
                    }
                    return results;
                }
                catch (Exception ex)
                {
                    return new RequestResponseCompareList { ErrorInfo = new ErrorInfo(ex) };
                }
            }
            else
            {
                // An empty reply yields null rather than a list, so callers must check for null.
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Fills the ServerDescription format with the display name first, then the URL.
        /// </summary>
        public static string FormatServerDescription(ToolkitSiteInfo comparesiteInfo)
        {
            return String.Format(ToolkitStrings.CompareHelper.ServerDescription, comparesiteInfo.ToolkitSiteDisplayName, comparesiteInfo.ToolkitSiteUrl);
        }
    }
}
