// Stand-in for Kentico CMS (CMS.DataEngine settings): settings keys and categories kept in the object
// store. A key with a site ID overrides the global key of the same name for that site.
using System;
using System.Linq;
using CMS.SiteProvider;

namespace CMS.DataEngine
{
    public static partial class FormFieldDataTypeEnum
    {
        public const string TEXT = "text";
        public const string BOOLEAN = "boolean";
        public const string INTEGER = "integer";
        public const string LONGTEXT = "longtext";
    }

    /// <summary>Names a site by ID or code name; null means global.</summary>
    public partial class SiteInfoIdentifier
    {
        private readonly int id;
        private readonly string name;

        public SiteInfoIdentifier(int id) { this.id = id; }
        public SiteInfoIdentifier(string name) { this.name = name; }

        public int ObjectID => id > 0 ? id : (SiteInfoProvider.GetSiteInfo(name)?.SiteID ?? 0);
        public string ObjectCodeName => name ?? SiteInfoProvider.GetSiteInfo(id)?.SiteName;

        public static implicit operator SiteInfoIdentifier(int siteId) => siteId > 0 ? new SiteInfoIdentifier(siteId) : null;
        public static implicit operator SiteInfoIdentifier(string siteName) => string.IsNullOrEmpty(siteName) ? null : new SiteInfoIdentifier(siteName);
        public static implicit operator int(SiteInfoIdentifier site) => site?.ObjectID ?? 0;
    }

    public partial class SettingsKeyName
    {
        public SettingsKeyName(string keyName) { KeyName = keyName; }
        public string KeyName { get; }
        public static explicit operator SettingsKeyName(string keyName) => new SettingsKeyName(keyName);
        public override string ToString() => KeyName;
    }

    public partial class SettingsKeyInfo : AbstractInfo<SettingsKeyInfo>
    {
        public const string OBJECT_TYPE = "cms.settingskey";
        public static ObjectTypeInfo TYPEINFO = new ObjectTypeInfo(OBJECT_TYPE, "CMS.SettingsKey", "KeyID", "KeyName", "KeyDisplayName", "KeyGUID", "KeyLastModified", "SiteID", "KeyCategoryID", SettingsCategoryInfo.OBJECT_TYPE);

        public SettingsKeyInfo() : base(TYPEINFO) { }

        public int KeyID { get => GetIntegerValue(nameof(KeyID), 0); set => SetValue(nameof(KeyID), value); }
        public string KeyName { get => GetStringValue(nameof(KeyName), string.Empty); set => SetValue(nameof(KeyName), value); }
        public string KeyValue { get => GetStringValue(nameof(KeyValue), null); set => SetValue(nameof(KeyValue), value); }
        public string KeyDisplayName { get => GetStringValue(nameof(KeyDisplayName), string.Empty); set => SetValue(nameof(KeyDisplayName), value); }
        public string KeyDescription { get => GetStringValue(nameof(KeyDescription), string.Empty); set => SetValue(nameof(KeyDescription), value); }
        public string KeyType { get => GetStringValue(nameof(KeyType), FormFieldDataTypeEnum.TEXT); set => SetValue(nameof(KeyType), value); }
        public int KeyCategoryID { get => GetIntegerValue(nameof(KeyCategoryID), 0); set => SetValue(nameof(KeyCategoryID), value); }
        public string KeyDefaultValue { get => GetStringValue(nameof(KeyDefaultValue), null); set => SetValue(nameof(KeyDefaultValue), value); }
        public bool KeyIsGlobal { get => GetBooleanValue(nameof(KeyIsGlobal), false); set => SetValue(nameof(KeyIsGlobal), value); }
        public bool KeyIsHidden { get => GetBooleanValue(nameof(KeyIsHidden), false); set => SetValue(nameof(KeyIsHidden), value); }
        public bool KeyIsCustom { get => GetBooleanValue(nameof(KeyIsCustom), false); set => SetValue(nameof(KeyIsCustom), value); }
        public int KeyOrder { get => GetIntegerValue(nameof(KeyOrder), 0); set => SetValue(nameof(KeyOrder), value); }
        public string KeyExplanationText { get => GetStringValue(nameof(KeyExplanationText), string.Empty); set => SetValue(nameof(KeyExplanationText), value); }
        public string KeyEditingControlPath { get => GetStringValue(nameof(KeyEditingControlPath), string.Empty); set => SetValue(nameof(KeyEditingControlPath), value); }
        public int SiteID { get => GetIntegerValue(nameof(SiteID), 0); set => SetValue(nameof(SiteID), value > 0 ? (object)value : null); }
    }

    public partial class SettingsKeyInfoProvider : AbstractInfoProvider<SettingsKeyInfo, SettingsKeyInfoProvider>
    {
        private static SettingsKeyInfo Find(string keyName, int siteId) =>
            GetSettingsKeys().Items().FirstOrDefault(k => string.Equals(k.KeyName, keyName, StringComparison.OrdinalIgnoreCase) && k.SiteID == siteId);

        public static ObjectQuery<SettingsKeyInfo> GetSettingsKeys() => ProviderObject.GetObjectQuery();

        public static SettingsKeyInfo GetSettingsKeyInfo(string keyName, SiteInfoIdentifier site = null) => Find(keyName, site ?? 0);

        public static void SetSettingsKeyInfo(SettingsKeyInfo key) => ProviderObject.SetInfo(key);

        public static void DeleteSettingsKeyInfo(SettingsKeyInfo key) => ProviderObject.DeleteInfo(key);

        /// <summary>The key's value for the site, else its global value, else its default.</summary>
        public static string SettingsKeyGetValue(string keyName, SiteInfoIdentifier site)
        {
            // A site key whose KeyValue is null yields its own KeyDefaultValue here and not the
            // global key's value, unlike Kentico, where a site key left without a value inherits
            // the global value.
            SettingsKeyInfo key = (site != null ? Find(keyName, site) : null) ?? Find(keyName, 0);
            return key == null ? null : key.KeyValue ?? key.KeyDefaultValue;
        }

        /// <summary>
        /// keyName is matched as it stands, whereas Kentico's GetValue also accepts a
        /// "SiteName.KeyName" form that names the site in the key name; that form is not split
        /// here.
        /// </summary>
        public static string GetValue(string keyName, SiteInfoIdentifier site = null) => SettingsKeyGetValue(keyName, site);

        public static bool GetBoolValue(string keyName, SiteInfoIdentifier site = null) => CMS.Helpers.ValidationHelper.GetBoolean(SettingsKeyGetValue(keyName, site), false);

        public static int GetIntValue(string keyName, SiteInfoIdentifier site = null) => CMS.Helpers.ValidationHelper.GetInteger(SettingsKeyGetValue(keyName, site), 0);

        /// <summary>Writes the value; a site value of a key that exists only globally becomes a site copy of it.</summary>
        public static void SetValue(string keyName, SiteInfoIdentifier site, object value, bool logSynchronization = true)
        {
            // logSynchronization is not read in this stub, whereas in Kentico it decides whether
            // the changed key is logged as a staging task.
            int siteId = site ?? 0;
            SettingsKeyInfo key = Find(keyName, siteId);
            if (key == null)
            {
                SettingsKeyInfo global = Find(keyName, 0);
                key = global != null && siteId > 0 ? (SettingsKeyInfo)global.CloneValues() : new SettingsKeyInfo { KeyName = keyName };
                key.KeyID = 0;
                key.SiteID = siteId;
            }
            key.KeyValue = value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            ProviderObject.SetInfo(key);
        }

        public static void SetValue(string keyName, object value) => SetValue(keyName, null, value);
    }

    public partial class SettingsCategoryInfo : AbstractInfo<SettingsCategoryInfo>
    {
        public const string OBJECT_TYPE = "cms.settingscategory";
        public static ObjectTypeInfo TYPEINFO = new ObjectTypeInfo(OBJECT_TYPE, "CMS.SettingsCategory", "CategoryID", "CategoryName", "CategoryDisplayName", null, null, null, "CategoryParentID", OBJECT_TYPE) { ResourceIDColumn = "CategoryResourceID" };

        public SettingsCategoryInfo() : base(TYPEINFO) { }

        public int CategoryID { get => GetIntegerValue(nameof(CategoryID), 0); set => SetValue(nameof(CategoryID), value); }
        public string CategoryName { get => GetStringValue(nameof(CategoryName), string.Empty); set => SetValue(nameof(CategoryName), value); }
        public string CategoryDisplayName { get => GetStringValue(nameof(CategoryDisplayName), string.Empty); set => SetValue(nameof(CategoryDisplayName), value); }
        public int CategoryOrder { get => GetIntegerValue(nameof(CategoryOrder), 0); set => SetValue(nameof(CategoryOrder), value); }
        public int CategoryParentID { get => GetIntegerValue(nameof(CategoryParentID), 0); set => SetValue(nameof(CategoryParentID), value); }
        public bool CategoryIsGroup { get => GetBooleanValue(nameof(CategoryIsGroup), false); set => SetValue(nameof(CategoryIsGroup), value); }
        public bool CategoryIsCustom { get => GetBooleanValue(nameof(CategoryIsCustom), false); set => SetValue(nameof(CategoryIsCustom), value); }
        public int CategoryResourceID { get => GetIntegerValue(nameof(CategoryResourceID), 0); set => SetValue(nameof(CategoryResourceID), value); }
        public string CategoryIconPath { get => GetStringValue(nameof(CategoryIconPath), string.Empty); set => SetValue(nameof(CategoryIconPath), value); }
    }

    public partial class SettingsCategoryInfoProvider : AbstractInfoProvider<SettingsCategoryInfo, SettingsCategoryInfoProvider>
    {
        public static ObjectQuery<SettingsCategoryInfo> GetSettingsCategories() => ProviderObject.GetObjectQuery();
        public static SettingsCategoryInfo GetSettingsCategoryInfo(int id) => ProviderObject.GetInfoById(id);
        public static SettingsCategoryInfo GetSettingsCategoryInfoByName(string name) => ProviderObject.GetInfoByCodeName(name);
        public static void SetSettingsCategoryInfo(SettingsCategoryInfo category) => ProviderObject.SetInfo(category);
        public static void DeleteSettingsCategoryInfo(SettingsCategoryInfo category) => ProviderObject.DeleteInfo(category);
    }
}
