using System;
using System.Web;
using VelbeTo.Core;
using CMS.SiteProvider;


namespace VelbeTo.Tools
{
    public static partial class CompareHelper
    {
        /// <summary>
        /// Loads the comparison project, compares its two sites and returns the untyped result, or
        /// null when the comparison yields nothing; the out parameters hold both sites' info and
        /// whether any side was cached.
        /// </summary>
        public static object GetResultList(CompareProfile compareProfile, Guid compareProjectGuid, out ToolkitSiteInfo csiLeft, out ToolkitSiteInfo csiRight, out bool isCached)
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

            // Timing covers the project and site lookups as well as the comparison, so the logged
            // duration is the whole call.
            sw.Start();

            // 사이트 정보 가져오기. 캐싱되어 있을 수 있음.
            CompareProjectInfo compareProjectInfo = CompareProjectInfoProvider.GetCompareProjectInfo(compareProjectGuid);

            csiLeft = ToolkitSiteInfoProvider.GetToolkitSiteInfo(compareProjectInfo.CompareProjectLeftToolkitSiteGUID);
            csiRight = ToolkitSiteInfoProvider.GetToolkitSiteInfo(compareProjectInfo.CompareProjectRightToolkitSiteGUID);

            string urlLeft = csiLeft.ToolkitSiteUrl;
            string urlRight = csiRight.ToolkitSiteUrl;

            // 비교 수행. 캐싱된 값이 반환될 수 있음.
            dynamic result = CompareSites(csiLeft, csiRight, compareProfile);

            if (result == null)
            {
                isCached = false;
                return null;
            }
            else
            {
                // True when either side was cached; this line reads Left and Right before the null
                // checks below.
                isCached = (result.Left.IsCached || result.Right.IsCached);

                // Logs only when both sides were freshly computed, so cached answers never appear
                // in the execution log.
                if (result.Left != null && result.Left.CacheInfo != null && !result.Left.CacheInfo.IsFromCache
                    && result.Right != null && result.Right.CacheInfo != null && !result.Right.CacheInfo.IsFromCache)
                {
                    sw.Stop();
                    // A missing count is logged as -42 and a missing url or message as an empty
                    // string.
                    Services.LogCompareExecution(
                        compareProjectInfo.CompareProjectGUID,
                        csiLeft,
                        csiRight,
                        compareProfile,
                        (result.Left != null && result.Left.Url != null) ? result.Left.Url : "",
                        (result.Left != null && result.Left.Message != null) ? result.Left.Message : "",
                        (result.Right != null && result.Right.Url != null) ? result.Right.Url : "",
                        (result.Right != null && result.Right.Message != null) ? result.Right.Message : "",
                        (result.Left != null && result.Left.LeftOnlyNodes != null) ? result.Left.LeftOnlyNodes.Count : -42,
                        (result.Right != null && result.Right.RightOnlyNodes != null) ? result.Right.RightOnlyNodes.Count : -42,
                        (result.Left != null && result.Left.ModifiedNodes != null) ? result.Left.ModifiedNodes.Count : -42,
                        (result.Left != null && result.Left.EqualNodes != null) ? result.Left.EqualNodes.Count : -42,
                        (result.Right != null && result.Right.ErrorNodes != null) ? result.Right.ErrorNodes.Count : -42,
                        sw.ElapsedMilliseconds);
                }
            }

            return result;
        }
    }
}
