namespace VelbeTo.Core.Abstractions
{
    /// <summary>
    /// An abstraction for creating a setting category or group in Kentico
    /// </summary>
    public interface IToolkitSettingsCategory : IExtensionInstallable
    {
        /// <summary>
        /// Resource, parent and OrderAfter are resolved by code name when the category is
        /// installed.
        /// </summary>
        string ResourceName { get; set; }

        string CodeName { get; set; }

        string DisplayName { get; set; }

        bool IsGroup { get; set; }

        /// <summary>
        /// Not passed on by AddUpdateCategory, which always marks categories as custom.
        /// </summary>
        bool IsCustom { get; set; }

        string ParentName { get; set; }

        string OrderAfter { get; set; }
    }
}
