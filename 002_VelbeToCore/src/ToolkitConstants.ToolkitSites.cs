namespace VelbeTo.Core
{
    public static partial class ToolkitConstants
    {
        /// <summary>The styles of the toolkit-site screens (Common/css/ToolkitSites.css).</summary>
        public const string BS_TOOLS_RESOURCES_JS = "ToolkitSites";
    }
}
