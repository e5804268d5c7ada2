/*
 * Wraps the two remote calls used to connect an agent: a version probe and an admin login that
 * returns a key. CheckVersion returns either the remote version text or, when the reply parses as
 * an error, a user-facing message, so callers must tell the two apart themselves.
 * AuthenticateAdminAndGenerateKey turns the JSON reply into a success flag and a key.
 */
namespace VelbeTo.Tools
{
    #region USINGS

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Web.Configuration;
    using System.Web.Script.Serialization;

    using CMS;
    using CMS.Base;
    using CMS.Core;
    using CMS.DataEngine;
    using CMS.EventLog;
    using CMS.Helpers;
    using CMS.Membership;
    using CMS.SiteProvider;

    using CMS.FormEngine;
    using VelbeTo.Core;
    using VelbeTo.Tools.Common;

    #endregion

    public class AgentInstallation
    {
        public AgentInstallation() { }

        /// <summary>
        /// Returns Agent version from target URL
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string CheckVersion(string url)
        {
            var result = ToolkitHelper.GetRemoteVersion(null, false, url);
            ErrorInfo info = new ErrorInfo();
            // Error JSON sets IsError; a plain version string leaves it unset and is returned
            // unchanged below.
            info.LoadPossibleJson(result);

            //remote exception
            if(info.IsError)
            {
                return ErrorInfoHelper.GetUserErrorMessage(info);
            }

            return result;
        }

        public static KeyValuePair<Boolean, String> AuthenticateAdminAndGenerateKey(string url, string user, string password)
        {
            try
            {
                var result = ToolkitHelper.GetEncryptionKey(url, @user, @password);
                JavaScriptSerializer js = new JavaScriptSerializer();
                Dictionary<string, string> deserialzedResult = js.Deserialize<Dictionary<string, string>>(result);

                return new KeyValuePair<bool, string>(Convert.ToBoolean(deserialzedResult["Success"]), deserialzedResult["Key"]);
            }
            catch (Exception)
            {
                // Any exception ends here, such as a missing Success or Key entry, or Success text
                // like "1" that Convert.ToBoolean rejects, so every failure reads as (false,
                // null); "True" or "false" in any case parse.
                return new KeyValuePair<bool, string>(false, null);
            }
        }
    }
}
