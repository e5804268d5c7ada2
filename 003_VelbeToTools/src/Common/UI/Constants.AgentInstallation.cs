namespace VelbeTo.Tools.Common.UI
{
    /// <summary>
    /// Field names and texts of the module's controls.
    /// </summary>
    public static partial class Constants
    {
        /// <summary>The form field that holds the agent site's URL.</summary>
        public const string AGENT_URL = "ToolkitSiteUrl";

        public const string VER_CONNECTED = "connected";
        public const string JQUERY_READY = "jQuery(function () {});";
        public const string TOOLKIT_AGENT_SERVICE_PREFIX = "<br/>";
        public const string OK = "btn-ok";
        public const string SVC_VER_OK = "The agent's version matches this toolkit.";

        /// <summary>{0} the version message.</summary>
        public const string SVC_VER_OK_EXTENSIONNEEDED = "{0} Enter the credentials of a global administrator of that site to get its key.";
        public const string SVC_URL_NOT_WELLFORMED = "The site URL is not a valid absolute URL.";
        public const string SVC_PASS_OK = "The site's key was received and saved.";
        public const string SVC_PASS_BAD = "The user name or password is wrong, or the user is not a global administrator of that site.";
        public const string VER_RESET = "The site's key was removed.";
    }
}
