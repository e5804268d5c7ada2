/*
 * Numbered products from one; zero matches no member.
 */
namespace VelbeTo.Core.Enums
{
    public enum ProductEnum
    {
        Compare = 1,
        Search = 2,
        Connect = 3,
        Siteimprove = 4,
        SiteimprovePremium=5,
        ConstantCare=6
    }
}
