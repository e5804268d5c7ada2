namespace VelbeTo.Tools.Compare.UI
{
    /// <summary>
    /// The names the compare details dialog reads from its query (levels and the view it is opened in).
    /// </summary>
    public static class CompareSettingsHelper
    {
        public const string LocalDevelopmentString = "localdevelopment";
        public const string ProductionString = "production";

        // Compared with the lower-cased query value "viewtype".
        public const string ContextMenuCalledView = "contextmenu";
    }
}
