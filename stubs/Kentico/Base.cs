// Stand-in for Kentico CMS (CMS.Base): action context, application events, app settings, version.
using System;
using System.Collections.Specialized;
using System.Configuration;

namespace CMS.Base
{
    public interface IUserInfo
    {
        string UserName { get; }
        bool IsGlobalAdministrator { get; }
    }

    /// <summary>A section of code run with some of the host's features switched off.</summary>
    public partial class CMSActionContext : IDisposable
    {
        [ThreadStatic] private static IUserInfo currentUser;

        public CMSActionContext() { }
        public CMSActionContext(IUserInfo user) { User = user; }

        public IUserInfo User { get; set; }
        public bool AllowLicenseRedirect { get; set; } = true;
        public bool LogSynchronization { get; set; } = true;
        public bool LogEvents { get; set; } = true;
        public bool LogWebFarmTasks { get; set; } = true;
        public bool TouchParent { get; set; } = true;
        public bool UpdateTimeStamp { get; set; } = true;

        public void DisableAll()
        {
            AllowLicenseRedirect = LogSynchronization = LogEvents = LogWebFarmTasks = TouchParent = UpdateTimeStamp = false;
        }

        /// <summary>The user the current request runs as (the host's authentication sets it).</summary>
        public static IUserInfo CurrentUser
        {
            get => currentUser ?? CMS.Membership.MembershipContext.AuthenticatedUser;
            set => currentUser = value;
        }

        /// <summary>
        /// An empty body: in Kentico, disposing the context restores the settings that were in
        /// force before it was created, but here the flags set inside the using block are never
        /// undone.
        /// </summary>
        public void Dispose() { }
    }

    public partial class SimpleHandler
    {
        public event EventHandler Execute;
        public void StartEvent() => Execute?.Invoke(null, EventArgs.Empty);
    }

    public static partial class ApplicationEvents
    {
        public static readonly SimpleHandler PreInitialized = new SimpleHandler();
        public static readonly SimpleHandler Initialized = new SimpleHandler();
        public static readonly SimpleHandler PostStart = new SimpleHandler();
    }

    public static partial class SettingsHelper
    {
        private static NameValueCollection appSettings;

        /// <summary>The application's settings; outside a web site, those of the application domain's configuration file.</summary>
        public static NameValueCollection AppSettings => appSettings ?? (appSettings = LoadAppSettings());

        private static NameValueCollection LoadAppSettings()
        {
            NameValueCollection settings = ConfigurationManager.AppSettings;
            string file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            if (settings.Count > 0 || System.Web.Hosting.HostingEnvironment.IsHosted || !System.IO.File.Exists(file))
            {
                return settings;
            }
            var config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
            var result = new NameValueCollection();
            foreach (KeyValueConfigurationElement element in config.AppSettings.Settings) result[element.Key] = element.Value;
            return result;
        }
    }

    public static partial class SystemContext
    {
        public static bool IsCMSRunningAsMainApplication => System.Web.Hosting.HostingEnvironment.IsHosted;
        public static string WebApplicationPhysicalPath => System.Web.HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory;
    }

    /// <summary>The host's version: the stand-in's assembly version.</summary>
    public static partial class CMSVersion
    {
        public static Version Version => typeof(CMSVersion).Assembly.GetName().Version;
        public static string MainVersion => Version.Major + ".0";

        public static string GetVersion(bool major, bool minor, bool build, bool hotfix)
        {
            string result = major ? Version.Major.ToString() : string.Empty;
            if (minor) result += "." + Version.Minor;
            if (build) result += "." + Version.Build;
            if (hotfix) result += "." + Version.Revision;
            return result;
        }
    }
}
