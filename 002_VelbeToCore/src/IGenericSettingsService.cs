/*
 * Contract for reading a setting as a bool or a string and for writing any value, each by key name
 * and an optional site identifier.
 */
using CMS.DataEngine;
using CMS.Helpers;

namespace VelbeTo.Core
{
    public interface IGenericSettingsService
    {
        bool GetBoolValue(string keyName, SiteInfoIdentifier siteIdentifier = null);

        string GetValue(string keyName, SiteInfoIdentifier siteIdentifier = null);

        void SetValue(string keyName, object value, SiteInfoIdentifier siteIdentifier = null);
    }
}
