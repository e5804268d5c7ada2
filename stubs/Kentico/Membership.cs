// Stand-in for Kentico CMS (CMS.Membership, CMS.SiteProvider, CMS.Modules): users, sites and resources
// (modules) as objects of the store.
using System;
using System.Linq;
using System.Web;
using CMS.Base;
using CMS.DataEngine;

namespace CMS.Membership
{
    public enum UserPrivilegeLevelEnum { None = 0, Editor = 1, Admin = 2, GlobalAdmin = 3 }

    public partial class UserInfo : AbstractInfo<UserInfo>, IUserInfo
    {
        public const string OBJECT_TYPE = "cms.user";
        public static ObjectTypeInfo TYPEINFO = new ObjectTypeInfo(OBJECT_TYPE, "CMS.User", "UserID", "UserName", "FullName", "UserGUID", "UserLastModified");

        public UserInfo() : base(TYPEINFO) { }

        public int UserID { get => GetIntegerValue(nameof(UserID), 0); set => SetValue(nameof(UserID), value); }
        public string UserName { get => GetStringValue(nameof(UserName), string.Empty); set => SetValue(nameof(UserName), value); }
        public string FullName { get => GetStringValue(nameof(FullName), string.Empty); set => SetValue(nameof(FullName), value); }
        public string Email { get => GetStringValue(nameof(Email), string.Empty); set => SetValue(nameof(Email), value); }
        public bool Enabled { get => GetBooleanValue("UserEnabled", true); set => SetValue("UserEnabled", value); }
        public UserPrivilegeLevelEnum SiteIndependentPrivilegeLevel
        {
            get => (UserPrivilegeLevelEnum)GetIntegerValue("UserPrivilegeLevel", 0);
            set => SetValue("UserPrivilegeLevel", (int)value);
        }
        public bool UserIsGlobalAdministrator => SiteIndependentPrivilegeLevel == UserPrivilegeLevelEnum.GlobalAdmin;
        public bool IsGlobalAdministrator => UserIsGlobalAdministrator;
        /// <summary>
        /// The siteName argument is ignored and only the site-independent level is compared,
        /// whereas Kentico takes the given site into account for site-level privileges.
        /// </summary>
        public bool CheckPrivilegeLevel(UserPrivilegeLevelEnum level, string siteName = null) => SiteIndependentPrivilegeLevel >= level;
    }

    public partial class UserInfoProvider : AbstractInfoProvider<UserInfo, UserInfoProvider>
    {
        public static ObjectQuery<UserInfo> GetUsers() => ProviderObject.GetObjectQuery();
        public static UserInfo GetUserInfo(int userId) => ProviderObject.GetInfoById(userId);
        public static UserInfo GetUserInfo(string userName) => ProviderObject.GetInfoByCodeName(userName);
        public static UserInfo GetFullUserInfo(int userId) => ProviderObject.GetInfoById(userId);
        public static void SetUserInfo(UserInfo user) => ProviderObject.SetInfo(user);
    }

    public static partial class MembershipContext
    {
        /// <summary>The signed-in user: the forms-authentication name of the request, else the appSetting "CMSStandInUser".</summary>
        public static UserInfo AuthenticatedUser
        {
            get
            {
                string name = HttpContext.Current?.User?.Identity?.IsAuthenticated == true
                    ? HttpContext.Current.User.Identity.Name
                    : SettingsHelper.AppSettings["CMSStandInUser"];
                // When no name is found, this stub returns null. Kentico returns the public
                // (anonymous) user for a visitor who is not signed in.
                return string.IsNullOrEmpty(name) ? null : UserInfoProvider.GetUserInfo(name);
            }
        }
    }
}

namespace CMS.SiteProvider
{
    public partial class SiteInfo : AbstractInfo<SiteInfo>
    {
        public const string OBJECT_TYPE = "cms.site";
        public static ObjectTypeInfo TYPEINFO = new ObjectTypeInfo(OBJECT_TYPE, "CMS.Site", "SiteID", "SiteName", "SiteDisplayName", "SiteGUID", "SiteLastModified");

        public SiteInfo() : base(TYPEINFO) { }

        public int SiteID { get => GetIntegerValue(nameof(SiteID), 0); set => SetValue(nameof(SiteID), value); }
        public string SiteName { get => GetStringValue(nameof(SiteName), string.Empty); set => SetValue(nameof(SiteName), value); }
        public string DisplayName { get => GetStringValue("SiteDisplayName", string.Empty); set => SetValue("SiteDisplayName", value); }
        public string DomainName { get => GetStringValue("SiteDomainName", string.Empty); set => SetValue("SiteDomainName", value); }
        public Guid SiteGUID { get => GetGuidValue(nameof(SiteGUID), Guid.Empty); set => SetValue(nameof(SiteGUID), value); }
        public string SitePresentationURL { get => GetStringValue(nameof(SitePresentationURL), string.Empty); set => SetValue(nameof(SitePresentationURL), value); }
    }

    public partial class SiteInfoProvider : AbstractInfoProvider<SiteInfo, SiteInfoProvider>
    {
        public static ObjectQuery<SiteInfo> GetSites() => ProviderObject.GetObjectQuery();
        public static SiteInfo GetSiteInfo(int siteId) => ProviderObject.GetInfoById(siteId);
        public static SiteInfo GetSiteInfo(string siteName) => ProviderObject.GetInfoByCodeName(siteName);
        public static SiteInfo GetSiteInfoByGUID(Guid guid) => ProviderObject.GetInfoByGuid(guid);
        public static void SetSiteInfo(SiteInfo site) => ProviderObject.SetInfo(site);
    }

    /// <summary>The current site: the appSetting "CMSStandInSite", else the first site of the store.</summary>
    public static partial class SiteContext
    {
        public static SiteInfo CurrentSite
        {
            get
            {
                // Kentico resolves the current site from the domain of the request. This stub
                // never looks at the request.
                string name = SettingsHelper.AppSettings["CMSStandInSite"];
                return (string.IsNullOrEmpty(name) ? null : SiteInfoProvider.GetSiteInfo(name)) ?? SiteInfoProvider.GetSites().Items().FirstOrDefault();
            }
        }

        public static int CurrentSiteID => CurrentSite?.SiteID ?? 0;
        public static string CurrentSiteName => CurrentSite?.SiteName ?? string.Empty;
    }
}

namespace CMS.Modules
{
    public partial class ResourceInfo : AbstractInfo<ResourceInfo>
    {
        public const string OBJECT_TYPE = "cms.resource";
        public static ObjectTypeInfo TYPEINFO = new ObjectTypeInfo(OBJECT_TYPE, "CMS.Resource", "ResourceID", "ResourceName", "ResourceDisplayName", "ResourceGUID", "ResourceLastModified");

        public ResourceInfo() : base(TYPEINFO) { }

        public int ResourceID { get => GetIntegerValue(nameof(ResourceID), 0); set => SetValue(nameof(ResourceID), value); }
        public string ResourceName { get => GetStringValue(nameof(ResourceName), string.Empty); set => SetValue(nameof(ResourceName), value); }
        public string ResourceDisplayName { get => GetStringValue(nameof(ResourceDisplayName), string.Empty); set => SetValue(nameof(ResourceDisplayName), value); }
        public string ResourceVersion { get => GetStringValue(nameof(ResourceVersion), string.Empty); set => SetValue(nameof(ResourceVersion), value); }
        public bool ResourceIsInDevelopment { get => GetBooleanValue(nameof(ResourceIsInDevelopment), false); set => SetValue(nameof(ResourceIsInDevelopment), value); }
    }

    public partial class ResourceInfoProvider : AbstractInfoProvider<ResourceInfo, ResourceInfoProvider>
    {
        public static ObjectQuery<ResourceInfo> GetResources() => ProviderObject.GetObjectQuery();
        public static ResourceInfo GetResourceInfo(int resourceId) => ProviderObject.GetInfoById(resourceId);
        public static ResourceInfo GetResourceInfo(string resourceName) => ProviderObject.GetInfoByCodeName(resourceName);
        public static void SetResourceInfo(ResourceInfo resource) => ProviderObject.SetInfo(resource);

        /// <summary>A resource is available when it is in the store.</summary>
        public static bool IsResourceAvailable(int resourceId) => ProviderObject.GetInfoById(resourceId) != null;
    }
}

namespace CMS.DataEngine
{
    public static partial class PredefinedObjectType
    {
        public const string USER = "cms.user";
        public const string SITE = "cms.site";
        public const string RESOURCE = "cms.resource";
        public const string DOCUMENT = "cms.document";
    }
}

namespace CMS.Membership
{
    public static partial class AuthenticationHelper
    {
        /// <summary>True when the store has an enabled user of that name whose "UserPassword" equals the password.</summary>
        public static bool CheckCredentials(string userName, string password)
        {
            UserInfo user = string.IsNullOrEmpty(userName) ? null : UserInfoProvider.GetUserInfo(userName);
            // The stored column is compared with the given password as plain text. Kentico checks
            // the password against the user's stored password format, which is usually a hash.
            return user != null && user.Enabled && user.GetStringValue("UserPassword", null) == password;
        }

        /// <summary>The user for these credentials, or null.</summary>
        public static UserInfo AuthenticateUser(string userName, string password, string siteName, bool login = true) =>
            CheckCredentials(userName, password) ? UserInfoProvider.GetUserInfo(userName) : null;
    }
}
