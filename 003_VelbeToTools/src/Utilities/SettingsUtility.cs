/*
 * Creates or updates custom settings categories, groups and keys in the CMS settings tables, and
 * deletes categories. The add/update methods find the existing object by name, narrowing by
 * resource or category when several share the name, and create a new one when none is found. Each
 * wanted value goes through Assign, and the object is saved only if Assign reported a change. A
 * missing resource or parent is logged to the event log and the method returns without saving.
 * Exceptions during assignment or saving are logged, not rethrown.
 */
using CMS;
using CMS.DataEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelbeTo.Tools.Utilities
{
    public static class SettingsUtility
    {
        /// <summary>
        /// A group is stored as a category whose CategoryIsGroup flag is true.
        /// </summary>
        public static void AddUpdateGroup(string resourceName, string parentName, string name, string display, string orderAfter = null)
        {
            AddUpdateCategory(resourceName, parentName, name, display, orderAfter, true);
        }

        public static void AddUpdateCategory(string resourceName, string parentName, string name, string display, string orderAfter = null, bool isGroup = false)
        {
            var somethingSet = false;

            var resourceObject = CMS.Modules.ResourceInfoProvider.GetResourceInfo(resourceName);
            if (resourceObject == null)
            {
                CMS.EventLog.EventLogProvider.LogEvent("E", nameof(AddUpdateCategory), "RESOURCENOTFOUND", $"Nothing found for resource {resourceName}");
                return;
            }

            // The parent is looked up without a resource filter. If several categories share
            // parentName, the lookup returns null and the method stops here.
            var parentSettingsCategory = GetSettingsCategory(parentName, (CMS.Modules.ResourceInfo)null);
            if (parentSettingsCategory == null)
            {
                CMS.EventLog.EventLogProvider.LogEvent("E", nameof(AddUpdateCategory), "PARENTNOTFOUND", $"Nothing found for parent group {parentName}");
                return;
            }

            // -1 means CategoryOrder is left untouched. A new category gets 1000 unless orderAfter
            // resolves.
            int order = -1;

            var defaultSettingsCategoryForResource = GetSettingsCategory(name, resourceObject);
            if (defaultSettingsCategoryForResource == null)
            {
                CMS.EventLog.EventLogProvider.LogEvent("I", nameof(AddUpdateCategory), "CATEGORYNOTFOUND", $"Nothing found for resource {resourceName}, creating settings category {name}");
                defaultSettingsCategoryForResource = new SettingsCategoryInfo();
                order = 1000;
                // CategoryName is set only on creation, since an existing category was found by
                // that name.
                Assign(defaultSettingsCategoryForResource, nameof(SettingsCategoryInfo.CategoryName), name);
                somethingSet = true;
            }

            if (orderAfter != null)
            {
                // If orderAfter names a category with order 5, this category gets 6. That
                // overrides the 1000 given to a new category and also moves an existing one.
                var orderAfterObj = GetSettingsCategory(orderAfter, (CMS.Modules.ResourceInfo)null);
                if (orderAfterObj != null)
                {
                    order = orderAfterObj.CategoryOrder + 1;
                }
            }

            try
            {
                // Assign comes first in each "||" so that it always runs. Written the other way
                // round, short-circuiting would skip every assignment once somethingSet became
                // true.
                somethingSet = Assign(defaultSettingsCategoryForResource, nameof(SettingsCategoryInfo.CategoryDisplayName), display) || somethingSet;
                somethingSet = Assign(defaultSettingsCategoryForResource, nameof(SettingsCategoryInfo.CategoryParentID), parentSettingsCategory.CategoryID) || somethingSet;
                somethingSet = Assign(defaultSettingsCategoryForResource, nameof(SettingsCategoryInfo.CategoryIsGroup), isGroup) || somethingSet;
                somethingSet = Assign(defaultSettingsCategoryForResource, nameof(SettingsCategoryInfo.CategoryIsCustom), true) || somethingSet;
                if (order != -1)
                {
                    somethingSet = Assign(defaultSettingsCategoryForResource, nameof(SettingsCategoryInfo.CategoryOrder), order) || somethingSet;
                }
                // GetIntegerValue falls back to 0 when the resource has no ResourceID value.
                somethingSet = Assign(defaultSettingsCategoryForResource, nameof(SettingsCategoryInfo.CategoryResourceID), resourceObject.GetIntegerValue(nameof(CMS.Modules.ResourceInfo.ResourceID), 0)) || somethingSet;
                // Saving only on change means running the method again with the same values writes
                // nothing.
                if (somethingSet)
                {
                    CMS.DataEngine.SettingsCategoryInfoProvider.SetSettingsCategoryInfo(defaultSettingsCategoryForResource);
                }
            }
            catch (Exception ex)
            {
                CMS.EventLog.EventLogProvider.LogException(nameof(AddUpdateCategory), "EXCEPTION", ex);
            }
        }

        /// <summary>
        /// The parent group is found by name within resourceName. An order other than -1 is used as
        /// given, and -1 means the order is worked out below.
        /// </summary>
        public static void AddUpdateSetting(string resourceName, string name, string groupName, string display, string description, string type, bool isGlobal, bool isHidden = false, int order = -1, string orderAfter = null, string explanationText = "", string defaultValue = "")
        {
            var somethingSet = false;

            var parentSettingsCategory = GetSettingsCategory(groupName, resourceName);
            if (parentSettingsCategory == null)
            {
                CMS.EventLog.EventLogProvider.LogEvent("E", nameof(AddUpdateSetting), "PARENTNOTFOUND", $"Nothing found for settings group {groupName}");
                return;
            }

            var defaultSetting = GetSettingsKeyInfo(name, parentSettingsCategory);
            var createdNew = false;
            if (defaultSetting == null)
            {
                CMS.EventLog.EventLogProvider.LogEvent("I", nameof(AddUpdateSetting), "KEYNOTFOUND", $"Nothing found for resource {resourceName}, creating settings key {name}");
                defaultSetting = new SettingsKeyInfo();
                defaultSetting.KeyName = name;
                defaultSetting.KeyValue = defaultValue;
                somethingSet = true;
                createdNew = true;
            }

            // When no order is given, a new key gets 1000. If orderAfter names a key in the same
            // category, the key gets that key's order plus one. An existing key with neither keeps
            // its current order.
            if (order == -1)
            {
                if (createdNew)
                {
                    order = 1000;
                }
                if (orderAfter != null)
                {
                    var orderAfterObj = GetSettingsKeyInfo(orderAfter, parentSettingsCategory);
                    if (orderAfterObj != null)
                    {
                        order = orderAfterObj.KeyOrder + 1;
                    }
                }
            }

            try
            {
                somethingSet = Assign(defaultSetting, nameof(SettingsKeyInfo.KeyDisplayName), display) || somethingSet;
                somethingSet = Assign(defaultSetting, nameof(SettingsKeyInfo.KeyCategoryID), parentSettingsCategory.CategoryID) || somethingSet;
                somethingSet = Assign(defaultSetting, nameof(SettingsKeyInfo.KeyType), type) || somethingSet;
                somethingSet = Assign(defaultSetting, nameof(SettingsKeyInfo.KeyDescription), description) || somethingSet;
                somethingSet = Assign(defaultSetting, nameof(SettingsKeyInfo.KeyIsCustom), true) || somethingSet;
                // KeyValue takes defaultValue only on a new key, so an existing key keeps its value.
                somethingSet = (createdNew && Assign(defaultSetting, nameof(SettingsKeyInfo.KeyValue), defaultValue)) || somethingSet;
                somethingSet = Assign(defaultSetting, nameof(SettingsKeyInfo.KeyIsGlobal), isGlobal) || somethingSet;
                somethingSet = Assign(defaultSetting, nameof(SettingsKeyInfo.KeyIsHidden), isHidden) || somethingSet;
                somethingSet = Assign(defaultSetting, nameof(SettingsKeyInfo.KeyExplanationText), explanationText) || somethingSet;
                if (order != -1)
                {
                    somethingSet = Assign(defaultSetting, nameof(SettingsKeyInfo.KeyOrder), order) || somethingSet;
                }
                if (somethingSet)
                {
                    CMS.DataEngine.SettingsKeyInfoProvider.SetSettingsKeyInfo(defaultSetting);
                }
            }
            catch (Exception ex)
            {
                CMS.EventLog.EventLogProvider.LogException(nameof(AddUpdateSetting), "EXCEPTION", ex);
            }
        }

        /// <summary>
        /// Does nothing when no category matches. It also does nothing when several match and none
        /// belongs to the resource.
        /// </summary>
        public static void RemoveCategory(string resourceName, string name)
        {
            var settingsCategory = GetSettingsCategory(name, resourceName);
            if (settingsCategory != null)
            {
                SettingsCategoryInfoProvider.DeleteSettingsCategoryInfo(settingsCategory);
            }
        }

        /// <summary>
        /// Values are compared through ToString, so an existing 5 and a new "5" count as equal and
        /// nothing is set. If both values are null, nothing is set either. A null existing value
        /// with a new "" is written and returns true.
        /// </summary>
        private static bool Assign<T>(T CMSSettingsFileObj, string CMSSettingsFileObjPropertyName, object Value) where T : BaseInfo
        {
            if (CMSSettingsFileObj.GetValue(CMSSettingsFileObjPropertyName) == null && Value == null)
            {
                return false;
            }
            if (CMSSettingsFileObj.GetValue(CMSSettingsFileObjPropertyName) != null && Value != null && CMSSettingsFileObj.GetValue(CMSSettingsFileObjPropertyName).ToString() == Value.ToString())
            {
                return false;
            }
            CMSSettingsFileObj.SetValue(CMSSettingsFileObjPropertyName, Value);
            return true;
        }

        /// <summary>
        /// A null resourceName means no resource filter, so only an unambiguous category name can
        /// be found.
        /// </summary>
        private static SettingsCategoryInfo GetSettingsCategory(string settingDisplayName, string resourceName)
        {
            CMS.Modules.ResourceInfo resourceObj = null;
            if (resourceName != null)
            {
                resourceObj = CMS.Modules.ResourceInfoProvider.GetResourceInfo(resourceName);
            }
            return GetSettingsCategory(settingDisplayName, resourceObj);
        }

        private static SettingsCategoryInfo GetSettingsCategory(string settingDisplayName, CMS.Modules.ResourceInfo resourceObj)
        {
            List<SettingsCategoryInfo> returnResult = SettingsCategoryInfoProvider.GetSettingsCategories().WhereEquals(nameof(SettingsCategoryInfo.CategoryName), settingDisplayName).ToList();

            // With zero or one match the result is returned as is, even if that single category
            // belongs to a different resource.
            if (returnResult.Count <= 1)
            {
                return returnResult.FirstOrDefault();
            }

            //bring back JUST the one we need
            if (resourceObj != null)
            {
                // With several matches, a resource is needed to pick one. Without a resource the
                // result is null.
                return returnResult.Where(e => e.CategoryResourceID == resourceObj.ResourceID).FirstOrDefault();
            }
            return null;
        }

        private static SettingsKeyInfo GetSettingsKeyInfo(string settingName, SettingsCategoryInfo settingsCategoryObj)
        {
            List<SettingsKeyInfo> returnResult = SettingsKeyInfoProvider.GetSettingsKeys().WhereEquals(nameof(SettingsKeyInfo.KeyName), settingName).ToList();

            // As with categories, a single match is returned without checking its category.
            if (returnResult.Count <= 1)
            {
                return returnResult.FirstOrDefault();
            }

            //bring back JUST the one we need
            if (settingsCategoryObj != null)
            {
                return returnResult.Where(e => e.KeyCategoryID == settingsCategoryObj.CategoryID).FirstOrDefault();
            }

            return null;
        }
    }
}
