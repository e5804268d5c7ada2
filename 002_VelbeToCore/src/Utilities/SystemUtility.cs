/*
 * Wraps Kentico's SystemContext flag that reports whether the CMS runs as the main application,
 * reading it fresh on each access.
 */
using CMS.Base;

namespace VelbeTo.Core.Utilities
{
    public static class SystemUtility
    {
        /// <summary>
        /// Identifies IIS or Local Development    
        /// </summary>
        public static bool IsCMSRunningAsMainApplication
        {
            get
            {
                return SystemContext.IsCMSRunningAsMainApplication;
            }
        }
    }
}
