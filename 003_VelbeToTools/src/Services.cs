using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Net;
using System.Web;
using VelbeTo.Core;
using VelbeTo.Core.Utilities;

using CMS.Base;
using CMS.EventLog;
using CMS.Helpers;
using CMS.LicenseProvider;
using CMS.Membership;

namespace VelbeTo.Tools
{
    /// <summary>
    /// Contains the necessary methods to support telemetry/usage reporting as well as application information.
    /// </summary>
    public static class Services
    {
        //data tracking (may be expanded in future)
        /// <summary>
        /// Tracks the usage report compare session start.
        /// </summary>
        /// <param name="siteCount">The site count.</param>
        /// <param name="projectCount">The project count.</param>
        /// <param name="savedConfigCount">The saved configuration count.</param>
        public static void TrackUsageCompareSessionStart(int siteCount, int projectCount, int savedConfigCount)
        {
            // Each tracker builds an ExpandoObject so every activity can carry its own set of
            // fields; the member names become the JSON keys the server reads.
            dynamic Parameters = new ExpandoObject();
            Parameters.SiteCount = siteCount;
            Parameters.ProjectCount = projectCount;
            Parameters.SavedConfigCount = savedConfigCount;
            // This needs a live HTTP request; without one the exception happens here, before the
            // try block in TrackActivityGeneric, and so reaches the caller.
            Parameters.UserAgent = CMSHttpContext.Current.Request.UserAgent;
            // UserLanguages can be null when the browser sends no Accept-Language header; the
            // field is then left off the report instead of being sent empty.
            if (CMSHttpContext.Current.Request.UserLanguages != null && CMSHttpContext.Current.Request.UserLanguages.Length > 0)
                Parameters.UserLanguages = CMSHttpContext.Current.Request.UserLanguages.Join("+");
            Parameters.KenticoEdition = GetLicenseEdition();
            // The major and minor numbers are fixed in this string and only the remainder comes
            // from CMSVersion, so the reported version is correct only on that release line.
            Parameters.KenticoVersion = "8.1." + CMSVersion.GetVersion(true, true, true, true);
            TrackActivityGeneric("CompareSession", Parameters);
        }
        /// <summary>
        /// Reports "&lt;null&gt;" instead of failing when the current domain has no license key
        /// record, so the edition field is always filled.
        /// </summary>
        private static string GetLicenseEdition()
        {
            LicenseKeyInfo licenseInfo = LicenseKeyInfoProvider.GetLicenseKeyInfo(RequestContext.CurrentDomain);
            if (licenseInfo == null)
                return "<null>";
            else
                return licenseInfo.Edition.ToString();
        }


        /// <summary>
        /// Tracks the usage report common save site.
        /// </summary>
        /// <param name="siteGuid">The site unique identifier.</param>
        public static void TrackUsageCommonSaveSite(Guid siteGuid)
        {
            dynamic Parameters = new ExpandoObject();
            Parameters.SiteGuid = siteGuid;
            TrackActivityGeneric("CommonSaveSite", Parameters);
        }

        /// <summary>
        /// Tracks the usage compare list.
        /// </summary>
        /// <param name="projectGuid">The project unique identifier.</param>
        /// <param name="sourceSite">The source site.</param>
        /// <param name="targetSite">The target site.</param>
        /// <param name="profile">The profile.</param>
        /// <param name="sourceKenticoVersion">The source kentico version.</param>
        /// <param name="sourceVersion">The source version.</param>
        /// <param name="targetKenticoVersion">The target kentico version.</param>
        /// <param name="targetVersion">The target version.</param>
        /// <param name="differentListCount">The different list count.</param>
        /// <param name="sourceOnlyListCount">The source only list count.</param>
        /// <param name="targetOnlyListCount">The target only list count.</param>
        /// <param name="identicalListCount">The identical list count.</param>
        /// <param name="skippedListCount">The skipped list count.</param>
        /// <param name="elapsedMilliseconds">The elapsed milliseconds.</param>
        public static void TrackUsageCompareList(Guid projectGuid, ToolkitSiteInfo sourceSite, ToolkitSiteInfo targetSite, CompareProfile profile,
             string sourceKenticoVersion, string sourceVersion, string targetKenticoVersion, string targetVersion,
             int differentListCount, int sourceOnlyListCount, int targetOnlyListCount, int identicalListCount, int skippedListCount,
             long elapsedMilliseconds)
        {
            dynamic Parameters = new ExpandoObject();
            Parameters.ProjectGuid = projectGuid;
            // Dereferences both site objects; a null site throws here, outside the try in
            // TrackActivityGeneric.
            Parameters.SourceSiteGuid = sourceSite.ToolkitSiteGUID;
            // Only a normalised hash of the URL is sent, never the URL itself.
            Parameters.SourceSiteUrlHash = HashUniqueUrl(sourceSite.ToolkitSiteUrl); //hash of site url, not serial
            Parameters.TargetSiteGuid = targetSite.ToolkitSiteGUID;
            Parameters.TargetSiteUrlHash = HashUniqueUrl(targetSite.ToolkitSiteUrl); //hash of site url, not serial
            // The whole profile object is serialized into the report, so every member added to
            // CompareProfile gets sent as well.
            Parameters.Deployment = profile;

            Parameters.SourceKenticoVersion = sourceKenticoVersion;
            Parameters.SourceVersion = sourceVersion;
            Parameters.TargetKenticoVersion = targetKenticoVersion;
            Parameters.TargetVersion = targetVersion;

            Parameters.DifferentListCount = differentListCount;
            Parameters.SourceOnlyListCount = sourceOnlyListCount;
            Parameters.TargetOnlyListCount = targetOnlyListCount;
            Parameters.IdenticalListCount = identicalListCount;
            Parameters.SkippedListCount = skippedListCount;
            Parameters.ElapsedMilliseconds = elapsedMilliseconds;

            TrackActivityGeneric("CompareList", Parameters);
        }

        /// <summary>
        /// Tracks the usage of an object detail.
        /// </summary>
        /// <param name="siteGuid">The site unique identifier.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="objectID">The object identifier.</param>
        internal static void TrackUsageObjectDetail(Guid siteGuid, string objectType, string objectID)
        {
            dynamic Parameters = new ExpandoObject();
            Parameters.SiteGuid = siteGuid;
            Parameters.ObjectType = objectType;
            Parameters.ObjectID = objectID;
            TrackActivityGeneric("ObjectDetail", Parameters);
        }

        /// <summary>
        /// Tracks the usage compare detail.
        /// </summary>
        /// <param name="siteGuid">The site unique identifier.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="objectId">The object identifier.</param>
        public static void TrackUsageCompareDetail(Guid siteGuid, string objectType, string objectId)
        {
            dynamic Parameters = new ExpandoObject();
            Parameters.SiteGuid = siteGuid;
            Parameters.ObjectType = objectType;
            Parameters.ObjectID = objectId;
            TrackActivityGeneric("CompareDetail", Parameters);
        }
        
        /// <summary>
        /// Tracks the usage compare sync report.
        /// </summary>
        /// <param name="sourceSiteGuid">The source site unique identifier.</param>
        /// <param name="targetSiteGuid">The target site unique identifier.</param>
        /// <param name="diffItemCount">The difference item count.</param>
        /// <param name="leftItemCount">The left item count.</param>
        /// <param name="rightItemCount">The right item count.</param>
        /// <param name="noteCount">The note count.</param>
        public static void TrackUsageCompareDeploymentReport(Guid sourceSiteGuid, Guid targetSiteGuid, int diffItemCount, int leftItemCount, int rightItemCount, int noteCount)
        {
            dynamic Parameters = new ExpandoObject();
            Parameters.SourceSiteGuid = sourceSiteGuid;
            Parameters.TargetSiteGuid = targetSiteGuid;
            Parameters.DifferenceItemCount = diffItemCount;
            Parameters.LeftItemCount = leftItemCount;
            Parameters.RightItemCount = rightItemCount;
            Parameters.NoteCount = noteCount;
            TrackActivityGeneric("CompareDeploymentReport", Parameters);
        }

        /// <summary>
        /// Tracks the usage compare sync complete.
        /// </summary>
        /// <param name="sourceSiteGuid">The source site unique identifier.</param>
        /// <param name="targetSiteGuid">The target site unique identifier.</param>
        /// <param name="diffItemCount">The difference item count.</param>
        /// <param name="leftItemCount">The left item count.</param>
        /// <param name="rightItemCount">The right item count.</param>
        /// <param name="noteCount">The note count.</param>
        /// <param name="successCount">The success count.</param>
        /// <param name="warningCount">The warning count.</param>
        /// <param name="skippedCount">The skipped count.</param>
        /// <param name="errorCount">The error count.</param>
        public static void TrackUsageCompareDeploymentComplete(Guid sourceSiteGuid, Guid targetSiteGuid, int diffItemCount, int leftItemCount, int rightItemCount, int noteCount,
            int successCount, int warningCount, int skippedCount, int errorCount)
        {
            dynamic Parameters = new ExpandoObject();
            Parameters.SourceSiteGuid = sourceSiteGuid;
            Parameters.TargetSiteGuid = targetSiteGuid;
            Parameters.DifferenceItemCount = diffItemCount;
            Parameters.LeftItemCount = leftItemCount;
            Parameters.RightItemCount = rightItemCount;
            Parameters.NoteCount = noteCount;
            Parameters.SuccessCount = successCount;
            Parameters.WarningCount = warningCount;
            Parameters.SkippedCount = skippedCount;
            Parameters.ErrorCount = errorCount;
            TrackActivityGeneric("CompareDeploymentComplete", Parameters);
        }
        /// <summary>
        /// Tracks the usage search list.
        /// </summary>
        /// <param name="siteInfo">The site information.</param>
        /// <param name="profile">The profile.</param>
        /// <param name="resultItemCount">The result item count.</param>
        /// <param name="elapsedMilliseconds">The elapsed milliseconds.</param>
        public static void TrackUsageSearchList(ToolkitSiteInfo siteInfo, CompareProfile profile, int resultItemCount, long elapsedMilliseconds)
        {
            dynamic Parameters = new ExpandoObject();
            // Throws on a null siteInfo before the tracking call's own error handling is reached.
            Parameters.SiteGuid = siteInfo.ToolkitSiteGUID;
            Parameters.SourceSiteUrlHash = HashUniqueUrl(siteInfo.ToolkitSiteUrl); //hash of site url, not serial

            Parameters.ResultItemCount = resultItemCount;
            Parameters.Deployment = profile;
            Parameters.ElapsedMilliseconds = elapsedMilliseconds;

            TrackActivityGeneric("SearchList", Parameters);
        }

        //errors and warnings
        /// <summary>
        /// Tracks the warning which may indicate a non-fatal problem with the application.
        /// </summary>
        public static void TrackWarning(string errorSource, Exception ex, string additionalDetail = null)
        {
            // Same payload as TrackInfo; only the activity name sent differs.
            TrackInfo(errorSource, ex, additionalDetail, "Warning");
        }
        /// <summary>
        /// Tracks a error which may indicate a critical problem with the application.
        /// </summary>
        public static void TrackError(string errorSource, Exception ex, string additionalDetail = null)
        {
            TrackInfo(errorSource, ex, additionalDetail, "Error");
        }
        /// <summary>
        /// Reports that toolkit errors of this object on this site are expected and are not to be followed up.
        /// </summary>
        public static void Suppress(Guid siteGuid, string objectType, string objectName)
        {
            dynamic Parameters = new ExpandoObject();
            Parameters.SiteGuid = siteGuid;
            Parameters.ObjectType = objectType;
            Parameters.ObjectName = objectName;
            TrackActivityGeneric("SuppressToolkitError", Parameters);
        }

        /// <summary>
        /// Tracks an informational event.
        /// </summary>
        public static void TrackInfo(string errorSource, Exception ex, string additionalDetail = null, string activityType = "Info")
        {
            dynamic Parameters = new ExpandoObject();
            Parameters.ErrorSource = errorSource;
            if (ex != null)
                Parameters.ExceptionDetail = string.Format("Message: {0}. Stack Trace: {1}", ex.Message, ex.StackTrace);
            // Null or empty detail leaves the field off the report instead of sending a blank
            // value.
            if (!string.IsNullOrEmpty(additionalDetail))
                Parameters.AdditionalDetail = additionalDetail;
            TrackActivityGeneric(activityType, Parameters);
        }

        /// <summary>
        /// Tracks an activity which did not follow a pre-defined schema.
        /// </summary>
        /// <param name="activityName">Name of the activity.</param>
        /// <param name="parameters">The parameters.</param>
        public static void TrackActivityGeneric(string activityName, dynamic parameters)
        {
            // Every tracking call funnels through here, and any failure (no HTTP context, no
            // authenticated user, network error, server error) is written to the event log and
            // swallowed, so telemetry never throws into the calling page.
            try //no user to check permissions on telemetry so just log exception here.
            {
                // The flag is true when the install marker file exists under the application root.
                bool newInstallFlag = File.Exists(PathUtility.MapPath("~/bhw-install1.html"));

                // These common fields are added last, so they overwrite any same-named member a
                // caller put on the parameters object.
                parameters.SerialNumber = GetSerialNumber();
                parameters.ActivityName = activityName;
                parameters.ActivityTimestamp = DateTime.UtcNow;
                // Only a hash of the machine name is sent, which lets reports from one app server
                // be grouped without sending the name itself.
                parameters.AppServerIdentifier = CryptoHelper.GenerateHash(HttpContext.Current.Server.MachineName);
                parameters.SiteUserID = MembershipContext.AuthenticatedUser.UserID;
                parameters.ToolkitCoreVersion = VersionInfo.GetComponentVersion(VersionInfo.Component.Core).ToString();
                parameters.FrameworkVersion = VersionInfo.GetKenticoVersion(true);
                // The server tells the two modes apart by these exact strings, so changing them
                // alters how reports are classified on the receiving side.
                parameters.OfflineMode = newInstallFlag ? "BizHawk-Off-1" : "BizHawk-Online-0";

                SendRequest("TrackActivityGeneric.ashx", parameters);
            }
            catch (Exception ex)
            {
                CMS.EventLog.EventLogProvider.LogException("CoreAPI", "TrackActivityGeneric", ex);
            }
        }

        /// <summary>
        /// Check the latest version info from the telemetry server.
        /// </summary>
        public static dynamic CheckForNewVersion(VersionInfo.Component componentType, bool allowBetaVersions)
        {
            try
            {
                dynamic parameters = new ExpandoObject();
                var currentVersion = VersionInfo.GetComponentVersion(componentType);
                parameters.ComponentType = componentType.ToString();
                parameters.AllowBetaVersions = allowBetaVersions;
                // Missing or unparsable setting values default to false, so online mode is assumed
                // unless the app setting says otherwise.
                parameters.OfflineMode = ValidationHelper.GetBoolean(SettingsHelper.AppSettings["BHWOfflineMode"], false);
                parameters.CurrentVersion = currentVersion.ToString();
                // A null response and any exception both end as null below, so callers cannot tell
                // "no newer version" apart from "server unreachable".
                var response = Services.GetInfoGeneric("VersionCheck", parameters);
                if (response != null)
                    return response;
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Returns true if the message from the server has no content.
        /// </summary>
        /// <returns></returns>
        public static bool IsResponseEmpty(dynamic response, bool checkProperty = true)
        {
            try
            {
                // Anything whose text form is 10 characters or fewer is treated as empty, which
                // covers blank or near-empty JSON such as "{}" or "null".
                if (response != null && response.ToString().Length > 10)
                {
                    if (checkProperty)
                    {
                        // Reading the member is the check itself: on a dynamic object with no
                        // Message member this throws, the catch below runs, and the response
                        // counts as empty. Pass checkProperty false for responses that carry no
                        // message, such as version checks.
                        string message = response.Message; //fails when there is no output message to display, e.g. version checks
                    }
                    return false;
                }
            }
            catch (Exception)
            {
            }
            // Reached for null, for short responses, and whenever the property check throws.
            return true;
        }

        /// <summary>
        /// Returns information from an API call
        /// </summary>
        /// <param name="ActionName"></param>
        /// <param name="Parameters"></param>
        /// <returns></returns>
        public static dynamic GetInfoGeneric(string ActionName, dynamic Parameters)
        {
            // Any failure, whether in sending, in the server or in parsing, returns null rather
            // than throwing, so callers must null-check the result.
            try
            {
                Parameters.SerialNumber = GetSerialNumber();
                Parameters.Action = ActionName;
                string rArray = SendRequest("GetInfoGeneric.ashx", Parameters);
                // An empty reply body also gives null rather than an empty object.
                if (!string.IsNullOrEmpty(rArray))
                {
                    return DynamicJson.Deserialize(rArray);
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        private static string GetSerialNumber()
        {
            return Core.Settings.GetSerialNumber();
        }

        /// <summary>
        /// Sends the specified request to the server using rest and then reads the response
        /// </summary>
        /// <param name="szPageName">Page to get</param>
        /// <param name="szParameters">Post parameters</param>
        /// <returns></returns>
        private static string SendRequest(string szPageName, dynamic szParameters)
        {
            HttpWebRequest myHttpWebRequest = (HttpWebRequest)WebRequest.Create(ValidationHelper.GetString(SettingsUtility.GetAppSetting("VelbeToServiceUrl"), "https://telemetry.example/api/") + szPageName);
            myHttpWebRequest.ContentType = "application/x-www-form-urlencoded";
            myHttpWebRequest.Method = "POST";

            // The body is JSON even though the content type says form-urlencoded, and a literal
            // "&LicenseKey=" with no value is appended after it; the server must accept this exact
            // shape.
            string strPost = DynamicJson.Serialize(szParameters);
            strPost += "&LicenseKey=";
            using (StreamWriter myWriter = new StreamWriter(myHttpWebRequest.GetRequestStream()))
            {
                myWriter.Write(strPost);
                myWriter.Flush();
                myWriter.Close();
            }

            // GetResponse throws on non-success HTTP status codes and network failures; callers
            // depend on their own catch blocks for that.
            HttpWebResponse myHttpWebResponse = (HttpWebResponse)myHttpWebRequest.GetResponse();
            string rStr = string.Empty;
            using (StreamReader sr = new StreamReader(myHttpWebResponse.GetResponseStream()))
            {
                rStr = sr.ReadToEnd();
            }

            return rStr;
        }
        private static object HashUniqueUrl(string url)
        {
            // A null or empty URL yields an empty string rather than a hash, so the report field
            // is still present but blank.
            if (string.IsNullOrEmpty(url))
                return string.Empty;

            string trimUrl = url.ToLower().Trim().Replace("http://", string.Empty).Replace("https://", string.Empty).TrimEnd('/');
            return CryptoHelper.GenerateHash(trimUrl);
        }
    }
}
