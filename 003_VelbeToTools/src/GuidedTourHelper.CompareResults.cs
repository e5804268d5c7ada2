namespace VelbeTo.Tools
{
    public static partial class GuidedTourHelper
    {
        /// <summary>The hint of the compare results page before its first run; {0} the run button's text.</summary>
        public const string NoResultsMessageCompareResultsTemplate = "<p>Choose what to compare in the filter, then click <strong>{0}</strong> to compare the two sites of this project.</p>";
    }
}
