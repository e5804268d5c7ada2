using CMS.DataEngine;
using CMS.EventLog;
using CMS.Helpers;
using CMS.Membership;
using CMS.Synchronization;

namespace VelbeTo.Core
{
    /// <summary>
    /// A set of helper methods intended to bridge the version differences between Kentico installations
    /// </summary>
    public static class KenticoVersionHelper
    {
        /// <summary>
        /// A set of methods emulating EventLogHelper methods
        /// </summary>
        public static class EventLogHelper
        {
            /// <summary>
            /// Gets the last import event description.
            /// </summary>
            /// <returns></returns>
            public static string GetLastImportEventDescription()
            {
                // Only the newest matching event is requested, sorted by time descending.
                var events = EventLogProvider.GetAllEvents("Object import", "content", 1, "EventTime Desc");
                if (events != null && !DataHelper.DataSourceIsEmpty(events))
                {
                    // The first column of the first row is assumed to hold the description, so
                    // this depends on the column order the provider returns.
                    return events.Tables[0].Rows[0][0].ToString();
                }

                // An empty string means no import event has been logged.
                return string.Empty;
            }
        }

        /// <summary>
        /// A set of methods emulating ObjectTypeInfo methods
        /// </summary>
        public static class ObjectTypeInfoHelper
        {
            /// <summary>
            /// Gets the name.
            /// </summary>
            /// <param name="objectTypeInfo">The object type info.</param>
            /// <returns></returns>
            public static string GetName(ObjectTypeInfo objectTypeInfo)
            {
                return objectTypeInfo.Name;
            }

            /// <summary>
            /// Gets the log synchronization.
            /// </summary>
            /// <param name="objectTypeInfo">The object type info.</param>
            /// <returns></returns>
            public static SynchronizationTypeEnum GetLogSynchronization(ObjectTypeInfo objectTypeInfo)
            {
                return objectTypeInfo.LogSynchronization;
            }

            /// <summary>
            /// Sets the log synchronization.
            /// </summary>
            /// <param name="objectTypeInfo">The object type info.</param>
            /// <param name="logSynchronization">The log synchronization.</param>
            public static void SetLogSynchronization(ObjectTypeInfo objectTypeInfo, SynchronizationTypeEnum logSynchronization)
            {
                objectTypeInfo.LogSynchronization = logSynchronization;
            }
        }

        /// <summary>
        /// A set of methods emulating SettingsHelper methods
        /// </summary>
        public static class SettingsHelper
        {
            /// <summary>
            /// Gets the bool value.
            /// </summary>
            /// <param name="keyName">Name of the key.</param>
            /// <param name="siteIdentifier">The site identifier.</param>
            /// <returns></returns>
            public static bool GetBoolValue(string keyName, SiteInfoIdentifier siteIdentifier = null)
            {
                // A null site identifier reads the global setting.
                return SettingsKeyInfoProvider.GetBoolValue(keyName, siteIdentifier);
            }

            /// <summary>
            /// Gets the value.
            /// </summary>
            /// <param name="keyName">Name of the key.</param>
            /// <param name="siteIdentifier">The site identifier.</param>
            /// <returns></returns>
            public static string GetValue(string keyName, SiteInfoIdentifier siteIdentifier = null)
            {
                // Reading the string value goes through a version-specific helper, while the bool
                // getter and the setter call the provider directly.
                return VersionSpecificHelper.SettingsKeyGetValue(keyName, siteIdentifier);
            }

            /// <summary>
            /// Sets the value.
            /// </summary>
            /// <param name="keyName">Name of the key.</param>
            /// <param name="value">The value.</param>
            /// <param name="siteIdentifier">The site identifier.</param>
            public static void SetValue(string keyName, object value, SiteInfoIdentifier siteIdentifier = null)
            {
                // The last argument is false, which is passed to the provider as given.
                SettingsKeyInfoProvider.SetValue(keyName, siteIdentifier, value, false);
            }
        }

        /// <summary>
        /// A set of methods emulating SynchronizationHelper methods
        /// </summary>
        public static class SynchronizationHelper
        {
            /// <summary>
            /// Runs the synchronization.
            /// </summary>
            /// <param name="taskId">The task id.</param>
            /// <param name="serverId">The server id.</param>
            /// <param name="runOlder">if set to <c>true</c> [run older].</param>
            /// <returns></returns>
            public static string RunSynchronization(int taskId, int serverId, bool runOlder)
            {
                // This only forwards to the staging helper, so callers stay independent of its
                // location in each version.
                return StagingHelper.RunSynchronization(taskId, serverId, runOlder);
            }
        }

        /// <summary>
        /// A set of methods emulating UserHelper methods
        /// </summary>
        public static class UserHelper
        {
            /// <summary>
            /// Determines whether [is global administrator] [the specified u].
            /// </summary>
            /// <param name="userInfo">The user info.</param>
            /// <returns></returns>
            public static bool IsGlobalAdministrator(UserInfo userInfo)
            {
                // A null user throws here.
                return userInfo.UserIsGlobalAdministrator;
            }
        }
    }
}
