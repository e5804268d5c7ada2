/*
 * Holds fixed addresses for the service endpoints, the marketing and member sites, the account and
 * subscription pages, and help pages. As constants they are compiled into each caller, so changing
 * one means rebuilding those callers.
 */
namespace VelbeTo.Core.Constants
{
    /// <summary>
    /// Static URLs leading to assets
    /// </summary>
    public static class Urls
    {
        public const string ServiceUrl = @"https://app.product-portal.example/";
        public const string VelbeToService = @"https://services.product-portal.example/";
        public const string VelbeToMarketingSite = @"https://www.product-portal.example/";
        public const string VelbeToMemberSiteLoginUrl = @"https://www.product-portal.example/login";
        public const string ToolkitAdminAccountInformationUrl = @"https://www.product-portal.example/toolkit-admin#/account/information";
        public const string ToolkitAdminManageSubscriptionsUrl = @"https://www.product-portal.example/toolkit-admin#/account/subscription";
        /// <summary>
        /// These two point to help pages for entering a serial number and secret, and for
        /// installation.
        /// </summary>
        public const string HelpForSerialNumberUrl = @"https://www.product-portal.example/support/usage/toolkit/enter-your-serial-number-and-secret";
        public const string HelpForInstallationUrl = @"https://www.product-portal.example/support/installation";
    }
}
