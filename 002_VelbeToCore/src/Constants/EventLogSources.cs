/*
 * String constants naming log sources: one toolkit-wide name and one per product, with the same
 * member names as ProductCodes.
 */
namespace VelbeTo.Core.Constants
{
    public class EventLogSources
    {
        public const string ToolkitCommon = "Toolkit for Kentico";
        public const string ConstantCare = "ConstantCare";
        public const string Connect = "Connect";
        public const string Compare = "Compare";
        public const string Search = "Search";
        public const string Siteimprove = "Siteimprove";
        /// <summary>
        /// Premium gets its own source, separate from the base Siteimprove entry.
        /// </summary>
        public const string SiteimprovePremium = "SiteimprovePremium";
    }
}
