using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.IO;
using CMS;
using CMS.Core;


using CMS.EventLog;
using CMS.DataEngine;
using CMS.SiteProvider;
using CMS.DocumentEngine;


// ReSharper disable once CheckNamespace
namespace VelbeTo.Core {
    /// <summary>
    /// Cache profile for Compare module
    /// </summary>
    public class CompareProfile {

        /// <summary>
        /// Used to break out if not wanting to cache
        /// </summary>
        private string _noCache;


        /// <summary>
        /// Used to determine which toolkit module this request is from. Useful for paging.
        /// </summary>
        private CompareProfile.ToolkitModule _requestFrom;


        #region ObjectFilter

        private FilterOptions _objectFilterOption;

        /// <summary>
        /// A list of namespaced class names (ie DataClasses.CMS_Document)
        /// Use the Polymorphic searchResult CalssName object to help create an include/exclude list.
        /// </summary>
        private List<string> _objectList;

        #endregion



        #region DateTimeFilter

        private bool _useDateTimeFilter;

        private DateTime _dateTimeFrom;

        private DateTime _dateTimeTo;

        #endregion



        #region KeywordFilter

        private bool _useKeywordFilter;

        private List<string> _keywordList;

        private List<string> _keywordExcludeList;

        #endregion



        #region ColumnFilter

        /// <summary>
        /// If True, we do not need to include all columns, but a list only.
        /// If false, we need to filter out the ones on the exclude list
        /// </summary>
        private bool _useColumnFilter;

        private List<string> _columnExcludeList;

        #endregion



        #region FileSystemFilter

        /// <summary>
        /// Whether to search the filesystem or not.
        /// Must be enabled for both include (false) or exclude discussion (true)
        /// </summary>
        private bool _searchFileSystem;

        private List<string> _folderList;
        private List<string> _folderExcludeList;

        #endregion



        #region DatabaseFilter

        private bool _searchDatabaseObjects; 
        
        #endregion



        #region PageOptions
         
        /// <summary>
        /// Whether to include CMS.Page objects in database searches
        /// </summary>
        private bool _searchPages;
        private List<string> _pageTypeIncludeList;
        private List<string> _pageTypeExcludeList;
        private List<string> _pageNodeAliasPathIncludeList;
        private List<string> _pageNodeAliasPathExcludeList;

        /// <summary>
        /// This is a -1 value for ALL
        /// else a value of 0 - <|int.MAX|> for the level
        /// </summary>
        private int _pageMaximumNodeLevel;

        #endregion



        #region CustomTableData

        /// <summary>
        /// Whether to look for custom table data used by any web part/widget custom module
        /// </summary>
        private bool _searchCustomTableData;

        #endregion



        #region RepoControlOptions
              
        /// <summary>
        /// Used for when this is the TrimValues call from repo source control, this makes sure that the return for any object
        /// is in base64 encoding, and therefore guarantees no problems matching columns that may be considered equal in terms of valid xml
        /// (due to whitespace/new line problems)
        /// </summary>
        private bool _returnBase64EncodedText;

        #endregion



        #region Options

        private System.Boolean _trimValues;
        private System.Boolean _ignoreWhitespace;
        private System.Boolean _ignoreNewLineDifferences;
        private System.Boolean _ignoreMacroSecuritySignature;
        private System.Boolean _ignoreConnectionStringInWebConfig;
        private System.Boolean _ignoreRefTypeRequired;
        private System.Boolean _ignoreFieldTypeCustomUserControl;
        private System.Boolean _ignoreWebPartPropertyIsMacroAttribute;

        /// <summary>
        /// This field will control whether to ignore the [dbo] portion of the schema in database create statements
        /// </summary>
        /// <remarks>If not ignored, two create statements that are the same but one is "CREATE TABLE Important..." and the other is "CREATE TABLE [dbo].[Important..." that is an exact match may return skipped instead of identical</remarks>
        private System.Boolean _ignoreDatabaseDboSchema;

        /// <summary>
        /// This filed will control whether to ignore the "ON [PRIMARY]" portion of the Create on the end of each table/procedure statements
        /// </summary>
        /// <remarks>If not ignored, two create statements that are the same but one has "ON [PRIMARY]" at the end and the other does not, will return skipped instead of identical if the only difference is the ON [PRIMARY])</remarks>
        /// <remarks>These create parts are slightly different if on another partition, so you might actually not want to ignore this</remarks>
        private System.Boolean _ignoreDatabaseCreateDiffs;
        private System.Boolean _excludeObjectsVelbeTo;
        private System.Boolean _excludeObjectsDocumentAliases;
        private System.Boolean _excludeObjectsUsers;
        private System.Boolean _excludeObjectsRoles;
        private System.Boolean _excludeObjectsAcLs;
        private System.Boolean _excludeObjectsSiteAssociations;

        /// <summary>
        /// This flag controls whether to show <see cref="CompareResultState.Identical"/> rows
        /// in the UI (rather than just keeping the number counter)
        /// </summary>
        private System.Boolean _showIdenticaldDetail;

        /// <summary>
        /// This flag controls whether to show <see cref="CompareResultState.Skipped"/> rows
        /// in the UI (rather than just keeping the number counter)
        /// </summary>
        private System.Boolean _showSkippedDetail;

        #endregion



        #region SearchTerms

        private String[] _searchTerms;

        #endregion



        /// <summary>
        /// Ctor
        /// </summary>
        public CompareProfile() {
            Reset();
        }



        #region Public Properties

        public string NoCache {
            get {
                return _noCache;
            }
            set {
                _noCache = value;
            }
        }

        public CompareProfile.ToolkitModule RequestFrom {
            get {
                return _requestFrom;
            }
            set {
                _requestFrom = value;
            }
        }

        public CompareProfile.FilterOptions ObjectFilterOption {
            get {
                return _objectFilterOption;
            }
            set {
                _objectFilterOption = value;
            }
        }

        public List<string> ObjectList {
            get {
                return _objectList;
            }
            set {
                _objectList = value;
            }
        }


        public Boolean UseDateTimeFilter {
            get {
                return _useDateTimeFilter;
            }
            set {
                _useDateTimeFilter = value;
            }
        }

        public DateTime DateTimeFrom {
            get {
                return _dateTimeFrom;
            }
            set {
                _dateTimeFrom = value;
            }
        }

        public DateTime DateTimeTo {
            get {
                return _dateTimeTo;
            }
            set {
                _dateTimeTo = value;
            }
        }


        public Boolean UseKeywordFilter {
            get {
                return _useKeywordFilter;
            }
            set {
                _useKeywordFilter = value;
            }
        }

        public List<string> KeywordList {
            get {
                return _keywordList;
            }
            set {
                _keywordList = value;
            }
        }

        public List<string> KeywordExcludeList {
            get {
                return _keywordExcludeList;
            }
            set {
                _keywordExcludeList = value;
            }
        }


        public Boolean UseColumnFilter {
            get {
                return _useColumnFilter;
            }
            set {
                _useColumnFilter = value;
            }
        }

        public List<string> ColumnExcludeList {
            get {
                return _columnExcludeList;
            }
            set {
                _columnExcludeList = value;
            }
        }


        public Boolean SearchFileSystem {
            get {
                return _searchFileSystem;
            }
            set {
                _searchFileSystem = value;
            }
        }

        public List<string> FolderList {
            get {
                return _folderList;
            }
            set {
                _folderList = value;
            }
        }

        public List<string> FolderExcludeList {
            get {
                return _folderExcludeList;
            }
            set {
                _folderExcludeList = value;
            }
        }


        public Boolean SearchDatabaseObjects {
            get {
                return _searchDatabaseObjects;
            }
            set {
                _searchDatabaseObjects = value;
            }
        }


        public Boolean SearchPages {
            get {
                return _searchPages;
            }
            set {
                _searchPages = value;
            }
        }

        public List<string> PageTypeIncludeList {
            get {
                return _pageTypeIncludeList;
            }
            set {
                _pageTypeIncludeList = value;
            }
        }

        public List<string> PageTypeExcludeList {
            get {
                return _pageTypeExcludeList;
            }
            set {
                _pageTypeExcludeList = value;
            }
        }

        public List<string> PageNodeAliasPathIncludeList {
            get {
                return _pageNodeAliasPathIncludeList;
            }
            set {
                _pageNodeAliasPathIncludeList = value;
            }
        }

        public List<string> PageNodeAliasPathExcludeList {
            get {
                return _pageNodeAliasPathExcludeList;
            }
            set {
                _pageNodeAliasPathExcludeList = value;
            }
        }

        public Int32 PageMaximumNodeLevel {
            get {
                return _pageMaximumNodeLevel;
            }
            set {
                _pageMaximumNodeLevel = value;
            }
        }


        public Boolean SearchCustomTableData {
            get {
                return _searchCustomTableData;
            }
            set {
                _searchCustomTableData = value;
            }
        }



        public Boolean ReturnBase64EncodedText {
            get {
                return _returnBase64EncodedText;
            }
            set {
                _returnBase64EncodedText = value;
            }
        }


        public Boolean TrimValues {
            get {
                return _trimValues;
            }
            set {
                _trimValues = value;
            }
        }

        public Boolean IgnoreWhitespace {
            get {
                return _ignoreWhitespace;
            }
            set {
                _ignoreWhitespace = value;
            }
        }

        public Boolean IgnoreNewLineDifferences {
            get {
                return _ignoreNewLineDifferences;
            }
            set {
                _ignoreNewLineDifferences = value;
            }
        }

        public Boolean IgnoreMacroSecuritySignature {
            get {
                return _ignoreMacroSecuritySignature;
            }
            set {
                _ignoreMacroSecuritySignature = value;
            }
        }

        public Boolean IgnoreConnectionStringInWebConfig {
            get {
                return _ignoreConnectionStringInWebConfig;
            }
            set {
                _ignoreConnectionStringInWebConfig = value;
            }
        }

        public Boolean IgnoreRefTypeRequired {
            get {
                return _ignoreRefTypeRequired;
            }
            set {
                _ignoreRefTypeRequired = value;
            }
        }

        public Boolean IgnoreFieldTypeCustomUserControl {
            get {
                return _ignoreFieldTypeCustomUserControl;
            }
            set {
                _ignoreFieldTypeCustomUserControl = value;
            }
        }

        public Boolean IgnoreWebPartPropertyIsMacroAttribute {
            get {
                return _ignoreWebPartPropertyIsMacroAttribute;
            }
            set {
                _ignoreWebPartPropertyIsMacroAttribute = value;
            }
        }

        public Boolean IgnoreDatabaseDboSchema {
            get {
                return _ignoreDatabaseDboSchema;
            }
            set {
                _ignoreDatabaseDboSchema = value;
            }
        }

        public Boolean IgnoreDatabaseCreateDiffs {
            get {
                return _ignoreDatabaseCreateDiffs;
            }
            set {
                _ignoreDatabaseCreateDiffs = value;
            }
        }

        public Boolean ExcludeObjectsVelbeTo {
            get {
                return _excludeObjectsVelbeTo;
            }
            set {
                _excludeObjectsVelbeTo = value;
            }
        }

        public Boolean ExcludeObjectsDocumentAliases {
            get {
                return _excludeObjectsDocumentAliases;
            }
            set {
                _excludeObjectsDocumentAliases = value;
            }
        }

        public Boolean ExcludeObjectsUsers {
            get {
                return _excludeObjectsUsers;
            }
            set {
                _excludeObjectsUsers = value;
            }
        }

        public Boolean ExcludeObjectsRoles {
            get {
                return _excludeObjectsRoles;
            }
            set {
                _excludeObjectsRoles = value;
            }
        }

        public Boolean ExcludeObjectsACLs {
            get {
                return _excludeObjectsAcLs;
            }
            set {
                _excludeObjectsAcLs = value;
            }
        }

        public Boolean ExcludeObjectsSiteAssociations {
            get {
                return _excludeObjectsSiteAssociations;
            }
            set {
                _excludeObjectsSiteAssociations = value;
            }
        }

        public Boolean ShowIdenticaldDetail {
            get {
                return _showIdenticaldDetail;
            }
            set {
                _showIdenticaldDetail = value;
            }
        }

        public Boolean ShowSkippedDetail {
            get {
                return _showSkippedDetail;
            }
            set {
                _showSkippedDetail = value;
            }
        }


        public String[] SearchTerms {
            get {
                return _searchTerms;
            }
            set {
                _searchTerms = value;
            }
        } 

        #endregion



        #region Auxiliary Methods

        /// <summary>
        /// Helper method used to set the <see cref="SearchTerms"/> property
        /// </summary>
        /// <remarks>Will split all search terms separated by space into a string[]</remarks>
        /// <param name="StringOfSearchTerms"><see cref="String" /> whitespace delimited list of search terms</param>
        public void SetSearchTerms(String StringOfSearchTerms) {
            // Only the space character is a separator. Tabs and newlines stay inside terms. A
            // string of only spaces yields an empty array, which the overload below stores as
            // null. A null argument throws here.
            String[] searchTermArray = StringOfSearchTerms.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            SetSearchTerms(searchTermArray);
        }

        /// <summary>
        /// Helper method used to set the <see cref="SearchTerms"/> property
        /// </summary>
        /// <remarks>Will split all search terms separated by space into a string[]</remarks>
        /// <param name="ArrayOfSearchTerms"><see cref="String[]"/> of search terms</param>
        public void SetSearchTerms(String[] ArrayOfSearchTerms) {

            // If null or empty, set it up for null case (we do not check contents)
            if (ArrayOfSearchTerms == null || ArrayOfSearchTerms.Length == 0) {
                // SearchTerms is null, never an empty array, when there are no terms. The array's
                // contents are not checked, so an array holding only nulls or blanks is kept as
                // is.
                SearchTerms = null;
                return;
            }

            SearchTerms = ArrayOfSearchTerms;
        }


        /// <summary>
        /// Forces a profile that returns the original Database/VFS object.
        /// </summary>
        public void SetProfileToReturnOriginalObject() {
            IgnoreMacroSecuritySignature = false;
            IgnoreConnectionStringInWebConfig = false;
            IgnoreDatabaseCreateDiffs = false;
            IgnoreDatabaseDboSchema = false;
            TrimValues = false;
            IgnoreWhitespace = false;
            IgnoreNewLineDifferences = false;
            IgnoreRefTypeRequired = false;
            IgnoreFieldTypeCustomUserControl = false;
            // Unlike the other options, this one stays true even for the original-object profile.
            // Only the ignore and trim options are changed; the filters and the extra-object flags
            // are left as they are.
            IgnoreWebPartPropertyIsMacroAttribute = true; // watch out for this one in compare rows (depends on AllObjectNames or not in search)
        }


        /// <summary>
        /// This method will RESET all values to default values, much like the
        /// default ctor.
        /// 
        /// If defaults are changed, remember to change this method as well as the ctor
        /// and the compare result profile viewer default values
        /// </summary>
        public void Reset() {

            // Every field, including the lists and SearchTerms, is given a fresh value here.
            // SetValuesFromFilterForm relies on this: anything the form leaves out keeps these
            // defaults.
            RequestFrom = ToolkitModule.Compare;

            NoCache = String.Empty;

            ObjectFilterOption = FilterOptions.IncludeAll;
            ObjectList = new List<string>();

            UseDateTimeFilter = false;
            DateTimeFrom = DateTime.MinValue;
            DateTimeTo = DateTime.MinValue;

            UseKeywordFilter = false;
            KeywordList = new List<string>();
            KeywordExcludeList = new List<string>();

            UseColumnFilter = false;
            ColumnExcludeList = new List<string>();

            SearchFileSystem = false;
            FolderList = new List<string>();
            FolderExcludeList = new List<string>();

            ReturnBase64EncodedText = false;

            // Database Options
            SearchDatabaseObjects = true;
            SearchPages = false;
            PageTypeIncludeList = new List<string>();
            PageTypeExcludeList = new List<string>();
            PageNodeAliasPathIncludeList = new List<string>();
            PageNodeAliasPathExcludeList = new List<string>();
            // -1 means all levels, 0 means the root only. ToString prints a max level only when
            // this is 0 or higher.
            PageMaximumNodeLevel = -1; // 0 For root only, -1 for all, all others above 0 
            SearchCustomTableData = false;

            TrimValues = true;
            IgnoreWhitespace = false;
            IgnoreNewLineDifferences = true;
            IgnoreMacroSecuritySignature = true;
            IgnoreConnectionStringInWebConfig = true;
            IgnoreRefTypeRequired = true;
            IgnoreFieldTypeCustomUserControl = true;
            IgnoreWebPartPropertyIsMacroAttribute = true;
            IgnoreDatabaseDboSchema = true;
            IgnoreDatabaseCreateDiffs = true;

            // This call reads ObjectFilterOption, so it must stay after the ObjectFilterOption
            // assignment above.
            ExcludeAllExtraObjects();

            ShowIdenticaldDetail = false;
            ShowSkippedDetail = false;

            SearchTerms = null;
        }


        /// <summary>
        /// This method is to simplify the bool on the object list when you choose to toggle
        /// all extra objects, where they are all checked/unchecked at once.
        /// </summary>
        public void ExcludeAllExtraObjects() {
            bool neededAction = true;
            // Under IncludeOnlyListed all six extra-object flags are cleared, and in every other
            // mode they are set. Reset sets ObjectFilterOption to IncludeAll just before calling
            // this, so after Reset the flags are always true.
            if (ObjectFilterOption == FilterOptions.IncludeOnlyListed) {
                neededAction = false;
            }

            ExcludeObjectsVelbeTo = neededAction;
            ExcludeObjectsDocumentAliases = neededAction;
            ExcludeObjectsUsers = neededAction;
            ExcludeObjectsRoles = neededAction;
            ExcludeObjectsACLs = neededAction;
            ExcludeObjectsSiteAssociations = neededAction;
        }


        /// <summary>
        /// Sets the values from the form submission from client
        /// </summary>
        /// <param name="objectOption"></param>
        /// <param name="objectList"></param>
        /// <param name="useDateTime"></param>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <param name="doFolderSearch"></param>
        /// <param name="folderList"></param>
        /// <param name="folderExcludeList"></param>
        /// <param name="keywordOption"></param>
        /// <param name="keywordList"></param>
        /// <param name="keywordExcludeList"></param>
        /// <param name="doDatabaseSearch"></param>
        /// <param name="doPageSearch"></param>
        /// <param name="pageTypeIncludeList"></param>
        /// <param name="pageTypeExcludeList"></param>
        /// <param name="pageNodeAliasPathIncludeList"></param>
        /// <param name="pageNodeAliasPathExcludeList"></param>
        /// <param name="pageMaximumNodeLevel"></param>
        /// <param name="doCustomTableDataSearch"></param>
        /// <param name="columnOption"></param>
        /// <param name="columnExcludeList"></param>
        public void SetValuesFromFilterForm(Object objectOption, Object objectList,
                                            Object useDateTime, DateTime fromDate, DateTime toDate,
                                            Object doFolderSearch, Object folderList, Object folderExcludeList,
                                            Object keywordOption, Object keywordList, Object keywordExcludeList,
                                            Object doDatabaseSearch, Object doPageSearch,
                                            Object pageTypeIncludeList, Object pageTypeExcludeList,
                                            Object pageNodeAliasPathIncludeList, Object pageNodeAliasPathExcludeList,
                                            Object pageMaximumNodeLevel,
                                            Object doCustomTableDataSearch,
                                            Object columnOption, Object columnExcludeList) {

            // Reset Search Options
            Reset();

            // Object Filter options
            if (objectOption != null && !String.IsNullOrWhiteSpace(objectOption.ToString())) {
                // Convert string to Filteroptions
                ObjectFilterOption = (CompareProfile.FilterOptions)Enum.Parse(typeof(CompareProfile.FilterOptions), objectOption.ToString());
            }

            // The object list uses the whitespace check, but some other lists below use
            // IsNullOrEmpty. A whitespace-only value would reach SplitMultipleStringInput, which
            // then returns an empty list after dropping blank items.
            if (objectList != null && !String.IsNullOrWhiteSpace(objectList.ToString())) {

                // Include/Exclude of objects chosen
                this.ObjectList = SplitMultipleStringInput(objectList, false, false);
            }

            // DateTime options
            if (useDateTime != null && !String.IsNullOrWhiteSpace(useDateTime.ToString())) {

                // Only the exact lowercase text "true" turns this on. "True" or "1" give false. A
                // null or blank value leaves the Reset default in place. The same rule holds for
                // every boolean form field below.
                UseDateTimeFilter = useDateTime.ToString() == "true";
            }
            // DateTime.MinValue means "not supplied". Reset sets both dates to it, so a missing
            // date stays unset.
            if (fromDate != DateTime.MinValue) {
                DateTimeFrom = fromDate;
            }
            if (toDate != DateTime.MinValue) {
                DateTimeTo = toDate;
            }

            // File system options
            if (doFolderSearch != null && !String.IsNullOrWhiteSpace(doFolderSearch.ToString())) {
                SearchFileSystem = doFolderSearch.ToString() == "true";
            }
            if (folderList != null && !String.IsNullOrEmpty(folderList.ToString())) {
                // Folder and column lists normalise '/' to '\'. Alias-path lists use the opposite
                // direction, '\' to '/'.
                this.FolderList = SplitMultipleStringInput(folderList, true, false);
            }
            if (folderExcludeList != null && !String.IsNullOrEmpty(folderExcludeList.ToString())) {
                this.FolderExcludeList = SplitMultipleStringInput(folderExcludeList, true, false);
            }

            // keyword filter options
            if (keywordOption != null && !String.IsNullOrWhiteSpace(keywordOption.ToString())) {
                UseKeywordFilter = keywordOption.ToString() == "true";
            }
            if (keywordList != null && !String.IsNullOrWhiteSpace(keywordList.ToString())) {

                this.KeywordList = SplitMultipleStringInput(keywordList, false, false);
            }
            if (keywordExcludeList != null && !String.IsNullOrEmpty(keywordExcludeList.ToString())) {
                this.KeywordExcludeList = SplitMultipleStringInput(keywordExcludeList, false, false);
            }

            // Database options
            if (doDatabaseSearch != null && !String.IsNullOrWhiteSpace(doDatabaseSearch.ToString())) {
                SearchDatabaseObjects = doDatabaseSearch.ToString() == "true";
            }

            // Pages
            if (doPageSearch != null && !String.IsNullOrWhiteSpace(doPageSearch.ToString())) {
                SearchPages = doPageSearch.ToString() == "true";
            }
            if (pageTypeIncludeList != null && !String.IsNullOrEmpty(pageTypeIncludeList.ToString())) {
                this.PageTypeIncludeList = SplitMultipleStringInput(pageTypeIncludeList, false, false);
            }
            if (pageTypeExcludeList != null && !String.IsNullOrEmpty(pageTypeExcludeList.ToString())) {
                this.PageTypeExcludeList = SplitMultipleStringInput(pageTypeExcludeList, false, false);
            }
            if (pageNodeAliasPathIncludeList != null && !String.IsNullOrEmpty(pageNodeAliasPathIncludeList.ToString())) {
                this.PageNodeAliasPathIncludeList = SplitMultipleStringInput(pageNodeAliasPathIncludeList, false, true);
            }
            if (pageNodeAliasPathExcludeList != null && !String.IsNullOrEmpty(pageNodeAliasPathExcludeList.ToString())) {
                this.PageNodeAliasPathExcludeList = SplitMultipleStringInput(pageNodeAliasPathExcludeList, false, true);
            }
            var intValue = 0;
            // A value that is not an integer leaves the default of -1, meaning all levels. Any
            // integer is accepted, including negatives other than -1.
            if (pageMaximumNodeLevel != null && Int32.TryParse(pageMaximumNodeLevel.ToString(), out intValue)) {
                PageMaximumNodeLevel = intValue;
            }

            // CustomTableData
            if (doCustomTableDataSearch != null && !String.IsNullOrWhiteSpace(doCustomTableDataSearch.ToString())) {
                SearchCustomTableData = doCustomTableDataSearch.ToString() == "true";
            }


            // Comparison Column Filter options
            if (columnOption != null && !String.IsNullOrWhiteSpace(columnOption.ToString())) {
                UseColumnFilter = columnOption.ToString() == "true";
            }
            if (columnExcludeList != null && !String.IsNullOrEmpty(columnExcludeList.ToString())) {
                this.ColumnExcludeList = SplitMultipleStringInput(columnExcludeList, true, false);
            }

        } // END SetValuesFromFilterForm method



        /// <summary>
        /// Gets string values only required the profile string
        /// </summary>
        /// <param name="property"></param>
        [SuppressMessage("ReSharper", "RedundantIfElseBlock")]
        [SuppressMessage("ReSharper", "LoopCanBeConvertedToQuery")]
        public string GetStringValue(string property) {

            // if null or empty return empty
            if (property == null) {
                return String.Empty;
            }

            string lowerProperty = property.ToLower();

            // Switch case will be allow == even though .contains works (we know the correct properties)
            switch (lowerProperty) {
                case "dofoldersearch":
                    if (SearchFileSystem) {
                        return "true";
                    } else {
                        return "false";
                    }
                case "objectfilteroption":
                    // Returns the enum's number, not its name, e.g. "1" for IncludeOnlyListed. The
                    // form parser above accepts this because Enum.Parse takes numeric strings.
                    return ((int)ObjectFilterOption).ToString();
                case "objectlist":
                    if (ObjectList != null && ObjectList.Count > 0) {
                        // Object and page-type lists are sorted and joined with "\n", while folder
                        // lists are sorted and joined with "|". Keyword, alias-path and column
                        // lists keep their stored order. Sorting makes the output independent of
                        // input order; the unsorted lists do not have that property.
                        return ObjectList.OrderBy(i => i).Aggregate((i, j) => i + "\n" + j);
                    } else {
                        return String.Empty;
                    }
                case "folderlist":
                    if (FolderList != null && FolderList.Count > 0) {
                        return FolderList.OrderBy(i => i).Aggregate((i, j) => i + "|" + j);
                    } else {
                        return String.Empty;
                    }
                case "folderexcludelist":
                    if (FolderExcludeList != null && FolderExcludeList.Count > 0) {
                        return FolderExcludeList.OrderBy(i => i).Aggregate((i, j) => i + "|" + j);
                    } else {
                        return String.Empty;
                    }
                case "usedatetimefilter":
                    if (UseDateTimeFilter) {
                        return "true";
                    } else {
                        return "false";
                    }
                case "usekeywordfilter":
                    if (UseKeywordFilter) {
                        return "true";
                    } else {
                        return "false";
                    }
                case "keywordlist":
                    if (KeywordList != null && KeywordList.Count > 0) {
                        return KeywordList.Aggregate((i, j) => i + "|" + j);
                    } else {
                        return String.Empty;
                    }
                case "keywordexcludelist":
                    if (KeywordExcludeList != null && KeywordExcludeList.Count > 0) {
                        return KeywordExcludeList.Aggregate((i, j) => i + "|" + j);
                    } else {
                        return String.Empty;
                    }
                case "dodatabasesearch":
                    if (SearchDatabaseObjects) {
                        return "true";
                    } else {
                        return "false";
                    }
                case "dopagesearch":
                    if (SearchPages) {
                        return "true";
                    } else {
                        return "false";
                    }
                case "pagetypeincludelist":
                    if (PageTypeIncludeList != null && PageTypeIncludeList.Count > 0) {
                        return PageTypeIncludeList.OrderBy(i => i).Aggregate((i, j) => i + "\n" + j);
                    } else {
                        return String.Empty;
                    }
                case "pagetypeexcludelist":
                    if (PageTypeExcludeList != null && PageTypeExcludeList.Count > 0) {
                        return PageTypeExcludeList.OrderBy(i => i).Aggregate((i, j) => i + "\n" + j);
                    } else {
                        return String.Empty;
                    }
                case "pagenodealiaspathincludelist":
                    if (PageNodeAliasPathIncludeList != null && PageNodeAliasPathIncludeList.Count > 0) {
                        return PageNodeAliasPathIncludeList.Aggregate((i, j) => i + "|" + j);
                    } else {
                        return String.Empty;
                    }
                case "pagenodealiaspathexcludelist":
                    if (PageNodeAliasPathExcludeList != null && PageNodeAliasPathExcludeList.Count > 0) {
                        return PageNodeAliasPathExcludeList.Aggregate((i, j) => i + "|" + j);
                    } else {
                        return String.Empty;
                    }
                case "pagemaximumnodelevel":
                    return PageMaximumNodeLevel.ToString();
                case "docustomtabledatasearch":
                    if (SearchCustomTableData) {
                        return "true";
                    } else {
                        return "false";
                    }

                // The key is "docolumnfilter" even though the property is UseColumnFilter. Callers
                // must use this key.
                case "docolumnfilter":
                    if (UseColumnFilter) {
                        return "true";
                    } else {
                        return "false";
                    }
                case "columnexcludelist":
                    if (ColumnExcludeList != null && ColumnExcludeList.Count > 0) {
                        return ColumnExcludeList.Aggregate((i, j) => i + "|" + j);
                    } else {
                        return String.Empty;
                    }
            } // END switch

            // default case return string empty
            return String.Empty;

        } // END GetStringValue method



        /// <summary>
        /// This method splits a multi-lined input text box into a list of the broken up multiple items
        /// Optional normalized parameters to control all '/' to '\' or versa-visa '\' to '/'
        /// </summary>
        /// <param name="input"><see cref="String"/> that will be split into a list using '|' as delimiter</param>
        /// <param name="normalizedFilesystemSlash"><see cref="Boolean"/>True for normalized '\'</param>
        /// <param name="normalizedFwdSlash"><see cref="Boolean"/>True for normalized fwd</param>
        /// <returns><see cref="List{T}"/> with the split input</returns>
        private List<String> SplitMultipleStringInput(Object input, Boolean normalizedFilesystemSlash, bool normalizedFwdSlash) {
            var returnValue = new List<string>();
            if (input != null && !String.IsNullOrEmpty(input.ToString())) {
                // The whole input is lower-cased, so every list built here holds lower-case items.
                // Later Contains or equality checks against these lists must compare lower-case
                // text.
                string value = input.ToString().ToLower();

                // Normalized values to specified by finding '/' and replacing them with '\'
                if (normalizedFilesystemSlash) {
                    value = value.Replace('/', '\\');
                }
                if (normalizedFwdSlash) {
                    value = value.Replace('\\', '/');
                }

                // Every slash in the value is rewritten before splitting on '|'. With both
                // normalise flags set, '/' first becomes '\' and then every '\' becomes '/', so
                // the second flag wins. Newlines are turned into "\n" but are not split on; only
                // '|' separates items.
                string[] inputArray = value
                    .Replace(Environment.NewLine, "\n")
                    .Split(new [] {'|'});

                returnValue.AddRange(inputArray);

                // Remove any possible duplicates and empty lines
                returnValue = returnValue.Where(s => !string.IsNullOrWhiteSpace(s)).Distinct().ToList();
            }
            // Blank and whitespace-only items are dropped, then duplicates are removed, keeping
            // first-seen order. An input of "a||A| " gives ["a"], because lower-casing happens
            // before Distinct. A null or empty input returns an empty list, never null.
            return returnValue;
        }



        /// <summary>
        /// Method to check if <code>className</code> is in the <code>ObjectList</code> List.
        /// </summary>
        /// <param name="className">Classname to check</param>
        /// <returns></returns>
        public Boolean IsThisClassNameInTheList(string className) {
            // Uses List.Contains, which compares with case. ObjectList holds lower-case items when
            // filled from the form, so className must be lower-case to match.
            if (ObjectList == null || ObjectList.Count == 0 || !ObjectList.Contains(className)) {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Just a helper method to get a quoted, '|' delimited string from a list
        /// </summary>
        /// <param name="input"></param>
        /// <param name="normalized"></param>
        /// <returns></returns>
        private String SplitMultipleStringInput(List<string> input, bool normalized) {

            // Local variables
            string normalizeLeadingSlash = String.Empty;
            if (normalized) {
                normalizeLeadingSlash = @"\";
            }


            // An empty or null list returns an empty string. The callers in ToString compare
            // against String.Empty to decide whether to print a section.
            if (input == null || input.Count <= 0) {
                return String.Empty;
            }

            // Wraps each item in single quotes and joins them with " | ". When normalized is true,
            // a backslash goes after each opening quote, and after the last item before its
            // closing quote. For ["x","y"] with normalized the result is '\x' | '\y\'. Only the
            // last item gets the trailing backslash.
            return "'" + normalizeLeadingSlash + input.Aggregate((i, j) => i + "' | '" + normalizeLeadingSlash + j) + normalizeLeadingSlash + "'";
        }



        /// <summary>
        /// Will return a JSON string from the profile (will control serialization on its own, helps inject model from pages)
        /// </summary>
        /// <returns></returns>
        public String ToJsonString() {
            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer{MaxJsonLength = Int32.MaxValue};
            // The whole public surface of the profile is serialized, so ToHash changes whenever
            // any property or list order changes. MaxJsonLength is raised so large lists do not
            // make serialization throw.
            return serializer.Serialize(this);
        }


        /// <summary>
        /// Will return the GenerateHash on the JSON of the profile so that we can allow unit tests and other repeatable tests
        /// to occur without passing the entire profile out.
        /// </summary>
        /// <returns></returns>
        public String ToHash() {
            // Two profiles that differ only in list order or ordering of equal settings hash
            // differently, because the JSON keeps list order.
            return CryptoHelper.GenerateHash(ToJsonString());
        }


        /// <summary>
        /// This method will allow us to view the search profile on the cache summary page
        /// </summary>
        public override string ToString() {

            var options = new StringBuilder(500);
            var includeOptions = new StringBuilder(500);
            var excludeOptions = new StringBuilder(500);

            // Date filter
            if (UseDateTimeFilter) {
                // The Date part of MinValue equals MinValue, so an unset date counts as absent.
                // With only one date set, the text does not say whether it is the start or the
                // end.
                if (DateTimeFrom.Date != DateTime.MinValue && DateTimeTo.Date != DateTime.MinValue) {
                    includeOptions.Append("Date Filter: " + DateTimeFrom.ToShortDateString() + " to " + DateTimeTo.ToShortDateString() + ". ");
                } else if (DateTimeFrom.Date != DateTime.MinValue) {
                    includeOptions.Append("Date Filter: " + DateTimeFrom.ToShortDateString() + ". ");
                } else if (DateTimeTo.Date != DateTime.MinValue) {
                    includeOptions.Append("Date Filter: " + DateTimeTo.ToShortDateString() + ". ");
                }
            }



            // Extra objects that are excluded
            string extraObjects = String.Empty;
            // Under ExcludeAll, extraObjects stays empty, so the extra-object flags never appear
            // in the summary.
            if (ObjectFilterOption != CompareProfile.FilterOptions.ExcludeAll) {
                var extraObjectsBuilder = new StringBuilder(500);
                if (ExcludeObjectsUsers) {
                    extraObjectsBuilder.Append("Users, ");
                }
                if (ExcludeObjectsRoles) {
                    extraObjectsBuilder.Append("Roles, ");
                }
                if (ExcludeObjectsDocumentAliases) {
                    extraObjectsBuilder.Append("DocumentAliases, ");
                }
                if (ExcludeObjectsACLs) {
                    extraObjectsBuilder.Append("ACLs, ");
                }
                if (ExcludeObjectsSiteAssociations) {
                    extraObjectsBuilder.Append("SiteAssociations, ");
                }
                if (ExcludeObjectsVelbeTo) {
                    extraObjectsBuilder.Append("Custom VELMENIX Tables, ");
                }
                extraObjects = extraObjectsBuilder.ToString();
                // The trailing ", " of the last entry is removed. The shortest real entry, "ACLs",
                // is 4 characters, so the length check only clears text shorter than any name.
                extraObjects = extraObjects.TrimEnd(new[] { ' ', ',' });
                if (extraObjects.Length < 4) {
                    extraObjects = String.Empty;
                }
            }


            // Object filter option
            string filterObjectsList = SplitMultipleStringInput(ObjectList, false);

            switch (ObjectFilterOption) {
                case CompareProfile.FilterOptions.IncludeAll:
                    includeOptions.Append("All Objects. ");
                    // Under IncludeAll the set extra-object flags are listed as exclusions. Under
                    // IncludeOnlyListed the same text is appended to the included objects instead.
                    if (extraObjects != String.Empty) {
                        excludeOptions.Append("Objects: " + extraObjects + ". ");
                    }
                    break;
                case CompareProfile.FilterOptions.ExcludeAll:
                    excludeOptions.Append("All Objects. ");
                    break;
                case CompareProfile.FilterOptions.IncludeOnlyListed:
                    if (filterObjectsList == String.Empty && extraObjects == String.Empty) {
                        excludeOptions.Append("All Objects. ");
                    } else {
                        includeOptions.Append("Objects: " + Utils.ConcatWithDelimiter(filterObjectsList, extraObjects, ", ", true) + ". ");
                    }
                    break;
                case CompareProfile.FilterOptions.ExcludeListed:
                    includeOptions.Append("All Objects. ");
                    if (filterObjectsList != String.Empty) {
                        excludeOptions.Append("Objects: " + filterObjectsList + ". ");
                    }
                    break;
            }


            // Then Keyword options
            if (UseKeywordFilter) {
                string keywordsFilterShow = SplitMultipleStringInput(KeywordList, true);
                string keywordsFilterExcludeShow = SplitMultipleStringInput(KeywordExcludeList, true);

                if (keywordsFilterShow != String.Empty) {
                    includeOptions.Append("Keywords: " + keywordsFilterShow + ". ");
                }
                if (keywordsFilterExcludeShow != String.Empty) {
                    excludeOptions.Append("Keywords: " + keywordsFilterExcludeShow + ". ");
                }
            }



            // Page options
            if (SearchPages) {
                string pageTypeFilterShow = SplitMultipleStringInput(PageTypeIncludeList, false);
                string pageTypeFilterExcludeShow = SplitMultipleStringInput(PageTypeExcludeList, false);
                string pageNodeAliasPathsFilterShow = SplitMultipleStringInput(PageNodeAliasPathIncludeList, true);
                string pageNodeAliasPathsFilterExcludeShow = SplitMultipleStringInput(PageNodeAliasPathExcludeList, true);
                string excludeOutput = string.Empty;
                string includeOutput = string.Empty;

                if (pageTypeFilterShow != String.Empty) {
                    includeOutput = includeOutput + "Page Types: " + pageTypeFilterShow;
                }
                if (pageTypeFilterExcludeShow != String.Empty) {
                    excludeOutput = excludeOutput + "Page Types: " + pageTypeFilterExcludeShow;
                }

                if (pageNodeAliasPathsFilterShow != String.Empty) {
                    // The "|" separators are replaced with "\" below. When no page types are
                    // listed, the text starts with "| " and so begins with "\ ".
                    includeOutput = includeOutput + "| Aliases: " + pageNodeAliasPathsFilterShow;
                }
                if (pageNodeAliasPathsFilterExcludeShow != String.Empty) {
                    excludeOutput = excludeOutput + "| Aliases: " + pageNodeAliasPathsFilterExcludeShow;
                }

                // The max level is shown only for 0 or higher, which keeps the -1 "all levels"
                // default out of the text.
                if (PageMaximumNodeLevel >= 0) {
                    includeOutput = includeOutput + "| Max Level: " + PageMaximumNodeLevel.ToString();
                }
                if (!string.IsNullOrEmpty(excludeOutput)) {
                    excludeOptions.Append("Page Options: " + excludeOutput.Replace("|", "\\") + ". ");
                }
                if (!string.IsNullOrEmpty(includeOutput)) {
                    includeOptions.Append("Page Options: " + includeOutput.Replace("|", "\\") + ". ");
                } else {
                    includeOptions.Append("Pages, "); // collection no filters
                }
            } else {
                excludeOptions.Append("Pages, ");
            }



            // Custom tables
            if (SearchCustomTableData) {
                includeOptions.Append("Custom Table Data, ");
            } else {
                excludeOptions.Append("Custom Table Data, ");
            }



            // Column Filter option
            if (UseColumnFilter) {
                string columnFilterShow = SplitMultipleStringInput(ColumnExcludeList, true);
                if (columnFilterShow != String.Empty) {
                    excludeOptions.Append("Column Filter Exclude List: " + columnFilterShow + ". ");
                }
            }



            // FileSystem Search
            if (SearchFileSystem) {
                string folderListShow = SplitMultipleStringInput(FolderList, true);
                string folderExcludeListShow = SplitMultipleStringInput(FolderExcludeList, true);

                // If only an exclude list is set, "Files, " is still added to the includes, so the
                // exclusion reads as a subtraction from all files.
                if(folderListShow == String.Empty && folderExcludeListShow == String.Empty)
                    includeOptions.Append("Files, ");

                if (folderListShow != String.Empty) {
                    includeOptions.Append("Files: " + folderListShow + ". ");
                }
                if (folderExcludeListShow != String.Empty) {
                    if (folderListShow == String.Empty) {
                        includeOptions.Append("Files, ");
                    }
                    excludeOptions.Append("Files: " + folderExcludeListShow + ". ");
                }

                if (IgnoreConnectionStringInWebConfig) {
                    includeOptions.Append("Connection strings in web.config, ");
                }
            } else {
                excludeOptions.Append("Files, ");
            }



            // Database options
            if (SearchDatabaseObjects) {

                string ignoreDatabaseOptions = String.Empty;

                if (IgnoreDatabaseDboSchema) {
                    ignoreDatabaseOptions = ignoreDatabaseOptions + "Ignore Database DBO Schema, ";
                }
                if (IgnoreDatabaseCreateDiffs) {
                    ignoreDatabaseOptions = ignoreDatabaseOptions + "Ignore Database primary filegroup create info, ";
                }

                // With no database ignore options set, the plain label is shown; otherwise the
                // options are listed in brackets, with the trailing comma trimmed.
                if (String.IsNullOrEmpty(ignoreDatabaseOptions)) {
                    includeOptions.Append("Database Objects, ");
                } else {
                    includeOptions.Append("Database Settings (" + ignoreDatabaseOptions.TrimEnd(new[] { ' ', ',' }) + "), ");
                }

            } else {
                excludeOptions.Append("Database Objects, ");
            }



            // Trim options
            if (TrimValues) {
                options.Append("Standardize, ");
            }
            if (IgnoreWhitespace) {
                options.Append("Ignore Whitespace Differences, ");
            }
            if (IgnoreNewLineDifferences) {
                options.Append("Ignore New Line Differences, ");
            }
            if (IgnoreMacroSecuritySignature) {
                options.Append("Ignore Macro Security, ");
            }
            if (IgnoreRefTypeRequired) {
                options.Append("Ignore xrt Type Required, ");
            }
            if (IgnoreFieldTypeCustomUserControl) {
                options.Append("Ignore Fieldtype ChooseFieldTypeControl, ");
            }
            if (IgnoreWebPartPropertyIsMacroAttribute) {
                options.Append("Ignore webpart is macro attribute, ");
            }


            if (includeOptions.Length == 0) {
                includeOptions.Append("None. ");
            }
            if (excludeOptions.Length == 0) {
                excludeOptions.Append("None. ");
            }


            // TrimStart removes leading spaces and commas, but the trailing ", " of the last
            // option stays in the output.
            string searchOptions = options.ToString().TrimStart(new[] { ' ', ',' });

            return String.Format("INCLUDING:{0} EXCLUDING:{1} SEARCHING:{2}", includeOptions, excludeOptions, searchOptions);

        } // END ToString() method

        #endregion



        public enum ToolkitModule {
            Search = 0,
            Compare = 1
        }

        /// <summary>
        /// ExcludeAll is -1 and IncludeAll is 0. GetStringValue writes these numbers, and the form
        /// parser reads them back through Enum.Parse.
        /// </summary>
        public enum FilterOptions {
            ExcludeAll = -1,
            IncludeAll = 0,
            IncludeOnlyListed = 1,
            ExcludeListed = 2
        }
    }
}
