/*
 * Gives the partial RequestHandler class a private helper that clears the "EvtenexMembership"
 * cache key through CMS.Helpers.CacheHelper, passing false for both of its flag arguments.
 */
using CMS.Core;
using CMS.Membership;
using CMS.SiteProvider;
using System.Web.UI;
using CMS.Helpers;
using CMS.DocumentEngine;
using CMS.DataEngine;
using CMS.CustomTables;
using CMS.Base;

namespace VelbeTo.Agent
{
    public static partial class RequestHandler
    {
        private static void ClearEvtenexCacheOnServer()
        {
            CMS.Helpers.CacheHelper.ClearCache("EvtenexMembership", false, false);
        }
    }
}
