// Stand-in for Kentico CMS (CMS.LicenseProvider, CMS.IO): the host's own licence key of the current site's
// domain, read from the store's "cms.licensekey" objects; file helpers over System.IO.
using System.Linq;
using CMS.DataEngine;

namespace CMS.LicenseProvider
{
    public partial class LicenseKeyInfo : AbstractInfo<LicenseKeyInfo>
    {
        public const string OBJECT_TYPE = "cms.licensekey";
        public static ObjectTypeInfo TYPEINFO = new ObjectTypeInfo(OBJECT_TYPE, "CMS.LicenseKey", "LicenseKeyID", "LicenseDomain", "LicenseDomain");

        public LicenseKeyInfo() : base(TYPEINFO) { }

        public string Domain => GetStringValue("LicenseDomain", string.Empty);
        public string Key => GetStringValue("LicenseKey", string.Empty);
        public string Edition => GetStringValue("LicenseEdition", string.Empty);
    }

    public partial class LicenseKeyInfoProvider : AbstractInfoProvider<LicenseKeyInfo, LicenseKeyInfoProvider>
    {
        /// <summary>The licence key of the domain, or null.</summary>
        public static LicenseKeyInfo GetLicenseKeyInfo(string domain) => ProviderObject.GetInfoByCodeName(domain);
    }

    public static partial class LicenseContext
    {
        /// <summary>The key of the current site's domain, else the first key.</summary>
        public static LicenseKeyInfo CurrentLicenseInfo
        {
            get
            {
                var keys = InfoStore.All(LicenseKeyInfo.OBJECT_TYPE).OfType<LicenseKeyInfo>().ToList();
                string domain = CMS.SiteProvider.SiteContext.CurrentSite?.DomainName;
                return keys.FirstOrDefault(k => k.Domain == domain) ?? keys.FirstOrDefault();
            }
        }
    }
}

namespace CMS.IO
{
    public static partial class Directory
    {
        public static System.IO.DirectoryInfo CreateDirectory(string path) => System.IO.Directory.CreateDirectory(path);
    }

    public static partial class File
    {
        public static void Copy(string source, string target, bool overwrite) => System.IO.File.Copy(source, target, overwrite);
    }
}
