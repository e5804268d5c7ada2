using System;

namespace VelbeTo.Core.Constants
{
    /// <summary>
    /// Object Types to lookup their kenticoobject constructor by type
    /// </summary>
    public static class KenticoObjectTypes
    {
        /// <summary>
        /// These are the host's object type names, in lowercase with a "cms." prefix; they must
        /// match the host's spelling exactly.
        /// </summary>
        public const string Resource = "cms.resource";
        public const string Class = "cms.class";
        public const string ResourceString = "cms.resourcestring";
        public const string FormUserControl = "cms.formusercontrol";
        public const string SettingsKey = "cms.settingskey";
    }
}
