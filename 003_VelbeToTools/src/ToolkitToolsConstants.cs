using VelbeTo.Tools.Common.Constants;

namespace VelbeTo.Tools
{
    /// <summary>
    /// The module's pages: {0} is the agent path (not part of these pages' addresses), {1} the GUID the page opens.
    /// </summary>
    public static class ToolkitPages
    {
        public const string SearchPage = Paths.SearchResults + "?" + Core.ToolkitConstants.SearchSiteGuidParameter + "={1}";
        public const string ComparePage = Paths.CompareResults + "?guid={1}";

        /// <summary>{1} the help page, {2} where it was opened from.</summary>
        public const string HelpPage = Core.Constants.Urls.VelbeToMarketingSite + "help/{1}?from={2}";
    }

    /// <summary>Folders of the module under the site root, ending with a separator.</summary>
    public static class ToolkitFiles
    {
        public const string ToolkitErrorLogFolder = "App_Data/CMSModules/VelbeTo.Tools/Logs/";
        public const string ToolkitAgentDownloadFolder = "App_Data/CMSModules/VelbeTo.Tools/AgentDownloads/";
    }

    /// <summary>Texts and markers the compare and deploy code uses.</summary>
    public static class Resources
    {
        public const string PERIOD_VALUE = ".";
        public const string KENTICO_TYPE_FORM = "cms.form";
        public const string KENTICO_TYPE_PAGE = "cms.document";
        public const string OBJECT_PARENT_CHILD_SEPARATOR = "|";

        /// <summary>{0} site URL, {1} action, {2} type, {3} id, {4} the reply.</summary>
        public const string SERIALIZE_FORMAT_ERROR = "URL: [{0}], Action: [{1}], Type: [{2}], Id: [{3}], Json: [{4}]";

        /// <summary>{0} the object type.</summary>
        public const string SERIALIZE_ERROR = "CompareHelper.GetCompareListFromRemoteSite - type: [{0}]";

        public const string ToolkitRemoteSendFailureRetryLater = "The remote site could not be reached. Please try again later.";
    }

    /// <summary>The error codes a wrapped remote error carries.</summary>
    public static class DeploymentErrorCodes
    {
        public const string FileIssue = "FileIssue";
        public const string CompareFiles = "CompareFiles";
        public const string DatabaseCompareInformation = "DatabaseCompareInformation";
        public const string StagingTask = "StagingTask";
    }

    /// <summary>Texts of a failed package download or lookup; {0} the URL, error or path.</summary>
    public static class DeploymentErrorMessages
    {
        public const string DownloadedPackageEmpty = "The downloaded package is empty.";
        public const string ProblemAccessingUrl = "The package could not be downloaded from {0}.";
        public const string ProblemDownloadingPackage = "The package could not be downloaded: {0}";
        public const string CouldNotLocatePackage = "The package {0} could not be found.";
    }

    /// <summary>The wrapper of a remote error: ErrorStart + code + ErrorMiddle + the remote text.</summary>
    public static class JSon
    {
        public const string ErrorWrapper = "Error[";
        public const string ErrorStart = ErrorWrapper;
        public const string ErrorMiddle = "]: ";
    }

    /// <summary>Object types (lower case) that the deployment treats specially.</summary>
    public static class ToolkitHelperStatic
    {
        public static class Classes
        {
            public const string Document = "cms.document";
            public const string TaxClass = "ecommerce.taxclass";
            public const string MetaFile = "cms.metafile";
            public const string Category = "cms.category";
            public const string RelationshipName = "cms.relationshipname";
            public const string AllowedChildClass = "cms.allowedchildclass";
            public const string Menu = "cms.menuitem";
            public const string TextField = "cms.textfield";
            public const string LongField = "cms.longfield";
            public const string DateField = "cms.datefield";
            public const string Macro = "cms.macrorule";
            public const string MVC = "cms.mvc";
            public const string Widget = "cms.widget";
        }
    }

    /// <summary>Object-type prefixes of the deployment.</summary>
    public static class TkDeploymentTypes
    {
        /// <summary>Pages (the content tree).</summary>
        public const string tree = "cms.document";
    }

    public static class ToolkitStrings
    {
        public static class CompareHelper
        {
            /// <summary>{0} the site's display name, {1} its URL.</summary>
            public const string ServerDescription = "{0} ({1})";
        }
    }
}
