namespace VelbeTo.Core.Utilities
{
    /// <summary>
    /// Values of the running CMS that the import settings fill in.
    /// </summary>
    public static class ConfigurationSettings
    {
        /// <summary>The CMS version as major.minor (such as "12.0"), the {1} of a package path.</summary>
        public static string KenticoVersion => VersionSpecificHelper.GetKenticoVersion();
    }
}
