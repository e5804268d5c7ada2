using System;
using System.Web;
using System.Web.UI;
using CMS.SiteProvider;
using CMS.UIControls;
using VelbeTo.Core;

namespace VelbeTo.Tools
{
    /// <summary>
    /// Steps the module's list pages run on their first load: registering this site as a toolkit site,
    /// counting the toolkit sites, and the new-version check (once per session and component).
    /// </summary>
    public static class RunOnceHelper
    {
        public static int GetSiteCount()
        {
            return ToolkitSiteInfoProvider.GetToolkitSites().Count;
        }

        /// <summary>
        /// Adds this site as a toolkit site when no toolkit site has its URL; with setEncryptionKey,
        /// with this site's own key, so that its agent can be called at once (an entry of this site that
        /// has no key gets it then). Returns whether it was added.
        /// </summary>
        public static bool AddSelfSiteIfNeeded(bool setEncryptionKey)
        {
            ToolkitSiteInfo current = ToolkitSiteInfoProvider.GetCurrentSiteInfo();
            if (current != null)
            {
                if (setEncryptionKey && string.IsNullOrEmpty(current.ToolkitSiteEncryptionKey))
                {
                    current.ToolkitSiteEncryptionKey = CryptoHelper.GetLocalSiteKey();
                    ToolkitSiteInfoProvider.SetToolkitSiteInfo(current);
                }
                return false;
            }
            var site = new ToolkitSiteInfo
            {
                ToolkitSiteDisplayName = SiteContext.CurrentSite?.DisplayName ?? ToolkitHelper.GetCurrentSiteUrl(),
                ToolkitSiteUrl = ToolkitHelper.GetCurrentSiteUrl(),
                ToolkitSiteEncryptionKey = setEncryptionKey ? CryptoHelper.GetLocalSiteKey() : string.Empty
            };
            ToolkitSiteInfoProvider.SetToolkitSiteInfo(site);
            return true;
        }

        /// <summary>The site count, plus one when this site had to be added.</summary>
        public static int AddSelfSiteIfNeededGetNewSitecount(int siteCount)
        {
            return AddSelfSiteIfNeeded(true) ? siteCount + 1 : siteCount;
        }

        /// <summary>
        /// Asks the vendor service whether a newer version of the component exists, once per session,
        /// and shows a warning on the page when it does.
        /// </summary>
        public static void CheckForNewVersion(Page page, VersionInfo.Component component)
        {
            string sessionKey = "velbeto_versioncheck_" + component;
            if (HttpContext.Current?.Session == null || HttpContext.Current.Session[sessionKey] != null)
            {
                return;
            }
            HttpContext.Current.Session[sessionKey] = true;
            dynamic response = Services.CheckForNewVersion(component, false);
            try
            {
                var cmsPage = page as CMSPage;
                if (response != null && cmsPage != null && response.IsNewVersionAvailable == true)
                {
                    cmsPage.ShowWarning("A newer version of the toolkit is available: " + response.LatestVersion, string.Empty, string.Empty, false);
                }
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                // A reply without these members reports no newer version.
            }
        }
    }
}
