/*
 * Lowercase product codes, one per product, with the same member names as EventLogSources;
 * two-part codes use a dot, as in the premium tier.
 */
namespace VelbeTo.Core.Constants
{
    public class ProductCodes
    {
        public const string ConstantCare = "constant.care";
        public const string Connect = "connect";
        public const string Compare = "compare";
        public const string Search = "search";
        public const string Siteimprove = "siteimprove";
        public const string SiteimprovePremium = "siteimprove.premium";
    }
}
