/*
 * Joins a base URL and a path with exactly one slash between them, and resolves
 * application-relative URLs through the CMS helper.
 */
using CMS.Helpers;
using System;
using System.Web;

namespace VelbeTo.Core
{
    public static class UrlHelper
    {
        public static string Combine(string BaseUrl, string PartialHandlerPath)
        {
            string CombinedPath = BaseUrl;

            if (CombinedPath.EndsWith("/"))
            {
                CombinedPath = CombinedPath.TrimEnd(new char[] { '/' });
            }

            if (!PartialHandlerPath.StartsWith("/"))
            {
                CombinedPath += "/";
            }

            CombinedPath += PartialHandlerPath;

            return CombinedPath;
        }

        public static string ResolveUrl(string url)
        {
            return URLHelper.ResolveUrl(url, true, false);
        }
    }
    
}
