using System;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Diagnostics;
using CMS.Base;
using CMS.DataEngine;
using CMS.EventLog;
using CMS.Helpers;

namespace VelbeTo.Core
{
    public static class VersionSpecificHelper
    {
        /// <summary>
        /// Due to old and new Kentico calculation, we need a version sensitive helper
        /// </summary>
        /// <returns></returns>
        public static string GetKenticoVersion()
        {
            string kenticoVersion = "4.2";
            // The result is cached for 30 minutes under this key. The "4.2" value is used only
            // when the cache section does not load data.
            using (var cs = new CachedSection<string>(ref kenticoVersion, 30d, true, null, "toolkit_kenticoversion"))
            {
                if (cs.LoadData)
                {
                    // The host version is taken from the file version of the assembly that
                    // contains SettingsKeyInfoProvider, as major.minor.
                    FileVersionInfo info = FileVersionInfo.GetVersionInfo(typeof(SettingsKeyInfoProvider).Assembly.Location);
                    kenticoVersion = string.Format("{0}.{1}", info.FileMajorPart, info.FileMinorPart);
                    cs.Data = kenticoVersion;
                }
                kenticoVersion = cs.Data;
            }

            return kenticoVersion;
        }

#region "Kentico version sensitive calls"
        /// <summary>
        /// Do NOT use SettingsKeyInfoProvider.SettingsKeyGetValue directly, as this method needs a kentico version specific call.
        /// </summary>
        /// <param name="key">Name of the settingskey</param>
        /// <param name="siteIdentifier">SiteInfoIdentifier, default none</param>
        /// <returns>String representation of the settingskey</returns>
        public static string SettingsKeyGetValue(string key, SiteInfoIdentifier siteIdentifier = null)
        {
            try
            {
                // Settingskeyinfoprovider found?
                Type skip = Assembly.GetAssembly(typeof(SettingsKeyInfoProvider)).GetTypes().Where(e => e.Name == "SettingsKeyInfoProvider").SingleOrDefault();
                if (skip != default(Type))
                {
                    string v = GetKenticoVersion();

                    // Old kentico? Then take a look at the SettingsKeyGetValue
                    MethodInfo miGetValue;
                    object[] okv;
                    // Only "3.1" and "4.2" use the three-parameter overload. Every other version,
                    // including any unknown string, takes the two-parameter path.
                    if (v == "3.1" || v == "4.2")
                    {
                        // There are two functions with the same name, but different set of parameters. We need to find the correct one:
                        // Code for old kentico: SettingsKeyGetValue (settingsKeyName, siteInfoIdentifier, hash) => SettingsKeyGetValue("ecommerce.ordercreateinprogressifpaymentfailed", _site, false);
                        miGetValue = skip.GetMethods().Where(e => e.Name == "SettingsKeyGetValue" && e.GetParameters().Length == 3 && e.GetParameters()[2].ParameterType == typeof(bool)).SingleOrDefault();
                        // Old hosts take the key as SettingsKeyName, followed by a bool third
                        // argument.
                        okv = new object[] { (SettingsKeyName)key, siteIdentifier, false };
                    }
                    else
                    {
                        // In this case, we need to look for the other kentico method
                        // Code for new kentico: SettingsKeyGetValue (settingsKeyName, siteInfoIdentifier) => SettingsKeyGetValue("ecommerce.ordercreateinprogressifpaymentfailed", (SiteInfoIdentifier) _site);
                        miGetValue = skip.GetMethods().Where(e => e.Name == "SettingsKeyGetValue" && e.GetParameters().Length == 2 && e.GetParameters()[1].ParameterType == typeof(SiteInfoIdentifier)).SingleOrDefault();
                        okv = new object[] { key, siteIdentifier };
                    }

                    // Get the value
                    if (miGetValue != default(MethodInfo))
                    {
                        try
                        {
                            object value = null;
                            // The methods are static, so no target instance is passed.
                            value = miGetValue.Invoke(null, okv); 
                            if (value != null)
                            {
                                return value.ToString();
                            }
                        }
                        catch (Exception iex)
                        {
                            // If there is no SettingsKeyGetValue method in kentico, this method should work
                            if (v != "4.2")
                            {
                                throw iex;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EventLogProvider.LogException("VersionSpecificHelper", "An error occured during the SettingsKeyGetValue method", ex, 0, null, true);
            }
            // An empty string is returned when the value is null, when no matching method or type
            // is found, or when an error occurs.
            return string.Empty;
        }
        #endregion
    }
}
