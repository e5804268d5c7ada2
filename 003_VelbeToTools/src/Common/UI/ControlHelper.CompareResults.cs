namespace VelbeTo.Tools.Common.UI
{
    public static partial class ControlHelper
    {
        /// <summary>The view-state key of the compare results page that says whether its cache is kept or cleared.</summary>
        public const string CacheFlush = "CompareResults_CacheFlush";

        /// <summary>Values of <see cref="CacheFlush"/>: keep the cached compare results, or clear them.</summary>
        public const string Caching = "Caching";
        public const string CachingClear = "CachingClear";

        /// <summary>CSS classes of the clear-cache button: highlighted while results come from the cache.</summary>
        public const string BtnPrimary = "btn btn-primary";
        public const string BtnDefault = "btn btn-default";
    }
}
