using System.Collections.Generic;

namespace VelbeTo.Tools.Utilities
{
    using VelbeTo.Core;
    using VelbeTo.Core.Models;
    using VelbeTo.Tools.Loadables.SettingsKeys;
    using VelbeTo.Tools.Models;
    using CMS.Helpers;

    public static partial class SubscriptionUtility
    {
        /// <summary>
        /// Whether the vendor's service accepts the stored serial number and API secret: it does when its
        /// subscription answer grants the toolkit's add-ons. Otherwise the result carries the service's
        /// message and the links the settings form shows in its no-match panel.
        /// </summary>
        public static SerialNumberAuthenticationInfo CheckForNoMatch()
        {
            dynamic subscriptionInfo = GetSubscriptionInfo(VersionInfo.Component.Tool);
            var members = (IDictionary<string, object>)subscriptionInfo;
            members.TryGetValue("Message", out object message);

            return new SerialNumberAuthenticationInfo
            {
                IsAuthenticated = (bool)subscriptionInfo.GetToolkitAddOns,
                IsSerialNumberEmpty = string.IsNullOrEmpty(ToolkitSettingsKey.GetValue<SerialNumber>()),
                IsApiSecretEmpty = string.IsNullOrEmpty(ToolkitSettingsKey.GetValue<ApiSecret>()),
                HeaderText = HTMLHelper.HTMLEncode(ValidationHelper.GetString(message, "The serial number and API secret were not accepted.")),
                ToolkitAdminUrl = Core.Constants.Urls.ToolkitAdminAccountInformationUrl,
                HelpLinkUrl = Core.Constants.Urls.HelpForSerialNumberUrl
            };
        }
    }
}
