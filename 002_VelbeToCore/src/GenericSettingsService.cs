/*
 * Forwards reads and writes of CMS settings keys to the settings provider, passing the optional
 * site identifier through unchanged; the class holds no state, so its calls need no set order.
 */
using CMS.DataEngine;
using CMS.Helpers;
using System.Web;

namespace VelbeTo.Core
{
    public class GenericSettingsService: IGenericSettingsService
    {
        public GenericSettingsService()
        {
            
        }

        public bool GetBoolValue(string keyName, SiteInfoIdentifier siteIdentifier = null)
        {
            return SettingsKeyInfoProvider.GetBoolValue(keyName, siteIdentifier);
        }

        public string GetValue(string keyName, SiteInfoIdentifier siteIdentifier = null)
        {
            // String reads go through VersionSpecificHelper, not the provider that the other two
            // methods call directly.
            return VersionSpecificHelper.SettingsKeyGetValue(keyName, siteIdentifier);
        }

        public void SetValue(string keyName, object value, SiteInfoIdentifier siteIdentifier = null)
        {
            SettingsKeyInfoProvider.SetValue(keyName, siteIdentifier, value, false);
        }
    }
}
