/*
 * Clears the subscription cache and makes sure the custom settings exist, then opens the CMS
 * settings frameset with that settings category selected by its ID.
 */
using VelbeTo.Core;
using VelbeTo.Tools.Utilities;
using CMS.DataEngine;
using CMS.EventLog;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VelbeTo.Tools.Common.UI
{
    // This web form redirects to the settings page.
    public class SettingsRedirectWebForm : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            SubscriptionUtility.ClearCache();
            Settings.EnsureCustomSettingsExist();
            var category = VelbeTo.Core.Settings.GetSettingsCategory();
            // Response.Redirect ends the response here, so nothing after it runs for this request.
            Response.Redirect(string.Format("/CMSModules/System/System_Frameset.aspx?settingsKeys=&selectedCategoryId={0}", category.CategoryID));
        }
    }
}
