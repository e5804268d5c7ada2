/*
 * Base for a settings key owned by an extension's module, describing its data type, category,
 * defaults and visibility. The static GetValue and SetValue build a fresh instance of the concrete
 * key type and call the virtual Get and Set on it. Get and Set use SettingsUtility's encrypted
 * methods when IsEncrypted is true, and KenticoVersionHelper.SettingsHelper otherwise. Install
 * registers the key definition through SettingsUtility.
 */
using VelbeTo.Core.Abstractions;
using VelbeTo.Core.Utilities;
using CMS.DataEngine;
using CMS.Helpers;
using CMS.Membership;
using CMS.SiteProvider;
using System;

namespace VelbeTo.Core.Models
{
    public abstract class ToolkitSettingsKey : IExtensionInstallable, IExtenstionLoadable, IToolkitSettingsKey
    {
        public ToolkitSettingsKey(IExtension extension)
        {
            ResourceName = extension.ModuleName;
        }

        public string ResourceName { get; set; }
        public string CodeName { get; set; }
        public string DefaultValue { get; set; } = string.Empty;
        public string DisplayName { get; set; }
        public string Description { get; set; } = string.Empty;
        public int Order { get; set; }
        public string Type { get; set; } = FormFieldDataTypeEnum.TEXT;
        public bool IsEncrypted { get; set; } = false;
        public string CategoryName { get; set; }
        public bool IsGlobal { get; set; } = true;
        public string OrderAfter { get; set; }
        public string ExplanationText { get; set; } = string.Empty;
        public bool IsHidden { get; set; } = true;

        /// <summary>
        /// The new() constraint lets the key's metadata come from a throwaway instance; for a
        /// global key the site argument is ignored and the global value is read.
        /// </summary>
        public static string GetValue<T>(SiteInfo site = null) where T: IToolkitSettingsKey, new()
        {
            T setting = new T();

            if (setting.IsGlobal)
                return setting.Get();
            return setting.Get(site);
        }

        public static void SetValue<T>(string value, SiteInfo site = null) where T : IToolkitSettingsKey, new()
        {
            T setting = new T();

            if (setting.IsGlobal)
            {
                setting.Set(value);
            }

            setting.Set(value, site);
        }

        public virtual string Get(SiteInfo site = null)
        {
            if (IsEncrypted)
            {
                // A null site becomes a null identifier, so a call without a site reads the global
                // value.
                return SettingsUtility.GetEncryptedSettingKey(CodeName, site == null ? null : (SiteInfoIdentifier)site.SiteID);
            }
            return KenticoVersionHelper.SettingsHelper.GetValue(CodeName, site == null ? null : (SiteInfoIdentifier)site.SiteID);
        }

        public virtual void Set(string value, SiteInfo site = null)
        {
            if (IsEncrypted)
            {
                SettingsUtility.SetEncryptedSettingKey(CodeName, value, site == null ? null : (SiteInfoIdentifier)site.SiteID);
                // Returning here keeps an encrypted value from also being stored as plain text by
                // the call below.
                return;
            }
            KenticoVersionHelper.SettingsHelper.SetValue(CodeName, value, site == null ? null : (SiteInfoIdentifier)site.SiteID);
        }

        public bool IsInstalled { get; set; }
        public void Install()
        {
            SettingsUtility.AddUpdateSetting(this);

            // The flag is set only after registration returns, so a failed write leaves
            // IsInstalled false.
            IsInstalled = true;
        }
    }
}
