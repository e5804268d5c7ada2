/*
 * Plain data holders passed between the toolkit's request handling and its callers. Argument bags
 * carry an action, object type, id and compare profile into a request. Response objects carry
 * compared objects, skipped items, search hits and an error slot back out. None of these types
 * does work beyond storing values: two setters normalise their input, and the compare-list
 * response's constructors decide whether its lists start empty or are taken as given.
 * SearchResultInfo is filled in by SearchResultInfoProvider, which sets its weight, count and
 * excerpt.
 */
using System;
using System.Collections.Generic;

namespace VelbeTo.Core
{
    /// <summary>
    /// Response for a comparison run: CompareList holds the compared objects and SkippedList the
    /// items left out, each with a reason. IsCached is a flag the caller sets, and it is false
    /// unless set.
    /// </summary>
    public class RequestResponseCompareList : GenericResponse
    {
        /// <summary>
        /// Starts as a fresh ErrorInfo, so readers can inspect it without a null check unless a
        /// caller assigns null.
        /// </summary>
        private ErrorInfo _ErrorInfo = new ErrorInfo();
        private List<CompareObjectInfo> _CompareList;
        private List<SkippedItemInfo> _SkippedList;
        private bool _IsCached;

        /// <summary>
        /// Both lists start empty so callers can add to them directly; IsCached keeps its default
        /// of false.
        /// </summary>
        public RequestResponseCompareList()
        {
            this.CompareList = new List<CompareObjectInfo>();
            this.SkippedList = new List<SkippedItemInfo>();
        }

        /// <summary>
        /// The lists are stored as passed, not copied, so later changes made by the caller show
        /// here, and a null argument leaves that list null.
        /// </summary>
        public RequestResponseCompareList(List<CompareObjectInfo> compareObjectInfoList, List<SkippedItemInfo> skippedItemInfoList)
        {
            this.IsCached = false;
            this.CompareList = compareObjectInfoList;
            this.SkippedList = skippedItemInfoList;
        }

        public List<CompareObjectInfo> CompareList
        {
            get { return _CompareList; }
            set { _CompareList = value; }
        }

        public List<SkippedItemInfo> SkippedList
        {
            get { return _SkippedList; }
            set { _SkippedList = value; }
        }

        public ErrorInfo ErrorInfo
        {
            get { return _ErrorInfo; }
            set { _ErrorInfo = value; }
        }

        public bool IsCached
        {
            get { return _IsCached; }
            set { _IsCached = value; }
        }
    }

    public class RequestResponseSearch
    {
        /// <summary>
        /// Starts as a new ErrorInfo, as in the compare-list response.
        /// </summary>
        private ErrorInfo _ErrorInfo = new ErrorInfo();
        private List<SearchResultInfo> _SearchResultInfoList;
        private string _KenticoVersion;
        private string _Version;

        /// <summary>
        /// Leaves SearchResultInfoList null until it is set.
        /// </summary>
        public RequestResponseSearch()
        {
        }

        public RequestResponseSearch(List<SearchResultInfo> searchResultInfoList)
        {
            this.SearchResultInfoList = searchResultInfoList;
        }

        public List<SearchResultInfo> SearchResultInfoList
        {
            get { return _SearchResultInfoList; }
            set { _SearchResultInfoList = value; }
        }

        public ErrorInfo ErrorInfo
        {
            get { return _ErrorInfo; }
            set { _ErrorInfo = value; }
        }

        public string KenticoVersion
        {
            get { return _KenticoVersion; }
            set { _KenticoVersion = value; }
        }

        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }
    }

    /// <summary>
    /// Arguments of a search request; SearchResultInfoProvider matches the search terms carried on
    /// Profile, not the SearchTerms string here.
    /// </summary>
    public class SearchRequestArguments
    {
        private string _Action;
        public string Action
        {
            get { return _Action; }
            // Normalised on assignment, so " Compare " is stored as "compare" and later checks can
            // match a single lower-case form. A null value throws NullReferenceException, and
            // ToLower follows the current culture.
            set { _Action = value.ToLower().Trim(); }
        }

        private string _Type;
        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        private string _Id;
        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        private CompareProfile _Profile;
        public CompareProfile Profile
        {
            get { return _Profile; }
            set { _Profile = value; }
        }

        private string _SearchTerms;
        public string SearchTerms
        {
            get { return _SearchTerms; }
            set { _SearchTerms = value; }
        }
    }

    /// <summary>
    /// One search hit. GetResultIfFound sets Count (occurrences of the first search term),
    /// ResultWeight and Context (a cleaned excerpt of up to 200 characters). AddToResults then
    /// fills ID, Type, Name, FullName, Display and TimeStamp from the compared object.
    /// </summary>
    public class SearchResultInfo
    {
        private int _Count;
        private Guid _ObjectGUID;
        private string _ID;
        private string _Type;
        private string _Name;
        private string _FullName;
        private string _Display;
        private string _Context;
        private int _ResultWeight;
        private DateTime _TimeStamp;

        public int Count
        {
            get { return _Count; }
            set { _Count = value; }
        }

        public Guid ObjectGUID
        {
            get { return _ObjectGUID; }
            set { _ObjectGUID = value; }
        }

        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string FullName
        {
            get { return _FullName; }
            set { _FullName = value; }
        }

        public string Display
        {
            get { return _Display; }
            set { _Display = value; }
        }

        public string Context
        {
            get { return _Context; }
            set { _Context = value; }
        }

        public int ResultWeight
        {
            get { return _ResultWeight; }
            set { _ResultWeight = value; }
        }

        public DateTime TimeStamp
        {
            get { return _TimeStamp; }
            set { _TimeStamp = value; }
        }
    }

    /// <summary>
    /// A compared item left out of the result, with the reason given as free text.
    /// </summary>
    public class SkippedItemInfo
    {
        private string _Name;
        private string _Reason;

        public SkippedItemInfo()
        {
        }

        public SkippedItemInfo(string name, string reason)
        {
            this.Name = name;
            this.Reason = reason;
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Reason
        {
            get { return _Reason; }
            set { _Reason = value; }
        }
    }

    /// <summary>
    /// Arguments of a toolkit request. Action is normalised as in SearchRequestArguments, and Args
    /// is left dynamic so each action can read its own members at run time.
    /// </summary>
    public class ToolkitRequestArguments
    {
        private string _Action;
        public string Action
        {
            get { return _Action; }
            // Trimmed and lower-cased like SearchRequestArguments.Action; a null value throws.
            set { _Action = value.ToLower().Trim(); }
        }

        private string _Type;
        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        private string _Id;
        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        private CompareProfile _Profile;
        public CompareProfile Profile
        {
            get { return _Profile; }
            set { _Profile = value; }
        }

        private dynamic _Args;
        public dynamic Args
        {
            get { return _Args; }
            set { _Args = value; }
        }

        private string _AdditionalInfoString1;
        public string AdditionalInfoString1
        {
            get { return _AdditionalInfoString1; }
            set { _AdditionalInfoString1 = value; }
        }
    }
}
