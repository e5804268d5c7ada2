/*
 * Holds the module code name and the UI element code names that the settings page uses in its
 * UIElement attribute and in its per-element access check.
 */
namespace VelbeTo.Tools.Constants
{
    public static class ModuleConstants
    {
        public const string ModuleName = "BTK00Tools";
        
        public static class UIElementNames
        {
            public const string Extensions = "BelnoVel.Toolkit.ExtensionsRepositories";
            public const string Repositiories = "BelnoVel.Toolkit.ExtensionsRepositories";
            public const string Settings = "BelnoVel.Toolkit.Settings";
        }
    }
}
