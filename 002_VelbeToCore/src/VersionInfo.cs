/*
 * Reports version numbers for the toolkit's components and for the running Kentico installation.
 * GetComponentVersion pairs a fixed build number for each component with the minor and revision
 * parts of the assembly that declares SessionHelper. GetKenticoVersion reads the CMS version
 * string and can shorten it to major.minor. GetCompatibleKenticoVersions returns a fixed list of
 * such major.minor strings. The class holds no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web;

namespace VelbeTo.Core
{
    public static class VersionInfo
    {
        #region "Enums"
        public enum Component
        {
            Core,
            Tool,
            Compare,
            Search,
            Agent,
            CompareAgent,
            SearchAgent,
            Connect,
            Siteimprove,
            ConstantCare
        }
        #endregion

        #region "Methods"

        /// <summary>
        /// Returns the current Version of the VelbeTo.Core dll
        /// </summary>
        /// <param name="Component"></param>
        /// <returns></returns>
        public static Version GetComponentVersion(Component Component)
        {
            int buildVersion = 0;
            switch (Component)
            {
                case Component.Core:
                    buildVersion = 71;
                    break;
                case Component.Tool:
                    buildVersion = 71;
                    break;
                case Component.Compare:
                    buildVersion = 71;
                    break;
                case Component.Search:
                    buildVersion = 71;
                    break;
                case Component.Agent:
                    buildVersion = 71;
                    break;
                case Component.CompareAgent:
                    buildVersion = 71;
                    break;
                case Component.SearchAgent:
                    buildVersion = 71;
                    break;
                case Component.Connect:
                    buildVersion = 15;
                    break;
                case Component.Siteimprove:
                    buildVersion = 7;
                    break;
            }

            // Revision number is the current version of this assembly
            Version version = typeof(SessionHelper).Assembly.GetName().Version;

            // Update changes -2-
            return new Version(string.Format("{0}.{1}.{2}.{3}", 2, version.Minor, buildVersion, version.Revision));
        }

        /// <summary>
        /// When fullVersion is false, the full string is cut to its first two dot-separated parts,
        /// so 9.0.5 becomes 9.0. A string with no dot falls back to CMSVersion.MainVersion.
        /// </summary>
        public static string GetKenticoVersion(bool fullVersion = true)
        {
            string fullKenticoVersion = CMS.Base.CMSVersion.GetVersion(true, true, true, true);

            // Do we need the full version string=
            if (fullVersion)
            {
                return fullKenticoVersion;
            }

            // Or only the main one?
            if (fullKenticoVersion.Contains("."))
            {
                // Any string that contains a dot splits into at least two parts, so the length
                // check below passes whenever this line runs.
                string[] versionElements = fullKenticoVersion.Split('.');
                
                // At least two elements?
                if (versionElements.Length >= 2)
                {
                    return string.Format("{0}.{1}", versionElements[0], versionElements[1]);
                }
            }

            // If anything else fails, return the main string
            return CMS.Base.CMSVersion.MainVersion;
        }

        /// <summary>
        /// Builds a new list on each call, newest first, in the major.minor form that
        /// GetKenticoVersion(false) returns.
        /// </summary>
        public static List<string> GetCompatibleKenticoVersions()
        {
            // If you add support for more kentico versions, change this list
            return new List<string>() {
                "10.1",
                "9.0",
                "8.2",
                "5.5",
                "5.1",
                "4.2",
                "3.1"
            };
        }

        #endregion
    }
}
