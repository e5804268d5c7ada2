using VelbeTo.Core;

namespace VelbeTo.Tools.Search.UI
{
    /// <summary>
    /// The query and view-state names of the search pages. The results page opens the details dialog through
    /// the grid's client script (Common/js/ReportConnector.js), which sends the profile as "cpGuid", the object
    /// type as "objType" and the object's ID as "left_ObjectId" (as to the compare details dialog); the site's
    /// GUID goes under the name the toolkit-site list uses for the results page.
    /// </summary>
    public static class SearchPageConstants
    {
        public const string ParameterName_SiteGuid = ToolkitConstants.SearchSiteGuidParameter;
        public const string ParameterName_SiteUrl = "siteurl";
        public const string ParameterName_ObjectName = "left_ObjectId";
        public const string ParameterName_ObjectType = "objType";
        public const string ParameterName_NodeID = "nodeid";
        public const string KeyName_CompareProfile = "cpGuid";
    }

    public partial class SearchResultsWebForm
    {
        private const string ParameterName_SiteGuid = SearchPageConstants.ParameterName_SiteGuid;
        private const string ViewStateName_SelfSiteIsOverwritten = "SelfSiteIsOverwritten";
        private const string ViewStateName_SelectedSiteGuid = "SelectedSiteGuid";

        /// <summary>The value of the hidden field hdnRun that asks the postback to run the search.</summary>
        private const string Action_Run = "run";
    }

    public partial class SearchDetailsWebForm
    {
        private const string ParameterName_SiteGuid = SearchPageConstants.ParameterName_SiteGuid;
        private const string ParameterName_SiteUrl = SearchPageConstants.ParameterName_SiteUrl;
        private const string ParameterName_ObjectName = SearchPageConstants.ParameterName_ObjectName;
        private const string ParameterName_ObjectType = SearchPageConstants.ParameterName_ObjectType;
        private const string ParameterName_NodeID = SearchPageConstants.ParameterName_NodeID;
        private const string KeyName_CompareProfile = SearchPageConstants.KeyName_CompareProfile;
    }

    public static partial class Constants
    {
        public const string CannotRecognizeObjectString = "(unknown object)";

        /// <summary>Closes the table of the object's columns.</summary>
        public const string UlTerminate = "</table>";
    }
}
