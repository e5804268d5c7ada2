using CMS.DocumentEngine;
using CMS.Helpers;
using System;
using System.Web;

namespace VelbeTo.Core.Utilities
{
    /// <summary>
    /// Performs helper operations on the path of a CMS node in an easier fashion
    /// </summary>
    public static class PathUtility
    {
        /// <summary>
        /// Retrieves the path to the CMS node
        /// </summary>
        /// <param name="node">The CMS Node.</param>          
        /// <returns>
        /// The URL path for the specified node
        /// </returns>
        /// <remarks>
        /// Generates the proper URL for the the CMS node making sure it is compatible with CMS Portal Engine 
        /// (i.e. Will resolve the SiteName tags and generate the full URL path for valid HTTP request processing)        
        /// </remarks>
        [Obsolete("This method has been deprecated in favor of using AbsoluteURL from TreeNode")]
        public static string GetLiveUrl(TreeNode node)
        {
            // Link nodes are resolved from the alias path alone; other nodes also pass their
            // document URL path.
            return URLHelper.ResolveUrl(
                node.IsLink
                    ? DocumentURLProvider.GetUrl(node.NodeAliasPath)
                    : DocumentURLProvider.GetUrl(node.NodeAliasPath, node.DocumentUrlPath), true, false);
        }

        /// <summary>
        /// Provides a helper function that will resolve the actual path on disk based on the URL
        /// This method will work both in web and non-web context
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>The absolute path on disk</returns>
        public static string MapPath(string input) {
            // There is no HttpContext outside a request, for example on background threads or in
            // tests. The path is then built from the application base directory.
            if (HttpContext.Current == null) {
                // A leading "~" or "/" is stripped and separators are converted, so
                // "~/App_Data/x.txt" becomes "App_Data\x.txt" appended to the base directory.
                return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + System.IO.Path.DirectorySeparatorChar + input.TrimStart(new[] { '~', '/' }).Replace('/', System.IO.Path.DirectorySeparatorChar);
            }
            else {
                return HttpContext.Current.Server.MapPath(input);
            }
        }
    }
}
