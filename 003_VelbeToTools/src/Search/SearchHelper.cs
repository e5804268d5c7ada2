using System;
using System.Linq;
using System.Web.Script.Serialization;
using CMS.DataEngine;
using CMS.Helpers;
using VelbeTo.Core;
using System.Diagnostics;

namespace VelbeTo.Tools.Search
{
    public static class SearchHelper
    {
        /// <summary>Columns whose values are site paths, shown as links.</summary>
        public const string USERURL = "NodeAliasPath";
        public const string REL_PUBLISHED_DATES_TO = "DocumentUrlPath";

        /// <summary>
        /// This method gets search results from remote or local toolkits
        /// </summary>
        /// <param name="compareProfile">The compare profile of the query</param>
        /// <param name="currentSiteGuid">The current site</param>
        /// <param name="responseInfo">The response information from the toolkit.</param>
        /// <param name="siteInfo">The current site information.</param>
        public static void GetResults(CompareProfile compareProfile, Guid currentSiteGuid, out RequestResponseSearch responseInfo, out ToolkitSiteInfo siteInfo)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            siteInfo = ToolkitSiteInfoProvider.GetToolkitSiteInfo(currentSiteGuid);
            if (siteInfo != null)
            {
                responseInfo = getSearchResults(compareProfile, siteInfo);
            }
            else
            {
                responseInfo = null;
            }
            sw.Stop();
            Services.TrackUsageSearchList(siteInfo, compareProfile, responseInfo != null && responseInfo.SearchResultInfoList != null ? responseInfo.SearchResultInfoList.Count : -42, sw.ElapsedMilliseconds);

        }

        /// <summary>
        /// Requests the search results from the toolkit site and deserializes the response.
        /// </summary>
        /// <param name="compareProfile"></param>
        /// <param name="siteInfo"></param>
        /// <returns></returns>
        private static RequestResponseSearch getSearchResults(CompareProfile compareProfile, ToolkitSiteInfo siteInfo)
        {
            var javascriptSerializer = new JavaScriptSerializer() { MaxJsonLength = int.MaxValue };
            ToolkitRequestArguments arguments = new ToolkitRequestArguments() { Action = ToolkitObjectHelper.ToolkitAction_Search, Profile = compareProfile };
            var cachedFilename = ToolkitHelper.GenerateCacheFilename(siteInfo.ToolkitSiteUrl, arguments.Action, arguments.Profile);
            var response = ToolkitHelper.GetJsonFromRemoteSite(siteInfo, arguments, cachedFilename, true, true, siteInfo.ToolkitSiteEncryptionKey, string.Empty);
            var possibleError = new ErrorInfo();
            possibleError.LoadPossibleJson(response);
            if(possibleError.IsError)
            {
                return new RequestResponseSearch()
                {
                    ErrorInfo = possibleError,
                };
            }

            if (string.IsNullOrEmpty(response))
            {
                return null;
            }
            else
            {
                try
                {
                    var results = javascriptSerializer.Deserialize<RequestResponseSearch>(response);
                    results.ErrorInfo = ErrorInfoHelper.UpdateVersionIssueInformation(results.ErrorInfo, VersionInfo.Component.Search, results.Version, results.KenticoVersion);
                    return results;
                }
                catch (System.Exception ex)
                {
                    return new RequestResponseSearch()
                    {
                        ErrorInfo = new ErrorInfo(ex),
                    };
                }
            }
        }

        /// <summary>
        /// Bold the search terms inside the content.
        /// </summary>
        /// <param name="TextContent"></param>
        /// <param name="SearchTerms"></param>
        /// <param name="CleanUpText"></param>
        /// <returns></returns>
        public static string HighlightSearchResults(string TextContent, string[] SearchTerms, bool CleanUpText = false)
        {
            string SearchResult = TextContent;
            if (CleanUpText)
            {
                SearchResult = ToolkitHelper.CleanStringForHtmlOuput(TextContent);
            }
            var validSearchTerms = SearchTerms.ToList().OrderByDescending(i => i.Length).ToList();
            validSearchTerms.ForEach(i =>
                 {
                     //Don't highlight 1 character search terms
                     if (i.Length > 1)
                     {
                         string pattern = "<b>{0}</b>";
                         SearchResult = System.Text.RegularExpressions.Regex.Replace(SearchResult, @"(" + System.Text.RegularExpressions.Regex.Escape(i.Replace("'", "''")) + @")", string.Format(pattern, "$1"), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                     }
                 }
                );
            //Kentico doesn't pass the apostrophe so despite getting the characters and escaping them in the bold it would still be HTML encoded because there is no bits to identify it as HTML.
            SearchResult = SearchResult.Replace("&#39;", string.Empty);
            return SearchResult;
        }
    }
}
