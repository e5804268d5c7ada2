namespace VelbeTo.Tools.Compare.UI
{
    /// <summary>
    /// View-state and session keys and markers of the deployment wizard (CompareDeploymentReportWebForm).
    /// </summary>
    public static partial class Constants
    {
        public const string CURRENT_TARGET_SITE_VIEWSTATE_KEY = "CurrentTargetSite";
        public const string CURRENT_SOURCE_SITE_VIEWSTATE_KEY = "CurrentSourceSite";
        public const string DEPLOYMENT_SETTINGS_VIEWSTATE_KEY = "DeploymentSettings";
        public const string FINAL_DIFF_REPORT_VIEWSTATE_KEY = "FinalDiffReport";

        /// <summary>The session values the results page hands on, each under "{DialogUniqueID}~{name}".</summary>
        public const string SESSION_VAR_TARGET_SERVER = VelbeTo.Tools.UI.QueryStringParam.TargetServer;
        public const string SESSION_VAR_SUPPORTED_OBJECT_TYPES = VelbeTo.Tools.UI.QueryStringParam.SupportedObjectTypes;
        public const string SESSION_VAR_SELECTED_ITEMS = VelbeTo.Tools.UI.QueryStringParam.QSDataRowExport;
        public const string SESSION_VAR_FAILED_DEPENDENCIES = VelbeTo.Tools.UI.QueryStringParam.QSDataRowImport;
        public const string SESSION_VAR_DEPLOYED_ITEMS = VelbeTo.Tools.UI.QueryStringParam.QSDataRowCopy;

        /// <summary>Matched lower-case inside a dependency row's text.</summary>
        public const string FAIL_DEPENDENCY = "faildependency";
        public const string UNDERSCORE = "_";
        public const string CMS_QUERY = VelbeTo.Core.ObjectType.CMS_QUERY;
        public const string SEMI_COLON = ";";
    }
}
