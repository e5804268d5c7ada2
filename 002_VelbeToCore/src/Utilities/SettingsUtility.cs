/*
 * Creates, updates and removes Kentico settings categories and keys, and reads and writes setting
 * values encrypted with a key derived from configuration. AddUpdateCategory and AddUpdateSetting
 * find the parent first, then look up an existing record by code name through GetCategory or
 * GetKey, which settle duplicate names by resource or category. Each field goes through
 * SetIfChanged, and the record is saved only when at least one field changed, so repeated runs
 * with the same input write nothing. A key needs its category to exist already, so categories must
 * be added before their keys. A missing parent is logged and the method returns; exceptions while
 * updating are logged, not rethrown.
 */
using VelbeTo.Core.Abstractions;
using VelbeTo.Core.Extensions;

using CMS.DataEngine;
using CMS.EventLog;
using CMS.Modules;
using CMS.SiteProvider;


using System;
using System.Linq;

namespace VelbeTo.Core.Utilities
{
    public static class SettingsUtility
    {
        /// <summary>
        /// Event type passed with every failure logged through LogEvent here; the two sources below
        /// tell category failures apart from key failures.
        /// </summary>
        private const string EventLogEventType = "E";
        private const string CategoryEventLogSource = "VelbeTo.SettingsCategory";
        private const string KeyEventLogSource = "VelbeTo.SettingsKey";
        private const string ExceptionEventCode = "EXCEPTION";
        private const string KeyPrefix = "KEY_PREFIX_PLACEHOLDER";

        /// <summary>
        ///   Gets a setting from the web.config
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static object GetAppSetting(string key)
        {
            return CMS.Base.SettingsHelper.AppSettings[key];
        }

        /// <summary>
        /// Recomputed on each access: KeyPrefix, then the CMSConnectionStringName app setting (or
        /// "CMSConnectionString" when that setting is absent), then "VelbeTo". With no app setting
        /// the key is KeyPrefix + "CMSConnectionString" + "VelbeTo". Get and Set both use this key,
        /// so both must see the same prefix and app setting.
        /// </summary>
        private static string keyName => string.Concat(KeyPrefix, CMS.Helpers.ValidationHelper.GetString(GetAppSetting("CMSConnectionStringName"), "CMSConnectionString"), "VelbeTo");

        /// <summary>
        /// Gets a setting from Global Settings -> Settings and decodes it using the system connection string
        /// </summary>
        public static string GetEncryptedSettingKey(string key, SiteInfoIdentifier siteInfoIdentifier = null)
        {
            // The lookup runs outside the try, so an exception from reading the setting reaches
            // the caller; only checking and decrypting are caught.
            string settingKey = KenticoVersionHelper.SettingsHelper.GetValue(key, siteInfoIdentifier);

            try
            {
                // A null, empty or whitespace value comes back as an empty string, never null.
                if (string.IsNullOrWhiteSpace(settingKey))
                    return string.Empty;

                // Only values that pass IsBase64 and are not exactly 32 characters long are
                // decrypted. Any other value is returned as stored, so unencrypted values still
                // read back.
                return settingKey.IsBase64() && settingKey.Length != 32 ? CryptoHelper.Decrypt(settingKey, keyName) : settingKey;
            }
            catch (Exception)
            {
                // A failed decrypt also gives an empty string, so callers cannot tell an
                // unreadable value from a missing one.
                return string.Empty;
            }
        }


        /// <summary>
        /// Modifies a setting and encodes it using the system connection string
        /// </summary>
        public static void SetEncryptedSettingKey(string key, string value, SiteInfoIdentifier siteInfoIdentifier = null)
        {
            // Null or whitespace is stored without encryption; GetEncryptedSettingKey returns such
            // values as empty.
            if (!string.IsNullOrWhiteSpace(value))
            {
                value = CryptoHelper.Encrypt(value, keyName);
            }
            KenticoVersionHelper.SettingsHelper.SetValue(key, value, siteInfoIdentifier);
        }

        /// <summary>
        /// Adds or Updates a group
        /// </summary>
        /// <param name="resourceName"></param>
        /// <param name="parentName"></param>
        /// <param name="name"></param>
        /// <param name="display"></param>
        /// <param name="orderAfter"></param>
        public static void AddUpdateGroup(string resourceName, string parentName, string name, string display, string orderAfter = null)
        {
            // A group is a category saved with isGroup true, so it follows the same lookup,
            // ordering and save rules.
            AddUpdateCategory(resourceName, parentName, name, display, orderAfter, true);
        }

        /// <summary>
        /// Adds or Updates a category. isGroup sets the category to be a group
        /// </summary>
        /// <param name="resourceName"></param>
        /// <param name="parentName"></param>
        /// <param name="name"></param>
        /// <param name="display"></param>
        /// <param name="orderAfter"></param>
        /// <param name="isGroup"></param>
        public static void AddUpdateCategory(string resourceName, string parentName, string name, string display, string orderAfter = null, bool isGroup = false)
        {
            // Set once any column differs from the stored record; the record is saved only when
            // this is true.
            bool changes = false;

            // Check if parent resource exists
            var resource = ResourceInfoProvider.GetResourceInfo(resourceName);
            if (resource == null)
            {
                EventLogProvider.LogEvent(EventLogEventType, CategoryEventLogSource, $"Failed to create or update Toolkit for Kentico", "Resource required for Settings Category was not found. Resource was: " + resourceName);
                return;
            }

            // Check if parent category exists
            var parentGroup = GetCategory(parentName, (ResourceInfo)null);
            if (parentGroup == null)
            {
                EventLogProvider.LogEvent(EventLogEventType, CategoryEventLogSource, $"Failed to create or update Toolkit for Kentico", "Parent Group required for Settings Category was not found. Parent was: " + parentName);
                return;
            }

            // Get or create the category
            int order = -1;
            // Scoped to the resource, so when several categories share the name, the one belonging
            // to this module is chosen.
            var category = GetCategory(name, resource);
            if (category == null)
            {
                category = new SettingsCategoryInfo();
                // A new category defaults to order 1000. For an existing category, order stays -1
                // and its stored order is left alone unless orderAfter resolves.
                order = 1000;

                // The code name is only set when the category is created, because an existing one
                // was found by that name.
                SetIfChanged(category, SettingsCategoryInfo.TYPEINFO.CodeNameColumn, name);                
                changes = true;
            }
                        
            // Ordering after
            if (orderAfter != null)
            {
                // The orderAfter category is searched across all resources. Example: if its
                // CategoryOrder is 5, order becomes 6. If it is not found, order keeps its earlier
                // value.
                var after = GetCategory(orderAfter, (ResourceInfo)null);
                if (after != null)
                {
                    order = after.CategoryOrder + 1;
                }
            }

            try
            {
                // update changes           
                changes = SetIfChanged(category, SettingsCategoryInfo.TYPEINFO.DisplayNameColumn, display) || changes;
                changes = SetIfChanged(category, SettingsCategoryInfo.TYPEINFO.ParentIDColumn, parentGroup.CategoryID) || changes;
                changes = SetIfChanged(category, nameof(category.CategoryIsGroup), isGroup) || changes;
                // Every category written here is marked custom.
                changes = SetIfChanged(category, nameof(category.CategoryIsCustom), true) || changes;
                if (order != -1)
                {
                    changes = SetIfChanged(category, nameof(category.CategoryOrder), order) || changes;
                }
                // The resource ID is read through the type info's ID column, with 0 as the
                // fallback.
                changes = SetIfChanged(category, nameof(category.CategoryResourceID), resource.GetIntegerValue(ResourceInfo.TYPEINFO.IDColumn, 0)) || changes;

                // commit
                if (changes)
                {
                    // A category that was found and already matches every field is not written
                    // again.
                    SettingsCategoryInfoProvider.SetSettingsCategoryInfo(category);
                }
            }
            catch (Exception ex)
            {
                // The error goes to the event log and is not rethrown, so the caller cannot see
                // that the save failed.
                EventLogProvider.LogException(CategoryEventLogSource, ExceptionEventCode, ex);
            }
        }

        internal static void AddUpdateCategory(IToolkitSettingsCategory category)
        {
            // Passes the interface's properties into the positional overload; IsGroup is passed as
            // isGroup.
            AddUpdateCategory(category.ResourceName, category.ParentName, category.CodeName, category.DisplayName, category.OrderAfter, category.IsGroup);
        }

        internal static void AddUpdateSetting(IToolkitSettingsKey settingsKey)
        {
            AddUpdateSetting(settingsKey.ResourceName, settingsKey.CodeName, settingsKey.CategoryName, settingsKey.DisplayName, settingsKey.Description, settingsKey.Type, settingsKey.IsGlobal, settingsKey.IsHidden, settingsKey.Order, settingsKey.OrderAfter, settingsKey.ExplanationText, settingsKey.DefaultValue);
        }


        /// <summary>
        /// Adds or Updates a setting
        /// </summary>
        /// <param name="resourceName"></param>
        /// <param name="name"></param>
        /// <param name="groupName"></param>
        /// <param name="display"></param>
        /// <param name="description"></param>
        /// <param name="type"></param>
        /// <param name="isGlobal"></param>
        /// <param name="isHidden"></param>
        /// <param name="order"></param>
        /// <param name="orderAfter"></param>
        /// <param name="explanationText"></param>
        /// <param name="defaultValue"></param>
        public static void AddUpdateSetting(
            string resourceName,
            string name,
            string groupName,
            string display,
            string description,
            string type,
            bool isGlobal,
            bool isHidden = false,
            int order = -1,
            string orderAfter = null,
            string explanationText = "",
            string defaultValue = ""
            )
        {
            bool changes = false;

            // Check if parent category exists
            var group = GetCategory(groupName, resourceName);
            if (group == null)
            {
                EventLogProvider.LogEvent(EventLogEventType, KeyEventLogSource, $"Failed to create or update Toolkit for Kentico", "Group required for Settings Key was not found. Group was: " + groupName);
                return;
            }

            // Get or create the key
            var key = GetKey(name, group);
            var isNew = false;
            if (key == null)
            {
                key = new SettingsKeyInfo();
                // A new key starts with defaultValue as its current value. For an existing key
                // only KeyDefaultValue is updated, so a value an administrator has set is kept.
                key.KeyName = name;
                key.KeyValue = defaultValue;
                changes = true;
                isNew = true;
            }

            // Calculate the key order
            if (order == -1)
            {
                if (isNew)
                {
                    order = 1000;
                } 
                
                // Ordering after
                if (orderAfter != null)
                {
                    // Example: if the orderAfter key has KeyOrder 20, this key gets 21.
                    var after = GetKey(orderAfter, group);
                    if (after != null)
                    {
                        order = after.KeyOrder + 1;
                    }
                }
            }

            try
            {
                // Update changes              
                changes = SetIfChanged(key, nameof(key.KeyDisplayName), display) || changes;
                changes = SetIfChanged(key, nameof(key.KeyCategoryID), group.CategoryID) || changes;
                changes = SetIfChanged(key, nameof(key.KeyType), type) || changes;
                changes = SetIfChanged(key, nameof(key.KeyDescription), description) || changes;
                changes = SetIfChanged(key, nameof(key.KeyIsCustom), true) || changes;
                changes = SetIfChanged(key, nameof(key.KeyDefaultValue), defaultValue) || changes;
                changes = SetIfChanged(key, nameof(key.KeyIsGlobal), isGlobal) || changes;
                changes = SetIfChanged(key, nameof(key.KeyIsHidden), isHidden) || changes;
                changes = SetIfChanged(key, nameof(key.KeyExplanationText), explanationText) || changes;

                if (order != -1)
                {
                    changes = SetIfChanged(key, nameof(key.KeyOrder), order) || changes;
                }

                // Commit
                if (changes)
                {
                    // Saves only when at least one column changed, so re-running with the same
                    // arguments does not write.
                    SettingsKeyInfoProvider.SetSettingsKeyInfo(key);
                }
            }
            catch (Exception ex)
            {
                // The error is logged under the key source and not rethrown.
                EventLogProvider.LogException(KeyEventLogSource, ExceptionEventCode, ex);
            }
        }

        /// <summary>
        /// Removes a group category, which cascade deletes its related settings and group
        /// </summary>
        /// <param name="resourceName"></param>
        /// <param name="name"></param>
        public static void RemoveCategory(string resourceName, string name)
        {
            // Get the category
            var category = GetCategory(name, resourceName);

            // If its present in the DB, delete it. This will also cascade delete the children settings.
            if (category != null)
            {
                // If the name is shared and the resource cannot be resolved, the lookup returns
                // null and nothing is deleted.
                SettingsCategoryInfoProvider.DeleteSettingsCategoryInfo(category);
            }
        }

        /// <summary>
        /// Returns true only after writing. Values are compared by ToString, so a stored true and a
        /// new true match, and 5 matches "5". Null against a value, or a value against null, counts
        /// as a change.
        /// </summary>
        private static bool SetIfChanged<T>(T obj, string column, object value) where T : BaseInfo
        {
            if (obj.GetValue(column) == null && value == null)
            {
                return false;
            }
            else if (obj.GetValue(column) != null && value != null && obj.GetValue(column).ToString() == value.ToString())
            {
                return false;
            }
            else
            {
                obj.SetValue(column, value);
                return true;
            }
        }

        private static SettingsCategoryInfo GetCategory(string category, string resourceName)
        {
            ResourceInfo resource = null;
            // A null resource name skips the lookup, leaving duplicate category names unresolved.
            if (resourceName != null)
            {
                resource = ResourceInfoProvider.GetResourceInfo(resourceName);
            }

            return GetCategory(category, resource);
        }

        private static SettingsCategoryInfo GetCategory(string category, ResourceInfo resource)
        {
            // Finds every category with this code name across all resources. No match gives null,
            // and a single match is returned whatever its resource.
            var groups = SettingsCategoryInfoProvider.GetSettingsCategories().WhereEquals(SettingsCategoryInfo.TYPEINFO.CodeNameColumn, category).ToList();
            if (groups.Count <= 1)
            {
                return groups.FirstOrDefault();
            }

            // When there are duplicates, only a given resource can choose among them; without one
            // the result is null.
            if (resource != null)
            {
                return groups.FirstOrDefault(g => g.CategoryResourceID == resource.ResourceID);
            }
            return null;
        }

        private static SettingsKeyInfo GetKey(string key, SettingsCategoryInfo group)
        {
            // Same rule as for categories: one match is returned whatever its category, and
            // duplicates are settled only by the group's CategoryID.
            var keys = SettingsKeyInfoProvider.GetSettingsKeys().WhereEquals(SettingsKeyInfo.TYPEINFO.CodeNameColumn, key).ToList();
            if (keys.Count <= 1)
            {
                return keys.FirstOrDefault();
            }

            if (group != null)
            {
                return keys.FirstOrDefault(k => k.KeyCategoryID == group.CategoryID);
            }
            return null;
        }
    }
}
