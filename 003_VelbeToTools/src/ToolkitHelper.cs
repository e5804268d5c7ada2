/*
 * Static helpers for an admin tool that talks to remote agent sites: they build URLs to the tool's
 * service pages, fetch and decrypt JSON from a remote agent endpoint, and turn failures into
 * serialized ErrorInfo JSON instead of throwing. GetJsonFromRemoteSite is the hub; the version,
 * encryption-key and list-loading methods all call it and then parse its result, so each caller
 * must cope with an error payload arriving in place of the expected shape. Error logs, cached
 * responses and download paths are all built by prefixing GetAppDomainAppPath, which returns an
 * empty string when the runtime path is unavailable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Web.Script.Serialization;

using CMS.Base;
using CMS.DataEngine;
using CMS.EventLog;
using CMS.Helpers;
using CMS.Membership;
using CMS.SiteProvider;
using CMS;
using System.Web;
using VelbeTo.Core;
using VelbeTo.Core.Utilities;

namespace VelbeTo.Tools
{
    public static class ToolkitHelper
    {
        #region "GetCurrentSiteUrl"

        public static string GetCurrentSiteUrl()
        {
            string protocol = System.Web.HttpContext.Current.Request.Url.Scheme;
            string domain = URLHelper.GetDomain(System.Web.HttpContext.Current.Request.Url.AbsoluteUri);
            string url = System.Web.VirtualPathUtility.ToAbsolute("~/");

            return String.Format("{0}://{1}{2}", protocol, domain, url);
        }

        #endregion

        #region "GetUrlFor*" 

        /// <summary>
        /// Read once when the type initializes; every page URL format below receives it as argument
        /// {0}.
        /// </summary>
        private static readonly string RemoteUri = ToolkitServices.ToolkitServicesPath;
        /// <summary>
        /// The guid is passed as an object straight to String.Format as argument {1}, so its
        /// ToString text goes into the URL.
        /// </summary>
        public static string GetUrlForRunSearch(object ToolkitSiteGuid)
        {
            return String.Format(ToolkitPages.SearchPage, RemoteUri, ToolkitSiteGuid);
        }

        public static string GetUrlForRunCompare(object ProjectGuid)
        {
            return String.Format(ToolkitPages.ComparePage, RemoteUri, ProjectGuid);
        }

        #endregion

        /// <summary>
        /// True when the query string carries a nonzero objectid; a missing value takes the default
        /// 0 and so means a new object.
        /// </summary>
        public static bool ObjectFormIsEdit()
        {
            return QueryHelper.GetInteger("objectid", 0) != 0;
        }

        /// <summary>
        /// Maps a topic to a help page name, ignoring case; unknown topics fall back to the topic
        /// listing page. HelpTopic must not be null, because ToLower is called on it. The format
        /// receives the service path, the page name and From as arguments 0 to 2.
        /// </summary>
        public static string GetUrlForHelp(string HelpTopic, string From)
        {
            string HelpPage = "TopicListing.aspx";
            switch (HelpTopic.ToLower())
            {
                case "search_setup":
                    HelpPage = "Search-Setup_talk_258984321.aspx";
                    break;
                case "project_setup":
                    HelpPage = "Project-Setup_talk_267103330.aspx";
                    break;
                case "page_type_mappings":
                    HelpPage = "Page-Type-Mapping-_talk_267454634.aspx";
                    break;
            }
            return String.Format(ToolkitPages.HelpPage, RemoteUri, HelpPage, From);
        }

        #region "WriteToErrorLog, GetErrorMessage"

        /// <summary>
        /// This folder is shared by error logs, by cached remote responses named in
        /// GenerateCacheFilename, and by the cleanup step in GetJsonFromRemoteSite.
        /// </summary>
        private static readonly string errorLogPath = ToolkitFiles.ToolkitErrorLogFolder;

        /// <summary>
        /// The folder is created first because WriteAllText does not create directories; the file
        /// name carries the local time to the second, and WriteAllText replaces any existing file
        /// with that name.
        /// </summary>
        public static void WriteToErrorLog(string ErrorText)
        {
            Directory.CreateDirectory(GetAppDomainAppPath() + errorLogPath);
            File.WriteAllText(GetAppDomainAppPath() + errorLogPath + "Error_" + String.Format("{0:yyyy-MM-dd-hh-mm-ss}", DateTime.Now), ErrorText);
        }

        /// <summary>
        /// If the text parses as an ErrorInfo flagged as an error, a user-facing message is built
        /// from it; otherwise the raw text is shown after the site's display name.
        /// </summary>
        public static string GetErrorMessage(ToolkitSiteInfo siteInfo, string originalErrorText)
        {
            //Check to see if this was stored as an ErrorInfo class
            ErrorInfo errorInfo = new ErrorInfo();
            errorInfo.LoadPossibleJson(originalErrorText);
            if (errorInfo.IsError)
            {
                return ErrorInfoHelper.GetUserErrorMessage(errorInfo, siteInfo);
            }
            return $"Error for site {siteInfo.ToolkitSiteDisplayName}: {originalErrorText}";
        }

        /// <summary>
        /// If the first attempt throws, OriginalException is cleared on the caller's own object and
        /// serialization is retried without it; a second failure propagates to the caller.
        /// </summary>
        public static string ErrorInfoToJson(ErrorInfo errorInfo)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            serializer.MaxJsonLength = Int32.MaxValue;
            try
            {
                return serializer.Serialize(errorInfo);
            }
            catch (Exception)
            {
                errorInfo.OriginalException = null;
                return serializer.Serialize(errorInfo);
            }
        }
        #endregion

        #region "GetJsonFromRemoteSite"

        /// <summary>
        /// Acts as a global switch: when it is false, no response is read from or written to the
        /// cache, whatever cacheFilepath holds.
        /// </summary>
        private static bool CacheTheRemoteSite = true;

        /// <summary>
        /// Posts args to the remote agent service and returns the decrypted, optionally
        /// decompressed JSON. Network, URL, decryption and other failures are caught and returned
        /// as ErrorInfo JSON, so callers always get a string. A non-null siteInfo overrides Domain
        /// and SiteDecryptionKey; with a null siteInfo the caller supplies both values.
        /// </summary>
        public static string GetJsonFromRemoteSite(ToolkitSiteInfo siteInfo, Object args, string cacheFilepath = null, bool UseCompression = true, bool UseErrorTracking = true, string Domain = "", string SiteDecryptionKey = "")
        {
            // Matched against exception messages so that a remote database outage is classified
            // apart from other failures.
            string DatabaseConnectionExceptionFlag = "ExecuteReader requires an open and available Connection";
            string ToolkitServicesUrl = String.Empty;

            if (siteInfo != null)
            {
                Domain = siteInfo.ToolkitSiteUrl;
                SiteDecryptionKey = siteInfo.ToolkitSiteEncryptionKey;
            }
            ToolkitServicesUrl = UrlHelper.Combine(Domain, ToolkitServices.ToolkitServicesPath);
            
            string strReturn = string.Empty;
            // Caching needs both the global switch and a path from the caller; every caller in
            // this class passes null.
            bool shouldCacheThisOne = CacheTheRemoteSite && cacheFilepath != null;

            try
            {
                //Do the cleanup if this one is cacheable
                if (shouldCacheThisOne)
                {
                    // Expiry runs before the lookup. Every file in the shared folder last written
                    // more than five minutes ago is deleted, so an older cache file is never read
                    // and the data is fetched again.
                    Directory.CreateDirectory(GetAppDomainAppPath() + errorLogPath);
                    Directory.GetFiles(GetAppDomainAppPath() + errorLogPath)
                            .Select(x => new FileInfo(x))
                            .Where(x => x.LastWriteTime < DateTime.Now.AddMinutes(-5))
                            .ToList()
                            .ForEach(x => x.Delete());
                }

                //If the file exists in cache, read it from there
                if (shouldCacheThisOne && File.Exists(cacheFilepath))
                {
                    // The cache holds the raw encrypted response, so a cache hit goes through the
                    // same decryption below as a fresh response.
                    strReturn = File.ReadAllText(cacheFilepath);
                }
                else
                {
                    WebClientUtility.SetSecurityProtocol();
                    WebRequest request = WebRequest.Create(ToolkitServicesUrl);
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.Method = "POST";
                    // This is ten minutes in milliseconds: 600000 / 1000 / 60 = 10.
                    request.Timeout = 600000;
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    serializer.MaxJsonLength = Int32.MaxValue;

                    using (var sw = new StreamWriter(request.GetRequestStream()))
                    {
                        // The request body is the JSON of args encrypted with the global base key
                        // only; the per-site key is used only when reading the response.
                        sw.Write(CryptoHelper.Encrypt(serializer.Serialize(args), CryptoHelper.GetGlobalBaseKey()));
                        sw.Flush();
                        sw.Close();
                    }

                    // A non-success HTTP status makes GetResponse throw a WebException, which the
                    // handlers below sort by status.
                    using (var sr = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream()))
                    {
                        strReturn = sr.ReadToEnd();
                        if (shouldCacheThisOne)
                        {
                            new FileInfo(cacheFilepath).Directory.Create();
                            // The body is stored before decryption, so a later cache hit replays
                            // exactly what the remote site sent.
                            File.WriteAllText(cacheFilepath, strReturn);
                        }
                    }
                }

                try
                {
                    // With a site key, the response is decrypted using the global key followed by
                    // the site key. With none, such as the empty key passed by GetRemoteVersion,
                    // the global key is used alone.
                    if (!String.IsNullOrEmpty(SiteDecryptionKey))
                    {
                        strReturn = CryptoHelper.Decrypt(strReturn, CryptoHelper.GetGlobalBaseKey() + SiteDecryptionKey);
                    }
                    else
                    {
                        strReturn = CryptoHelper.Decrypt(strReturn, CryptoHelper.GetGlobalBaseKey());
                    }
                    if (UseCompression)
                    {
                        // Decompression comes after decryption, so the remote side compresses
                        // before it encrypts.
                        strReturn = CompressionHelper.Decompress(strReturn);
                    }
                }
                catch (System.Security.Cryptography.CryptographicException decryptionError)
                {
                    // This fallback covers a response encrypted with the global key alone. If that
                    // decryption yields ErrorInfo JSON flagged as an error, the re-serialized
                    // error is returned. Other JSON falls through and is returned decrypted but
                    // not decompressed. Anything else rethrows the first decryption error.
                    bool attemptedGlobalDecryptionAndItFailed = false;
                    try
                    {
                        strReturn = CryptoHelper.Decrypt(strReturn, CryptoHelper.GetGlobalBaseKey());
                        if (!IsJson(strReturn))
                        {
                            attemptedGlobalDecryptionAndItFailed = true;
                        }
                        else
                        {
                            ErrorInfo errorInfo = new ErrorInfo();
                            errorInfo.LoadPossibleJson(strReturn);
                            if (errorInfo.IsError)
                            {
                                return ErrorInfoToJson(errorInfo);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        attemptedGlobalDecryptionAndItFailed = true;
                    }
                    if (attemptedGlobalDecryptionAndItFailed)
                    {
                        // Rethrowing the first error sends it to the CryptographicException
                        // handler below, which chooses CryptoSite or CryptoGlobal depending on
                        // whether a site key was given.
                        throw decryptionError;
                    }
                }

                return strReturn;
            }
            catch (WebException wex)
            {
                // Each WebException status maps to its own ErrorCode: a DNS failure means the
                // remote site does not exist, and a refused connection means a network error.
                if (wex.Status == WebExceptionStatus.NameResolutionFailure)
                {
                    return ErrorInfoToJson(new ErrorInfo(wex, ErrorCode.RemoteSiteDoesNotExist));
                }
                else if (wex.Status == WebExceptionStatus.ConnectFailure)
                {
                    return ErrorInfoToJson(new ErrorInfo(wex, ErrorCode.NetworkError));
                }
                else if (wex.Status == WebExceptionStatus.ProtocolError && wex.Message.Contains(DatabaseConnectionExceptionFlag))
                {
                    // A protocol error whose message contains the closed-connection text is only
                    // tracked as a warning, not logged as an error.
                    if (UseErrorTracking)
                    {
                        Services.TrackWarning("CheckAndTrackKenticoEvents", wex, ToolkitServicesUrl);
                    }
                    return ErrorInfoToJson(new ErrorInfo(wex, ErrorCode.RemoteDatabaseConnectionError));
                }
                else
                {
                    if (UseErrorTracking)
                    {
                        LogException("GetJsonFromRemoteSite", wex, ToolkitServicesUrl);
                    }
                    // A 404 from the service path is reported with the incorrect-protocol code;
                    // other web failures get a generic ErrorInfo.
                    if (wex.Status == WebExceptionStatus.ProtocolError && wex.Message.Contains("(404) Not Found"))
                    {
                        return ErrorInfoToJson(new ErrorInfo(wex, ErrorCode.RemoteSiteIncorrectProtocol));
                    }
                    return ErrorInfoToJson(new ErrorInfo(wex));
                }
            }
            catch (UriFormatException err)
            {
                if (UseErrorTracking)
                {
                    Services.TrackWarning("GetJsonFromRemoteSite-", err, ToolkitServicesUrl);
                }
                return ErrorInfoToJson(new ErrorInfo(err, ErrorCode.InvalidURLFormat));
            }
            catch (CryptographicException ex)
            {
                if (UseErrorTracking)
                {
                    Services.TrackWarning("GetJsonFromRemoteSite-", ex, ToolkitServicesUrl);
                }
                // Here a whitespace-only key counts as no key. The decryption step above uses
                // IsNullOrEmpty and so treats such a key as a site key.
                if (String.IsNullOrWhiteSpace(SiteDecryptionKey))
                {
                    return ErrorInfoToJson(new ErrorInfo(ex, ErrorCode.CryptoGlobal));
                }
                else
                {
                    return ErrorInfoToJson(new ErrorInfo(ex, ErrorCode.CryptoSite));
                }
            }
            catch (Exception err)
            {
                if (UseErrorTracking)
                {
                    // This is an exact match, unlike the Contains check on WebException messages.
                    // Other unexpected errors go to both the local log and tracking through
                    // LogException.
                    if (err.Message == DatabaseConnectionExceptionFlag)
                    {
                        Services.TrackWarning("GetJsonFromRemoteSite - " + DatabaseConnectionExceptionFlag, err, ToolkitServicesUrl);
                    }
                    else
                    {
                        LogException("GetJsonFromRemoteSite-UnexpectedException", err, ToolkitServicesUrl);
                    }
                }
                return ErrorInfoToJson(new ErrorInfo(err));
            }
        }

        /// <summary>
        /// Delegates to the core utility; the decryption fallback above uses it to tell JSON from
        /// undecodable text.
        /// </summary>
        public static bool IsJson(string data)
        {
            return VelbeTo.Core.Utils.IsJson(data);
        }

        /// <summary>
        /// Already-encoded quote and apostrophe entities are unwrapped after encoding. For example,
        /// input &amp;quot; is encoded to &amp;amp;quot; and then restored to &amp;quot;, so those
        /// two entities are not double-encoded.
        /// </summary>
        public static string CleanStringForHtmlOuput(string currentSearchTerms)
        {
            return HTMLHelper.HTMLEncode(currentSearchTerms).Replace("&amp;quot;", "&quot;").Replace("&amp;#39;", "&#39;");
        }

        #endregion

        #region "GetAgentInstallationPackages"

        private static readonly string agentDownloadFolder = ToolkitFiles.ToolkitAgentDownloadFolder;

        /// <summary>
        /// Lists the agent install zips for this tool build. With no version given, the wildcard
        /// matches every platform version. A version such as 12.0.29 narrows the search to the
        /// single file ending _12.0.zip, built from its first two parts. Each path becomes a site
        /// URL by swapping the application path for GetCurrentSiteUrl and backslashes for slashes.
        /// </summary>
        public static List<String> GetAgentInstallationPackages(bool FormatOutputWithATag = false, string kenticoVersion = "")
        {
            List<String> retValue = new List<string>();

            Version v = VersionInfo.GetComponentVersion(VersionInfo.Component.Tool);
            string searchPath = "Install_Toolkit_Build_" + v.ToString() + "_Kentico_*.zip";
            if (!String.IsNullOrEmpty(kenticoVersion) && kenticoVersion.Contains("."))
            {
                string[] versionParts = kenticoVersion.Split('.');
                if (versionParts.Length >= 2)
                {
                    searchPath = "Install_Toolkit_Build_" + v.ToString() + "_Kentico_" + versionParts[0] + "." + versionParts[1] + ".zip";
                }
            }
            List<string> knownKenticoVersions = VersionInfo.GetCompatibleKenticoVersions();
            // Backslashes are trimmed because Path.Combine treats a rooted second part as absolute
            // and drops the first part.
            string downloadLocation = Path.Combine(GetAppDomainAppPath().TrimEnd(@"\".ToCharArray()), agentDownloadFolder.TrimEnd(@"\".ToCharArray()).TrimStart(@"\".ToCharArray()));
            if (Directory.Exists(downloadLocation))
            {
                DirectoryInfo dInfo = new DirectoryInfo(downloadLocation);
                if (dInfo != null)
                {
                    // Split on underscores, a name gives Install, Toolkit, Build, the build
                    // version, a fixed label and the platform version at index 5. That part is
                    // parsed as a double for a newest-first order, so 12.0 lists before 11.0, and
                    // a name without a numeric sixth part throws.
                    foreach (var file in dInfo.GetFiles(searchPath).Select(f => new { Name = f.Name, FullName = f.FullName, Nameparts = f.Name.Replace(".zip", "").Split('_') }).OrderByDescending(f => double.Parse(f.Nameparts[5])).ToList())
                    {
                        if (FormatOutputWithATag)
                        {
                            //Look for a version from Known Kentico Versions first
                            string desiredKenticoVersion = knownKenticoVersions.FirstOrDefault(k => k == file.Nameparts[5]);
                            // A known version gets its heading only once; it is then removed from
                            // the list, so later zips with the same version appear under that
                            // heading without a new one.
                            if (desiredKenticoVersion != null)
                            {
                                retValue.Add("<div class='text-headline-small margin-top'>" + desiredKenticoVersion + "</div>");
                                knownKenticoVersions.Remove(desiredKenticoVersion);
                            }
                            // The link text is the zip file name, and the href is the site URL
                            // form of its path.
                            retValue.Add(string.Format(@"<a download href=""{0}"">{1}</a>", file.FullName.Replace(GetAppDomainAppPath(), GetCurrentSiteUrl()).Replace("\\", "/"), file.Name));
                        }
                        else
                        {
                            retValue.Add(file.FullName.Replace(GetAppDomainAppPath(), GetCurrentSiteUrl()).Replace("\\", "/"));
                        }
                    }
                }
            }
            return retValue;
        }
        #endregion

        #region "GetRemoteVersion, GetRemoteKenticoVersion"

        /// <summary>
        /// With a null siteInfo, url serves as the domain and only the global key decrypts the
        /// response. The reply should be a JSON object with a Value entry. When it is ErrorInfo
        /// JSON instead, deserialization or the lookup throws, and the caller gets either empty
        /// text or that raw error JSON.
        /// </summary>
        public static string GetRemoteVersion(ToolkitSiteInfo siteInfo, bool ReturnEmptyOnFail = false, string url = "")
        {
            ToolkitRequestArguments argsObject = new ToolkitRequestArguments() { Action = AgentActions.GetVersion };
            String result = String.Empty;
            try
            {
                result = GetJsonFromRemoteSite(siteInfo, argsObject, null, false, true, url, String.Empty);
                JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
                return javaScriptSerializer.Deserialize<Dictionary<string, string>>(result)["Value"].ToString();
            }
            catch (Exception ex)
            {
                Services.TrackWarning("ToolkitHelper.GetRemoteVersion", ex, null);
                return ReturnEmptyOnFail ? String.Empty : result;
            }
        }

        /// <summary>
        /// A response containing ToolkitMigration anywhere is treated as that marker before any
        /// parsing; any other failure yields Unknown, or empty text when requested.
        /// </summary>
        public static string GetRemoteKenticoVersion(string domain, bool ReturnEmptyOnFail = false)
        {
            ToolkitRequestArguments argsObject = new ToolkitRequestArguments() { Action = AgentActions.GetKenticoVersion };
            try
            {
                String result = GetJsonFromRemoteSite(null, argsObject, null, false, true, domain, String.Empty);
                if (result.Contains("ToolkitMigration"))
                {
                    return ReturnEmptyOnFail ? String.Empty : "ToolkitMigration";
                }
                JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
                return javaScriptSerializer.Deserialize<Dictionary<string, string>>(result)["Value"].ToString();
            }
            catch (Exception ex)
            {
                Services.TrackWarning("GetRemoteKenticoVersion", ex, null);
                return ReturnEmptyOnFail ? String.Empty : "Unknown";
            }

        }
        #endregion

        #region "GetEncryptionKey"
        /// <summary>
        /// user and pass travel in the Id and Type fields of the encrypted request; the result
        /// string, which may be ErrorInfo JSON, is returned unparsed.
        /// </summary>
        public static string GetEncryptionKey(string domain, string user, string pass)
        {
            ToolkitRequestArguments argsObject = new ToolkitRequestArguments() { Action = AgentActions.GetEncryptionKey, Id = user, Type = pass };
            return GetJsonFromRemoteSite(null, argsObject, null, false, true, domain, String.Empty);
        }
        #endregion

        #region "LoadRemoteKenticoObjectTypes"
        public static List<ChosenListItem> LoadRemoteKenticoObjectTypes(List<Guid> siteGuidList)
        {
            return ToolkitHelper.LoadChosenItemListFromRemote(siteGuidList, AgentActions.GetKenticoObjectTypeList);
        }
        #endregion

        #region "LoadRemotePageTypes"
        public static List<ChosenListItem> LoadRemotePageTypes(List<Guid> siteGuidList)
        {
            return ToolkitHelper.LoadChosenItemListFromRemote(siteGuidList, AgentActions.GetPageTypeList);
        }

        /// <summary>
        /// Here We are abstracting combining the display text and coding the category variable
        /// so that we dont worry about multiple sites selected with the iems keyed by iD
        /// </summary>
        /// <param name="siteGuidList"></param>
        /// <returns></returns>
        private static List<ChosenListItem> LoadChosenItemListFromRemote(List<Guid> siteGuidList, string action)
        {
            // One argument object is reused for every site. A site whose call fails adds nothing,
            // so the result can be empty but is never null.
            ToolkitRequestArguments argsObject = new ToolkitRequestArguments() { Action = action };

            List<ChosenListItem> items = new List<ChosenListItem>();

            foreach (Guid siteGuid in siteGuidList)
            {
                var tmpItems = ToolkitHelper.LoadChosenItemListFromRemote(ToolkitSiteInfoProvider.GetToolkitSiteInfo(siteGuid), argsObject);
                if (tmpItems != null && tmpItems.Count > 0)
                {
                    items.AddRange(tmpItems);
                }
            }
            // Distinct with the comparer runs only when more than one site was queried; both paths
            // sort by category, then by display text.
            if (siteGuidList.Count > 1)
            {
                ChosenListItemComparer comparer = new ChosenListItemComparer();
                return items.Distinct(comparer).OrderBy(a => a.Category).ThenBy(a => a.DisplayText).ToList();
            }
            else
            {

                return items.OrderBy(a => a.Category).ThenBy(a => a.DisplayText).ToList();
            }
        }

        private static List<ChosenListItem> LoadChosenItemListFromRemote(ToolkitSiteInfo siteInfo, ToolkitRequestArguments argsObject)
        {
            // Error tracking is off for this call, so failures show up here as non-JSON or as
            // ErrorInfo JSON that cannot deserialize into a list. Both cases are tracked as
            // warnings, and null is returned.
            String json = GetJsonFromRemoteSite(siteInfo, argsObject, null, false, false);
            try
            {
                if (!IsJson(json))
                {
                    Services.TrackWarning("Unable to load current " + argsObject.Action, null, json);
                }
                else
                {
                    JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue };
                    return javaScriptSerializer.Deserialize<List<ChosenListItem>>(json);
                }
            }
            catch (Exception ex)
            {
                Services.TrackWarning("Unable to load current " + argsObject.Action, ex, null);
            }

            return null;
        }

        #endregion

        #region LogException, TrackException, and GetAppDomainAppPath
        /// <summary>
        /// Writes to the core log and also reports to error tracking; GetJsonFromRemoteSite uses
        /// this for its unexpected failures.
        /// </summary>
        public static void LogException(string code, Exception ex, string additionalMessage = null)
        {
            VelbeTo.Core.Utils.LogException(code, ex, additionalMessage);
            Services.TrackError(code, ex, additionalMessage);
        }

        /// <summary>
        /// An empty result makes every path built from it relative to the process's current
        /// directory.
        /// </summary>
        public static string GetAppDomainAppPath()
        {
            try
            {
                // HttpRuntime is a static class, but sometimes the runtime throws an error
                return HttpRuntime.AppDomainAppPath;
            }
            catch
            {
                return String.Empty;
            }
        }
        #endregion

        public static string GenerateCacheFilename(string domain, string args, CompareProfile profile)
        {
            return (GetAppDomainAppPath() + errorLogPath) + (domain + args + "_" + DateTime.Now.ToString("yyyyMMddHHmm") + "_" + profile.ToHash()).Replace("http://", string.Empty).Replace(':', '-').Replace('=', '-').Replace('?', '-').Replace('&', '-') + ".Cache";
        }
    }
}
