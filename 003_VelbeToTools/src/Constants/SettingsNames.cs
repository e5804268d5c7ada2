/*
 * Gives each settings category and key two names: CodeNames forwards the code names defined in the
 * core library's SettingsKeys (aliased as Keys), and Names holds the texts shown for them, under
 * the same nested class and member names.
 */
using Keys = VelbeTo.Core.Constants.SettingsKeys;

namespace VelbeTo.Tools.Constants
{
    /// <summary>
    /// Code names of the module's settings categories and keys.
    /// </summary>
    public static class CodeNames
    {
        public static class Settings
        {
            public static class Category
            {
                public const string Tools = Keys.CategoryGarrenorToolsGeneral;
                /// <summary>
                /// The General category nested under Tools has no display text in Names, so only
                /// its code name exists in this file.
                /// </summary>
                public const string General = Keys.CategoryGarrenorToolsGeneralGeneral;
            }

            public static class Key
            {
                public const string SerialNumber = Keys.SerialNumber;
                public const string License = Keys.License;
                public const string ApiSecret = Keys.ApiSecret;
                public const string BearerToken = Keys.BearerToken;
            }
        }
    }

    /// <summary>
    /// Display names of the module's settings categories and keys.
    /// </summary>
    public static class Names
    {
        public static class Settings
        {
            public static class Category
            {
                public const string Tools = "Toolkit";
            }

            public static class Key
            {
                public const string SerialNumber = "Serial number";
                public const string License = "License";
                public const string ApiSecret = "API secret";
                public const string BearerToken = "Bearer token";
            }
        }
    }
}
