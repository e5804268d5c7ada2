/*
 * Fetches a component's subscription details from a remote service, caches them encrypted under
 * the "subscriptioninfo" key, and then derives add-on and serial-number flags from them.
 * GetSubscriptionInfo either loads fresh data, encrypting it into the cache and the settings, or
 * reads the cached string back through DecryptLicense with the same global base key. When the data
 * is empty or an exception occurs, GetDefaultSubscriptionInfo supplies a fallback object.
 * ClearCache drops the shared cache key so that the next GetSubscriptionInfo call contacts the
 * service again.
 */
using System;

namespace VelbeTo.Tools.Utilities
{
    using VelbeTo.Core;
    using CMS.Helpers;
    using System.Dynamic;

    public static partial class SubscriptionUtility
    {
        public static void ClearCache()
        {
            CacheHelper.ClearCache("subscriptioninfo", false, true);
        }

        /// <summary>
        /// Builds a fallback object from a one-property JSON literal with the key set to false,
        /// then adds flags. Passing "SerialNumberNeeded" grants add-ons with a five-day grace
        /// period. Any other key, including "UpdateRequired", disables add-ons and marks an update
        /// as required, which overwrites the initial false when the key is "UpdateRequired".
        /// </summary>
        private static dynamic GetDefaultSubscriptionInfo(string key = "SerialNumberNeeded")
        {
            dynamic subscriptionInfo = DynamicJson.Deserialize(string.Format("{{\"{0}\":false}}", key));
            subscriptionInfo.GetToolkitAddOns = false;
            switch (key)
            {
                case "SerialNumberNeeded":
                    {
                        subscriptionInfo.GetToolkitAddOns = true;
                        subscriptionInfo.UpdateRequired = false;
                        subscriptionInfo.SerialNumberNeededMessage = null;
                        // GetSubscriptionInfo later turns this date into days left. At 10:00
                        // today, a date five days ahead gives a span of 4 days 14 hours, so 4 days
                        // are left.
                        subscriptionInfo.SerialNumberNeededNextCheck = DateTime.Today.AddDays(5);
                        break;
                    }
                case "UpdateRequired":
                default:
                    {
                        subscriptionInfo.GetToolkitAddOns = false;
                        subscriptionInfo.UpdateRequired = true;
                        subscriptionInfo.SerialNumberNeeded = false;
                        subscriptionInfo.SerialNumberNeededExpired = false;
                        break;
                    }
            }
            return subscriptionInfo;
        }

        public static dynamic GetSubscriptionInfo(VersionInfo.Component ComponentType)
        {
            dynamic subscriptionInfo = new ExpandoObject();
            try
            {
                var encryptedLicense = string.Empty;
                // Caches the encrypted string for 10 minutes under the same key that ClearCache
                // removes. LoadData is true when there is no cached value and the service has to
                // be called.
                using (var cs = new CachedSection<string>(ref encryptedLicense, 10, true, null, "subscriptioninfo"))
                {
                    if (cs.LoadData)
                    {
                        dynamic data = new ExpandoObject();
                        // Get current version number
                        var version = VersionInfo.GetComponentVersion(ComponentType);
                        data.ComponentType = ComponentType.ToString();
                        data.ComponentVersion = version.ToString();
                        // Get current subscription info
                        subscriptionInfo = Services.GetInfoGeneric("getsubscriptioninfo", data);
                        // Check response
                        if (!Services.IsResponseEmpty(subscriptionInfo))
                        {
                            // The serialized response is encrypted with the global base key, so
                            // DecryptLicense must use that same key to read the cached copy back.
                            encryptedLicense = CryptoHelper.Encrypt((string)DynamicJson.Serialize(subscriptionInfo), CryptoHelper.GetGlobalBaseKey());
                            cs.Data = encryptedLicense;
                            Settings.SetLicense(encryptedLicense);
                        }
                        else if (subscriptionInfo == null)
                        {
                            // A null response falls back to the grace-period defaults rather than
                            // the update-required ones. cs.Data is not set on this path.
                            subscriptionInfo = GetDefaultSubscriptionInfo("SerialNumberNeeded");
                            Services.TrackError("getsubscriptioninfo", null, "Remote response with subscription information was empty");
                        }
                    }
                    else
                    {
                        encryptedLicense = cs.Data;
                        if (!Services.IsResponseEmpty(encryptedLicense, false))
                        {
                            subscriptionInfo = DecryptLicense(encryptedLicense);
                        }
                    }
                }
                // Check for error
                if (Services.IsResponseEmpty(subscriptionInfo))
                {
                    // Any result that the service helper reports as empty, whether fresh or from
                    // the cache, is replaced with the update-required defaults.
                    subscriptionInfo = GetDefaultSubscriptionInfo("UpdateRequired");
                    Services.TrackWarning("getsubscriptioninfo", null, "Remote response with subscription information was empty");
                }
                if (subscriptionInfo != null)
                {
                    // Cleared before the status checks, so only the "UpdateRequired" branch,
                    // through the defaults, can set it back to true.
                    subscriptionInfo.UpdateRequired = false;
                    // Check for required update
                    if (subscriptionInfo.Status == "UpdateRequired")
                    {
                        subscriptionInfo = GetDefaultSubscriptionInfo(subscriptionInfo.Status);
                        Services.TrackWarning("getsubscriptioninfo", null, "Subscription requires an update");
                    }
                    else if (subscriptionInfo.SerialNumberNeededMessage != null)
                    {
                        subscriptionInfo.GetToolkitAddOns = true;
                        subscriptionInfo.SerialNumberNeeded = false;
                    }
                    else if (subscriptionInfo.SerialNumberNeededNextCheck != null)
                    {
                        subscriptionInfo.SerialNumberNeeded = true;
                        // Check remaining days until a serial number is needed
                        subscriptionInfo.SerialNumberNeededDaysLeft = (subscriptionInfo.SerialNumberNeededNextCheck - DateTime.Now).Days;
                        if (subscriptionInfo.SerialNumberNeededDaysLeft > 0)
                        {
                            subscriptionInfo.SerialNumberNeededDaysLeft = Math.Abs(subscriptionInfo.SerialNumberNeededDaysLeft);
                            subscriptionInfo.GetToolkitAddOns = true;
                            subscriptionInfo.SerialNumberNeededExpired = false;
                        }
                        else
                        {
                            subscriptionInfo.SerialNumberNeededDaysLeft = 0;
                            subscriptionInfo.GetToolkitAddOns = false;
                            subscriptionInfo.SerialNumberNeededExpired = true;
                        }
                    }
                    return subscriptionInfo;
                }
            } catch (Exception ex) {
                // Any failure, including a decryption, deserialization or service error, is logged
                // and answered with the update-required defaults.
                Services.TrackError("getsubscriptioninfo", ex, null);
                subscriptionInfo = GetDefaultSubscriptionInfo("UpdateRequired");
                return subscriptionInfo;
            }
            // Reached when no object was left to return after the checks above.
            return GetDefaultSubscriptionInfo("UpdateRequired");
        }

        /// <summary>
        /// Reverses the encryption applied when caching, using the same global base key, and parses
        /// the JSON back into a dynamic object.
        /// </summary>
        private static dynamic DecryptLicense(string encryptedJson)
        {
            return DynamicJson.Deserialize(CryptoHelper.Decrypt(encryptedJson, CryptoHelper.GetGlobalBaseKey()));
        }
    }
}
