namespace VelbeTo.Tools.Common.Constants
{
    /// <summary>
    /// Paths used by the VelbeTo Tools
    /// </summary>
    public static class Paths
    {
        /// <summary>
        /// Paths start with "~/" so they resolve against the application root, not the requesting
        /// page, and must be resolved before being sent to a browser.
        /// </summary>
        public const string Root = "~/";
        /// <summary>
        /// The search pages live under the GARRENORSearch module folder, unlike the other pages,
        /// which sit under VelbeToTools.
        /// </summary>
        public const string SearchResults = "~/CMSModules/GARRENORSearch/UI/Search_Results.aspx";
        public const string SearchDetails = "~/CMSModules/GARRENORSearch/UI/Search_Details.aspx";
        public const string CompareResults = "~/CMSModules/VelbeToTools/Compare/Comparison_Results.aspx";
        public const string CompareDetails = "~/CMSModules/VelbeToTools/Compare/Comparison_Details.aspx";
        public const string CompareDeployModal = "~/CMSModules/VelbeToTools/Compare/Deployment_Report.aspx";
        /// <summary>
        /// This is an HTTP handler endpoint rather than a page, so it returns a response without
        /// page markup.
        /// </summary>
        public const string CompareHandler = "~/CMSModules/VelbeToTools/Compare/CompareHandler.ashx";
        public const string KenticoObjectImporter = "~/CMSModules/VelbeToTools/Common/KenticoObjectImporter.aspx";
        public const string ExtensionInstaller = "~/CMSModules/VelbeToTools/Common/ExtensionInstaller.aspx";
    }
}
