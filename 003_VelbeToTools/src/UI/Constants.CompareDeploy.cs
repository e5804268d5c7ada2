using CMS.DataEngine;

namespace VelbeTo.Tools.UI
{
    /// <summary>
    /// Report formats of the deployment report (DeploymentReportHelper).
    /// </summary>
    public static partial class Constants
    {
        /// <summary>{0} the text, {1} the CSS class, {2} the label.</summary>
        public const string HTML_GENERIC_COLUMN_FORMAT_WITH_WIDTH = "<div class=\"DeploymentColumn {1}\"><span class=\"DeploymentColumnLabel\">{2}:</span> {0}</div>";

        /// <summary>{0} action and CSS class, {1} type, {2} full code name, {3} display, {4} notes, {5} result column, {6} result label, {7} short code name, {8} parent code.</summary>
        public const string HTML_GENERIC_ROW_FORMAT_WITH_WIDTH_3_NOTES = "<div class=\"DeploymentRow {0}\" data-codename=\"{7}\" data-parent=\"{8}\"><span class=\"DeploymentType\">{1}</span> <span class=\"DeploymentCodeName\">{2}</span> <span class=\"DeploymentDisplay\">{3}</span>{4}{5}{6}</div>";

        public const string vbCrLf = "\r\n";
        public const string TildeSplitter = "~";
    }

    /// <summary>The names of the session values the deployment wizard reads (each under "{DialogUniqueID}~{name}").</summary>
    public static class QueryStringParam
    {
        /// <summary>The items selected for deployment: lines of "type~sourceId**~fullCodeName**~display".</summary>
        public const string QSDataRowExport = "SelectedItems";
        public const string QSDataRowCopy = "DeployedItems";
        public const string QSDataRowImport = "FailedDependencies";
        public const string TargetServer = "TargetServer";
        public const string SupportedObjectTypes = "SupportedObjectTypes";
    }

    /// <summary>Section CSS classes and result prefixes of the deployment report.</summary>
    public static class DataWrappers
    {
        public static class ObjectType
        {
            public const string CMS_Page = "DeploymentPages";
            public const string CMS_Class = "DeploymentClasses";
            public const string CMS_Query = "DeploymentQueries";
            public const string CMS_SettingsKey = "DeploymentSettingsKeys";
            public const string CMS_FormUserControl = "DeploymentFormControls";
        }

        /// <summary>Lower case: compared with the lower-cased result.</summary>
        public static class DeploymentResultConsts
        {
            public const string Unchanged = "unchanged";
            public const string Incomplete = "incomplete";
        }
    }

    /// <summary>The staging task type of an item the deployment creates on the target.</summary>
    public static class StagingEnums
    {
        public const TaskTypeEnum Migrate = TaskTypeEnum.CreateObject;
    }
}
