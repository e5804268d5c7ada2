/*
 * Builds client-side and HTML fragments for toolkit result grids. Two methods register startup
 * scripts that define global JavaScript objects holding resolved URLs. The rest return fixed
 * markup for a grid's opening wrapper, its footer and its row buttons. GetHeader opens a div that
 * is closed only by the final close tag GetFooter returns.
 */
using System.Web.UI;

using VelbeTo.Core;
using CMS.Helpers;

namespace VelbeTo.Tools
{
    public static class ToolkitUIGridHelper
    {
        #region Methods

        public static void GenerateJavascriptGlobalUrls(Page page)
        {
            var urlUIFolder = URLHelper.ResolveUrl(ToolkitConstants.BS_TOOLS_CURRENT_FOLDER, true, false);
            ScriptHelper.RegisterDialogScript(page);
            var script = "var BSToolkitJS_CODE = {urlUIFolder:" + ScriptHelper.GetString(urlUIFolder) + "};";
            ScriptHelper.RegisterStartupScript(page, typeof(string), "BSToolkitJS", ScriptHelper.GetScript(script), false);
        }

        /// <summary>
        /// Example: for a search profile with left site L, no right site and ProfileID P, the URL
        /// is the resolved search results page with ?{search site parameter}=L&amp;cpGuid=P. Any
        /// other module uses the lookup results page with csiGuid=L, and a right site R adds
        /// &amp;csiGuid2=R before cpGuid.
        /// </summary>
        public static void GenerateJavascriptUrlGrids(Page page, string ProfileID, CompareProfile Profile, ToolkitSiteInfo csiLeft, ToolkitSiteInfo csiRight = null)
        {
            var UrlResultsGrid = ToolkitConstants.BS_AUTO_LOOKUP_RESULTS;
            var siteParameter = "csiGuid";
            if (Profile.RequestFrom == CompareProfile.ToolkitModule.Search)
            {
                UrlResultsGrid = ToolkitConstants.BS_AUTO_SEARCH_RESULTS;
                // The search details dialog reads the site under the search pages' parameter.
                siteParameter = ToolkitConstants.SearchSiteGuidParameter;
            }
            UrlResultsGrid = URLHelper.ResolveUrl(UrlResultsGrid, true, false);
            ScriptHelper.RegisterDialogScript(page);
            var script = "var BSToolkitJS_AUTO_SEARCH = {url:" + ScriptHelper.GetString(UrlResultsGrid + "?" + siteParameter + "=" + csiLeft.ToolkitSiteGUID.ToString() + (csiRight != null ? "&csiGuid2=" + csiRight.ToolkitSiteGUID.ToString() : string.Empty) + "&cpGuid=" + ProfileID) + "};";
            ScriptHelper.RegisterStartupScript(page, typeof(string), "BSToolkitJS2", ScriptHelper.GetScript(script), false);
        }

        public static string GetHeader(string GridId)
        {
            // The id is "BSGridMaster" followed by GridId, so GridId "1" gives BSGridMaster1; the
            // div is deliberately left open.
            return @"<div class=""BSResultsMaster"" id=""BSGridMaster" + GridId + @""">";
        }

        public static string GetFooter(string MaxResultsMessage)
        {
            var appendExcludeSearch = GetExcludeSearch();
            return @"<div id=""BSMaxResults"">" + MaxResultsMessage + "</div>" + appendExcludeSearch + "</div>";
        }

        public static string GetViewButton()
        {
            return @"<button title=""View"" class=""action-btn searchViewButton"" type=""submit""></button>";
        }

        public static string GetExcludeButton()
        {
            return @"<button title=""Exclude"" class=""action-btn excludeButton"" type=""submit""></button>";
        }

        private static string GetExcludeSearch()
        {
            return @"<div id=""BSTableExclude""><div><div>Exclude</div><div>Columns</div><div class=""excludedItems""></div></div></div>";
        }
        #endregion
        
    }
}
