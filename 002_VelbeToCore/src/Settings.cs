/*
 * Holds the toolkit's fixed switches and manages its settings in the CMS: a custom settings
 * category with a general group, a serial number key and a license key. EnsureCustomSettingsExist
 * creates whichever of these is missing, at most once per cache period. SetLicense calls it before
 * writing so the license key exists first. The getters read the stored values for the current
 * site, blanking the API key and serial number when they carry the invalid-key marker, and
 * stripping spaces from the license.
 */
using System;
using System.Linq;

using CMS.DataEngine;
using CMS.Helpers;
using CMS.SiteProvider;
using CMS.Modules;
using System.Text.RegularExpressions;

namespace VelbeTo.Core
{
    public static class Settings
    {
        /// <summary>
        /// As constants, these switches are compiled into callers in other assemblies, so changing
        /// one requires rebuilding those assemblies too.
        /// </summary>
        public const bool DEBUG_MODE = false;

        public const bool UseCompression = true;
        public const bool UseEncryption = true;
        public const string VelbeToMemberSiteLoginUrl = "https://members.example/login";

        /// <summary>
        /// Cache key under which EnsureCustomSettingsExist records that its checks have run.
        /// </summary>
        private const string SettingsCacheKey = "SETTINGS_CACHE_KEY";
        private const string ResourceName = ToolkitConstants.BS_TOOLS_MODULE;
        private const string ParentCategoryName = Constants.SettingsKeys.CategoryCmsSettings;
        private const string CategoryDisplayName = "Toolkit for Kentico";
        private const string CategoryName = Constants.SettingsKeys.CategoryGarrenorToolsGeneral;
        private const string ResourceIdColumn = "ResourceID";
        private const string GroupCategoryDisplayName = "General";
        private const string GroupCategoryName = Constants.SettingsKeys.CategoryGarrenorToolsGeneralGeneral;
        private const string SerialNumberKeyName = Constants.SettingsKeys.SerialNumber;
        private const string SerialNumberKeyDisplayName = "Serial number";
        private const string SerialNumberKeyDescription = "The serial number of your toolkit subscription.";
        private const string KeyExplanationColumn = "KeyExplanationText";
        private const string SerialNumberKeyExplanation = "Enter it on the toolkit's settings page, with your API secret.";
        private const string KeyTypeName = FormFieldDataTypeEnum.TEXT;
        private const string ApiKeyKeyName = "API_KEY_KEY_NAME";
        private const string LicenseKeyName = Constants.SettingsKeys.License;
        private const string LicenseKeyDisplayName = "License";
        private const string LicenseKeyDescription = "The subscription information last received from the vendor's service.";
        private const string LicenseKeyEditingControlPath = "LICENSE_KEY_EDITING_CONTROL_PATH";
        private const string InvalidKeyMarker = "INVALID_KEY_MARKER";
        private const string LicenseCleanupPattern = "LICENSE_CLEANUP_PATTERN";
        private const string LicenseCleanupReplacement = "LICENSE_CLEANUP_REPLACEMENT";

        /// <summary>
        /// Creates missing settings in order: the category under the parent category, then its
        /// group, then the serial number key and the license key inside the group. The work runs
        /// inside a cached section held for 60 minutes, so repeated calls within that time skip the
        /// database checks; keys deleted in the meantime are recreated only after the cache
        /// expires. Existing items are left unchanged, so the method can be called repeatedly.
        /// </summary>
        public static void EnsureCustomSettingsExist()
        {
            bool settingsEnsured = false;
            using (var regSection = new CachedSection<bool>(ref settingsEnsured, 60, true, null, SettingsCacheKey))
            {
                if (regSection.LoadData)
                {
                    SettingsCategoryInfo baseSettingsCategory = Settings.GetSettingsCategory();
                    // The group category is created only together with the base category. If the
                    // base exists but its group does not, the group lookups below return null and
                    // no keys are added.
                    if (baseSettingsCategory == null)
                    {
                        ResourceInfo settingsResourceInfo = ResourceInfoProvider.GetResourceInfo(ResourceName);
                        baseSettingsCategory = new SettingsCategoryInfo();
                        SettingsCategoryInfo parentCategory = SettingsCategoryInfoProvider.GetSettingsCategoryInfoByName(ParentCategoryName);
                        baseSettingsCategory.CategoryDisplayName = CategoryDisplayName;
                        baseSettingsCategory.CategoryName = CategoryName;
                        baseSettingsCategory.CategoryOrder = 1000;
                        baseSettingsCategory.CategoryParentID = parentCategory.CategoryID;
                        baseSettingsCategory.CategoryIsGroup = false;
                        baseSettingsCategory.CategoryIsCustom = true;
                        // The category's resource id is read from the module's resource record,
                        // defaulting to 0 when the column has no value.
                        baseSettingsCategory.CategoryResourceID = settingsResourceInfo.GetIntegerValue(ResourceIdColumn, 0);
                        SettingsCategoryInfoProvider.SetSettingsCategoryInfo(baseSettingsCategory);
                        // The group is saved after the base category so that
                        // baseSettingsCategory.CategoryID already holds the new id the group must
                        // point to.
                        SettingsCategoryInfoProvider.SetSettingsCategoryInfo(new SettingsCategoryInfo()
                        {
                            CategoryDisplayName = GroupCategoryDisplayName,
                            CategoryName = GroupCategoryName,
                            CategoryOrder = 0,
                            CategoryParentID = baseSettingsCategory.CategoryID,
                            CategoryIsGroup = true,
                            CategoryIsCustom = true,
                            CategoryResourceID = settingsResourceInfo.GetIntegerValue(ResourceIdColumn, 0)
                        });
                    }
                    if (baseSettingsCategory != null)
                    {
                        if (SettingsKeyInfoProvider.GetSettingsKeyInfo(SerialNumberKeyName) == null)
                        {
                            SettingsCategoryInfo baseSettingsGroupCategory = Settings.GetSettingsGroupCategory();
                            if (baseSettingsGroupCategory != null)
                            {
                                SettingsKeyInfo settingsKeyInfo = new SettingsKeyInfo()
                                {
                                    KeyDisplayName = SerialNumberKeyDisplayName,
                                    KeyName = SerialNumberKeyName,
                                    KeyDescription = SerialNumberKeyDescription
                                };
                                settingsKeyInfo.SetValue(KeyExplanationColumn, SerialNumberKeyExplanation);
                                settingsKeyInfo.KeyType = KeyTypeName;
                                settingsKeyInfo.KeyCategoryID = baseSettingsGroupCategory.CategoryID;
                                // The new serial number key takes over the value of the older API
                                // key setting, and that old key is deleted just after, so the
                                // value moves to the new key once.
                                settingsKeyInfo.KeyValue = Settings.GetApiKey();
                                settingsKeyInfo.KeyDefaultValue = null;
                                settingsKeyInfo.KeyIsGlobal = true;
                                settingsKeyInfo.KeyOrder = 0;
                                SettingsKeyInfoProvider.SetSettingsKeyInfo(settingsKeyInfo);
                                SettingsKeyInfo oldKey = SettingsKeyInfoProvider.GetSettingsKeyInfo(ApiKeyKeyName);
                                if (oldKey != null)
                                {
                                    SettingsKeyInfoProvider.DeleteSettingsKeyInfo(oldKey);
                                }
                            }
                        }
                        if (SettingsKeyInfoProvider.GetSettingsKeyInfo(LicenseKeyName) == null)
                        {
                            SettingsCategoryInfo baseSettingsGroupCategory = Settings.GetSettingsGroupCategory();
                            if (baseSettingsGroupCategory != null)
                            {
                                // The license key gets its own editing control and starts empty;
                                // SetLicense writes its value later.
                                SettingsKeyInfo settingsKeyInfo = new SettingsKeyInfo()
                                {
                                    KeyDisplayName = LicenseKeyDisplayName,
                                    KeyName = LicenseKeyName,
                                    KeyDescription = LicenseKeyDescription
                                };
                                settingsKeyInfo.SetValue(KeyExplanationColumn, LicenseKeyDescription);
                                settingsKeyInfo.KeyType = KeyTypeName;
                                settingsKeyInfo.KeyEditingControlPath = LicenseKeyEditingControlPath;
                                settingsKeyInfo.KeyCategoryID = baseSettingsGroupCategory.CategoryID;
                                settingsKeyInfo.KeyValue = null;
                                settingsKeyInfo.KeyDefaultValue = null;
                                settingsKeyInfo.KeyIsGlobal = true;
                                // KeyValue ends as an empty string, overriding the null assigned
                                // above.
                                settingsKeyInfo.KeyValue = string.Empty;
                                settingsKeyInfo.KeyOrder = 1;
                                SettingsKeyInfoProvider.SetSettingsKeyInfo(settingsKeyInfo);
                            }
                        }
                    }
                    // Recorded in the cache even when the group category was missing and no key
                    // was made.
                    regSection.Data = true;
                }
            }
        }

        public static SettingsCategoryInfo GetSettingsCategory()
        {
            return SettingsCategoryInfoProvider.GetSettingsCategoryInfoByName(CategoryName);
        }

        public static SettingsCategoryInfo GetSettingsGroupCategory()
        {
            return SettingsCategoryInfoProvider.GetSettingsCategoryInfoByName(GroupCategoryName);
        }

        /// <summary>
        /// Reads the older API key setting for the current site; a value containing
        /// InvalidKeyMarker is treated as no key and comes back empty.
        /// </summary>
        public static string GetApiKey()
        {
            string key = KenticoVersionHelper.SettingsHelper.GetValue(ApiKeyKeyName, SiteContext.CurrentSiteName);
            if (key.Contains(InvalidKeyMarker))
            {
                key = string.Empty;
            }
            return key;
        }

        public static string GetSerialNumber()
        {
            // The settings form stores the serial number encrypted (Loadables/SettingsKeys/SerialNumber)
            string key = Utilities.SettingsUtility.GetEncryptedSettingKey(SerialNumberKeyName, SiteContext.CurrentSiteName);
            // Same marker check as in GetApiKey, applied to the value the settings utility
            // returns.
            if (key.Contains(InvalidKeyMarker))
            {
                key = string.Empty;
            }
            return key;
        }

        public static int GetSubscriptionCompareSites()
        {
            GetLicense();

            return 5;
        }

        public static string GetLicense()
        {
            // Every space is removed from the stored value, wherever it occurs.
            return KenticoVersionHelper.SettingsHelper.GetValue(LicenseKeyName, SiteContext.CurrentSiteName).Replace(" ", string.Empty);
        }

        public static void SetLicense(string encryptedJsonData)
        {
            // The key is made in its category before its first value is written.
            EnsureCustomSettingsExist();
            // LicenseCleanupPattern is applied as a regular expression to the whole text before it
            // is stored.
            encryptedJsonData = Regex.Replace(encryptedJsonData, LicenseCleanupPattern, LicenseCleanupReplacement);
            KenticoVersionHelper.SettingsHelper.SetValue(LicenseKeyName, encryptedJsonData, null);
        }
    }
}
