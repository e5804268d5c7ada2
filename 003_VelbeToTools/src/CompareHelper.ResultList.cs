using System;
using System.Web;
using VelbeTo.Core;
using CMS.SiteProvider;


namespace VelbeTo.Tools
{
    public static partial class CompareHelper
    {
        /// <summary>
        /// Resolves the project's two sites, compares them with the given profile and returns the
        /// comparison result, or null when comparison gives nothing; both sites are returned
        /// through the out parameters.
        /// </summary>
        public static object GetResultList(CompareProfile compareProfile, Guid compareProjectGuid, out ToolkitSiteInfo csiLeft, out ToolkitSiteInfo csiRight, out bool isCached)
        {
            // Times the project lookup and comparison together for the usage record below.
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

            sw.Start();

            // 사이트 정보 가져오기. 캐싱되어 있을 수 있음.
            CompareProjectInfo compareProjectInfo = CompareProjectInfoProvider.GetCompareProjectInfo(compareProjectGuid);

            // The left and right sites are found from the GUIDs stored on the compare project.
            csiLeft = ToolkitSiteInfoProvider.GetToolkitSiteInfo(compareProjectInfo.CompareProjectLeftToolkitSiteGUID);
            csiRight = ToolkitSiteInfoProvider.GetToolkitSiteInfo(compareProjectInfo.CompareProjectRightToolkitSiteGUID);

            string urlLeft = csiLeft.ToolkitSiteUrl;
            string urlRight = csiRight.ToolkitSiteUrl;

            // 비교 수행. 캐싱된 값이 반환될 수 있음.
            dynamic result = CompareSites(csiLeft, csiRight, compareProfile);

            // A null result counts as not cached; null is returned and no usage is tracked.
            if (result == null)
            {
                isCached = false;
                return null;
            }
            else
            {
                // The left list is read from the output object and the right list from the input
                // object.
                RequestResponseCompareList left = result.ToolkitSiteToolkitListOutputObject;
                RequestResponseCompareList right = result.ToolkitSiteToolkitListInputObject;

                // True when either side was cached.
                isCached = left.IsCached || right.IsCached;

                // Usage is tracked only for fresh comparisons; if either side came from cache,
                // nothing is recorded.
                if (!left.IsCached && !right.IsCached)
                {
                    sw.Stop();
                    // Missing pages on both sides are summed into one count, so 3 missing left and
                    // 2 missing right report 5; null versions are sent as empty strings.
                    Services.TrackUsageCompareList(
                        compareProjectInfo.CompareProjectGUID,
                        csiLeft,
                        csiRight,
                        compareProfile,
                        left.KenticoVersion ?? "",
                        left.Version ?? "",
                        right.KenticoVersion ?? "",
                        right.Version ?? "",
                        result.MissingLeftUrlList.Count + result.MissingRightUrlList.Count,
                        result.LeftUrlList.Count,
                        result.RightUrlList.Count,
                        result.IdenticalUrlList.Count,
                        result.SkippedUrlList.Count,
                        sw.ElapsedMilliseconds);
                }
            }

            return result;
        }
    }
}
