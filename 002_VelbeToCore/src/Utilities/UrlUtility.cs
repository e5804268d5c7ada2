using CMS.Helpers;
using System.Web;

namespace VelbeTo.Core.Utilities {

    /// <summary>
    /// Thin wrappers over the CMS URL helper, so callers depend on this class rather than on the
    /// helper directly.
    /// </summary>
    public static class UrlUtility {
       
        /// <summary>
        /// Shortcut to CMS.Helpers.URLHelper.IsPostback
        /// </summary>    
        /// <returns>
        /// boolean result as provided by CMS
        /// </returns>
        public static bool IsPostback() {
            return URLHelper.IsPostback();
        }

        /// <summary>
        /// Shortcut to CMS.Helpers.URLHelper.URLDecode
        /// </summary>
        /// <param name="url">The url string.</param>
        /// <returns>
        /// Decoded URL
        /// </returns>
        public static string UrlDecode(string url) {
            return URLHelper.URLDecode(url);
        }
        
    }
}
