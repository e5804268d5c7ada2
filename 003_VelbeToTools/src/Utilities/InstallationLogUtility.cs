/*
 * Records and queries module installations in the installation log. A module counts as installed
 * when any log row matches both its name and its version string exactly.
 */
using System;
using System.Linq;

using VelbeTo.Core.Abstractions;
using VelbeTo.Tools.Models.ModuleClasses;
using VelbeTo.Tools.Providers.ModuleClasses;

namespace VelbeTo.Tools.Utilities
{
    public static class InstallationLogUtility
    {
        /// <summary>
        /// The Version is compared by its ToString form, so 1.0 and 1.0.0 count as different
        /// versions.
        /// </summary>
        public static bool IsInstalled(string moduleName, Version version)
        {
            return IsInstalled(moduleName, version.ToString());
        }

        public static bool IsInstalled(string moduleName, string versionNumber)
        {
            return InstallationLogInfoProvider.GetInstallationLogs().Any(x => x.InstallationLogModuleName == moduleName && x.InstallationLogVersion == versionNumber);
        }

        public static void LogInstallation(IExtension extension)
        {
            // Each call inserts a new row with a fresh GUID and both timestamps set to local time.
            // It does not check IsInstalled first, so repeated calls add duplicate rows.
            var newInstall = new InstallationLogInfo
            {
                InstallationLogModuleName = extension.ModuleName,
                InstallationLogVersion = extension.Version.ToString(),
                InstallationLogGuid = Guid.NewGuid(),
                InstallationLogLastModified = DateTime.Now,
                InstallationLogInstallDateTime = DateTime.Now
            };

            InstallationLogInfoProvider.SetInstallationLogInfo(newInstall);
        }
    }
}
