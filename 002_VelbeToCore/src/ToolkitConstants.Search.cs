namespace VelbeTo.Core
{
    public static partial class ToolkitConstants
    {
        /// <summary>The query parameter of the search pages that holds the toolkit site's GUID.</summary>
        public const string SearchSiteGuidParameter = "siteguid";

        /// <summary>The toolkit-site list's action that opens the search results page.</summary>
        public const string ActionName_URL = "search";

        /// <summary>The modes of the search site form (the guided tour's steps).</summary>
        public const string ActionName_Insert = "new";
        public const string ActionName_Edit = "modify";
    }
}
