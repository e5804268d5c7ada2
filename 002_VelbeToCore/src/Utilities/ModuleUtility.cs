using System.Linq;
using CMS.Modules;

namespace VelbeTo.Core.Utilities {
    /// <summary>
    ///     Performs helper operations on the CMS Module in an easier fashion
    /// </summary>
    public static class ModuleUtility {
        /// <summary>
        ///     A convenience routine that checks to see if the specified module already exists within the system
        ///     based on the module codename.
        /// </summary>
        /// <param name="codeName">The module codename.</param>        
        /// <returns>True if the module exists, false if it does not exist</returns>
        public static bool ModuleExists(string codeName) {
            // The match is an exact, case-sensitive string comparison done in memory over every
            // module returned, not filtered in the query.
            return ResourceInfoProvider.GetResources().Any(mod => mod.ResourceName == codeName);
        }

        /// <summary>
        ///     A convenience routine that gets the version number of the specified installed module within the system.
        /// </summary>
        /// <param name="codeName">The module codename.</param>        
        /// <returns>The version number of the module if it is installed, string.empty of the module codename does not exist</returns>
        public static string GetInstalledVersion(string codeName) {
            // The filter runs in the query and only the first row is fetched. If several modules
            // share the codename, whichever the query returns first wins.
            var resource = ResourceInfoProvider.GetResources()
                                .WhereEquals("ResourceName", codeName)
                                .TopN(1)
                                .FirstOrDefault();

            // A missing module gives an empty string rather than null, so callers can compare
            // without a null check.
            return resource != null ? resource.ResourceVersion : string.Empty;
        }

        /// <summary>
        /// Returns the configured value as is; nothing here reads the running platform.
        /// </summary>
        public static string GetKenticoVersion() {
            return ConfigurationSettings.KenticoVersion;
        }

    }
}
