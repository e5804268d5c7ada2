/*
 * Holds code names of Kentico settings categories and keys as constants. The compiler inlines
 * const values into callers, so a changed value takes effect only once those callers are rebuilt.
 */
namespace VelbeTo.Core.Constants
{
    /// <summary>
    /// Static keys used in Kentico Settings
    /// </summary>
    public static class SettingsKeys
    {
        public const string CategoryCmsSettings = "CMS.Settings";
        public const string CategoryGarrenorToolsGeneral = "VelbeToTools.General";
        public const string CategoryGarrenorToolsGeneralGeneral = "VelbeToTools.General.General";
        public const string SerialNumber = "VelbeToToolsSerialNumber";
        public const string License = "VelbeToToolsLicense";
        /// <summary>
        /// The code name decides which stored key is read or written, so renaming it points callers
        /// at a different or missing key.
        /// </summary>
        public const string ApiSecret = "GARRENORToolsApiSecret";
        public const string BearerToken = "GARRENORToolsBearerToken";
    }
}
