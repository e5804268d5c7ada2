/*
 * Defines a Kentico settings key that can install itself and read or write its value, optionally
 * for one site. SettingsUtility.AddUpdateSetting copies these properties onto the stored key.
 */
using CMS.SiteProvider;

namespace VelbeTo.Core.Abstractions
{
    /// <summary>
    /// An abstraction for creating a setting key in Kentico
    /// </summary>
    public interface IToolkitSettingsKey : IExtensionInstallable
    {
        string ResourceName { get; set; }

        string CodeName { get; set; }

        string DefaultValue { get; set; }

        string DisplayName { get; set; }
      
        string Description { get; set; }
        
        /// <summary>
        /// AddUpdateSetting treats -1 as no explicit order. A new key then gets 1000, or one past
        /// the OrderAfter key's order; an existing key changes order only through OrderAfter.
        /// </summary>
        int Order { get; set; }
        
        string Type { get; set; }
        
        bool IsEncrypted { get; set; }
        
        string CategoryName { get; set; }
        
        bool IsGlobal { get; set; }
        
        string OrderAfter { get; set; }
        
        string ExplanationText { get; set; }
        
        bool IsHidden { get; set; }
        
        string Get(SiteInfo site = null);
        
        void Set(string value, SiteInfo site = null);
    }
}
