/*
 * Compares two sites under one profile by fetching a compare list from each and passing both lists
 * to a generator whose result is returned.
 */
using System.Web;

using CMS.Membership;
using CMS.SiteProvider;
using CMS.EventLog;
using CMS.Helpers;
using CMS.DataEngine;
using CMS.UIControls;
using System.Data.SqlClient;
using VelbeTo.Core;
using CMS.PortalEngine;

namespace VelbeTo.Tools
{
    public static partial class CompareHelper
    {
        public static object CompareSites(ToolkitSiteInfo sourceSiteInfo, ToolkitSiteInfo targetSiteInfo, CompareProfile profile)
        {
            var sourceList = GetCompareListFromRemoteSite(sourceSiteInfo, profile);
            // The same profile drives both fetches, so the two lists are built on the same terms.
            var targetList = GetCompareListFromRemoteSite(targetSiteInfo, profile);
            return GenerateComparisonLists(profile, sourceList, targetList);
        }
    }
}
