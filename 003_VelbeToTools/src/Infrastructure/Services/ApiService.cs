/*
 * A client for a remote HTTP API. The constructor takes the base address from an app setting.
 * Authentication posts a serial number and secret, read from toolkit settings, together with a
 * hashed machine identifier, and the returned bearer token is saved back into the settings. GET,
 * POST and PUT calls read that saved token and request a new one when it is empty. The synchronous
 * and string/JSON GET variants, and the synchronous POST, retry once on any failure after
 * re-authenticating. Before settings are read or written, ApiSiteInfo (when set) is made the
 * current site, so the settings used are per site.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using VelbeTo.Core;
using VelbeTo.Core.Abstractions;
using VelbeTo.Core.Abstractions.Services;
using VelbeTo.Core.Enums;
using VelbeTo.Core.Extensions;
using VelbeTo.Core.Models;
using VelbeTo.Core.Utilities;
using VelbeTo.Tools.Loadables.SettingsKeys;

using CMS.Base;
using CMS.EventLog;
using CMS.SiteProvider;

using Flurl;
using Flurl.Http;

namespace VelbeTo.Tools.Infrastructure.Services
{
    public class ApiService : IApiService
    {
        /// <summary>
        /// When not null, EnsureSiteContext assigns this to SiteContext.CurrentSite before each
        /// settings access, so the serial, secret and token are read and written for this site.
        /// </summary>
        private SiteInfo _apiSiteInfo;

        /// <summary>
        /// Default base address, kept unless the constructor finds a non-empty app setting.
        /// </summary>
        private string _serviceUrl = "http://localhost:37311";

        public ApiService()
        {
            // A null or empty setting leaves the localhost default in place.
            var url = SettingsUtility.GetAppSetting("BelnoVelAPI_URL");
            if (url != null && !string.IsNullOrEmpty(url.ToString()))
            {
                ServiceUrl = url.ToString();
            }
        }

        public string ServiceUrl
        {
            get { return _serviceUrl; }
            set { _serviceUrl = value; }
        }

        public SiteInfo ApiSiteInfo
        {
            get { return _apiSiteInfo; }
            set { _apiSiteInfo = value; }
        }

        /// <summary>
        /// Validation happens before any network call, so a missing serial or secret throws
        /// NullReferenceException. An HTTP failure instead comes back as null, because the inner
        /// overload catches it. Only a non-empty token is persisted.
        /// </summary>
        public async Task<ApiUser> AuthenticateAsync()
        {
            EnsureSiteContext();

            var serial = ToolkitSettingsKey.GetValue<SerialNumber>();
            if (string.IsNullOrEmpty(serial))
                throw new NullReferenceException(
                    "Auth Error. Serial Number field must not be left empty.");

            var secret = ToolkitSettingsKey.GetValue<ApiSecret>();
            if (string.IsNullOrEmpty(secret))
                throw new NullReferenceException(
                    "Auth Error. Secret field must not be left empty.");

            var apiUser = await AuthenticateAsync(serial, secret);
            if (apiUser != null && !string.IsNullOrEmpty(apiUser.Token))
            {
                SetApiUserToken(apiUser.Token);
            }

            return apiUser;
        }

        /// <summary>
        /// Synchronous twin of AuthenticateAsync(); same validation, same persistence rule, and
        /// null on HTTP failure.
        /// </summary>
        public ApiUser Authenticate()
        {
            EnsureSiteContext();

            var serial = ToolkitSettingsKey.GetValue<SerialNumber>();
            if (string.IsNullOrEmpty(serial))
                throw new NullReferenceException(
                    "Auth Error. Serial Number field must not be left empty.");

            var secret = ToolkitSettingsKey.GetValue<ApiSecret>();
            if (string.IsNullOrEmpty(secret))
                throw new NullReferenceException(
                    "Auth Error. Secret field must not be left empty.");

            var apiUser = Authenticate(serial, secret);
            if (apiUser != null && !string.IsNullOrEmpty(apiUser.Token))
            {
                SetApiUserToken(apiUser.Token);
            }

            return apiUser;
        }

        /// <summary>
        /// Posts the credentials as JSON with a 5-second timeout and deserialises the reply into
        /// ApiUser. Any exception is logged to the event log and turned into null. This overload
        /// stores nothing; only the parameterless callers save the token.
        /// </summary>
        public async Task<ApiUser> AuthenticateAsync(string username, string password)
        {
            try
            {
                return await ServiceUrl.AppendPathSegment("/api/v1/client/authenticate", false)
                    .WithTimeout(5)
                    .PostJsonAsync(new
                    {
                        Username = username,
                        Password = password,
                        GrantType = "password",
                        ClientId = GenerateMachineID()
                    })
                    .ReceiveJson<ApiUser>();
            }
            catch (Exception ex)
            {
                EventLogProvider.LogException(Constants.AppCode, "API AUTH", ex);
                return null;
            }
        }

        /// <summary>
        /// Blocks on .Result, so a failed request surfaces as an AggregateException, which the same
        /// catch logs before returning null.
        /// </summary>
        public ApiUser Authenticate(string username, string password)
        {
            try
            {
                return ServiceUrl.AppendPathSegment("/api/v1/client/authenticate", false)
                    .WithTimeout(5)
                    .PostJsonAsync(new
                    {
                        Username = username,
                        Password = password,
                        GrantType = "password",
                        ClientId = GenerateMachineID()
                    })
                    .ReceiveJson<ApiUser>()
                    .Result;
            }
            catch (Exception ex)
            {
                EventLogProvider.LogException(Constants.AppCode, "API AUTH", ex);
                return null;
            }
        }

        /// <summary>
        /// Sends the same request to the same endpoint as AuthenticateAsync(username, password)
        /// and, like it, does not store the returned token.
        /// </summary>
        public async Task<ApiUser> AdminAuthenticateAsync(string username, string password)
        {
            try
            {
                return await ServiceUrl.AppendPathSegment("/api/v1/client/authenticate", false)
                    .WithTimeout(5)
                    .PostJsonAsync(
                        new
                        {
                            Username = username,
                            Password = password,
                            GrantType = "password",
                            ClientId = GenerateMachineID()
                        })
                    .ReceiveJson<ApiUser>();
            }
            catch (Exception ex)
            {
                EventLogProvider.LogException(Constants.AppCode, "API AUTH", ex);
                return null;
            }
        }

        /// <summary>
        /// Only reads the bearer token currently stored for the site; it never contacts the API,
        /// and the value may be empty.
        /// </summary>
        private string EnsureWebAppToken()
        {
            EnsureSiteContext();

            return ToolkitSettingsKey.GetValue<BearerToken>();
        }

        private void SetApiUserToken(string value)
        {
            EnsureSiteContext();

            ToolkitSettingsKey.SetValue<BearerToken>(value);
        }

        /// <summary>
        /// Re-authenticates when the stored token is empty or a refresh is forced, then reads the
        /// setting again. If authentication failed, the old or empty value is returned unchanged.
        /// </summary>
        private async Task<string> GetApiUserTokenAsync(bool refresh)
        {
            var token = EnsureWebAppToken();

            if (string.IsNullOrEmpty(token) || refresh)
            {
                await UpdateApiUserTokenAsync();
            }

            return EnsureWebAppToken();
        }

        /// <summary>
        /// Synchronous counterpart of GetApiUserTokenAsync with the same refresh rule.
        /// </summary>
        private string GetApiUserToken(bool refresh)
        {
            var token = EnsureWebAppToken();

            if (string.IsNullOrEmpty(token) || refresh)
            {
                UpdateApiUserToken();
                token = EnsureWebAppToken();
            }

            return token;
        }

        /// <summary>
        /// AuthenticateAsync already saves non-empty tokens; this saves apiUser.Token again
        /// whenever a user object came back. Exceptions, such as the missing serial or secret
        /// error, are swallowed and logged as warnings unless the message contains "404".
        /// </summary>
        private async Task UpdateApiUserTokenAsync()
        {
            try
            {
                var apiUser = await AuthenticateAsync();

                if (apiUser != null)
                {
                    SetApiUserToken(apiUser.Token);
                }
            }
            catch (Exception ex)
            {
                if (!ex.Message.Contains("404"))
                {
                    EventLogProvider.LogWarning(Constants.AppCode, "API AUTH", ex, 0, null);
                }
            }
        }

        /// <summary>
        /// Synchronous version with identical catching and logging.
        /// </summary>
        private void UpdateApiUserToken()
        {
            try
            {
                var apiUser = Authenticate();

                if (apiUser != null)
                {
                    SetApiUserToken(apiUser.Token);
                }
            }
            catch (Exception ex)
            {
                if (!ex.Message.Contains("404"))
                {
                    EventLogProvider.LogWarning(Constants.AppCode, "API AUTH", ex, 0, null);
                }
            }
        }

        /// <summary>
        /// GrantType and ClientId travel as query parameters. Because this goes through Get, a
        /// failure on both attempts returns null instead of throwing.
        /// </summary>
        public IEnumerable<ApiProduct> GetSubscriptionProducts()
        {
            return Get<List<ApiProduct>>("api/v1/client/get-products", new
            {
                GrantType = "password",
                ClientId = GenerateMachineID()
            });
        }

        private string MaskDomain(string domain)
        {
            EnsureSiteContext();

            if (string.IsNullOrEmpty(domain))
            {
                domain = SiteContext.CurrentSite.DomainName;
            }

            if (string.IsNullOrEmpty(domain))
            {
                return "NO DOMAIN NAME PROVIDED";
            }

            domain = domain.ToLower().Replace("http://", string.Empty);

            if (domain.Contains("localhost"))
                return "localhost";

            if (domain.Length >= 5)
                return domain.Substring(0, 3) + new string('*', domain.Length - 3);

            return domain.Substring(0, 2) + new string('*', domain.Length - 2);
        }

        /// <summary>
        /// The extension's module name becomes the log source, and no domain is passed, so
        /// MaskDomain falls back to the current site's domain. The additional text describes the
        /// hosting environment, one CRLF-terminated line per value.
        /// </summary>
        public void LogExtensionActivity(
            ClientActivityTypeEnum activityTypeEnum,
            IExtension extension)
        {
            LogActivity(activityTypeEnum, extension.ModuleName, extension.ProductCode, null,
                $"Extension Version: {extension.Version}\r\n" +
                $"Extension Name: {extension.ModuleName}\r\n" +
                $"Is Running On Azure: {SystemContext.IsRunningOnAzure}\r\n" +
                $"Is Web Application Project: {SystemContext.IsWebApplicationProject}\r\n" +
                $"Is Web Site: {SystemContext.IsWebSite}\r\n" +
                $"Is Precompiled Website: {SystemContext.IsPrecompiledWebsite}\r\n");
        }

        public void LogActivity(
            ClientActivityTypeEnum activityTypeEnum,
            string source,
            string productCode = null,
            string siteDomain = null,
            string additionalInfo = null)
        {
            // Settings reads, domain masking and the post are all inside this try, so a failing
            // activity log does not reach the caller. Post itself also swallows HTTP failures.
            try
            {
                var serial = ToolkitSettingsKey.GetValue<SerialNumber>();
                Post("api/v1/client/add-logs", new
                {
                    Source = source,
                    SerialNumber = serial,
                    ActivityType = activityTypeEnum,
                    ProductCode = productCode,
                    ClientId = GenerateMachineID(),
                    AdditionalInfo = "Source: " + MaskDomain(siteDomain) + "\r\n" + additionalInfo
                });
            }
            catch (Exception)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Joins several host and application path values with "|" and hashes the result, so
        /// repeated calls in the same running instance send the same ClientId to the API.
        /// </summary>
        private string GenerateMachineID()
        {
            return CryptoHelper.GenerateHash(
                SystemContext.GenerateUniqueInstanceName() + "|" +
                SystemContext.MachineName + "|" +
                SystemContext.InstanceName + "|" +
                SystemContext.ApplicationPath + "|" +
                SystemContext.WebApplicationVirtualPath + "|" +
                SystemContext.ApplicationPath + "|" +
                SystemContext.WebApplicationPhysicalPath);
        }

        /// <summary>
        /// The first attempt uses the stored token, authenticating only if it is empty. Any
        /// exception triggers one recursive retry with isRetry true, which forces a new token
        /// first. A second failure returns an empty string.
        /// </summary>
        public async Task<string> GetStringAsync(string path, object payload = null, bool isRetry = false)
        {
            EnsureSiteContext();

            var bearerToken = await GetApiUserTokenAsync(isRetry);
            var output = string.Empty;
            try
            {
                var request = ServiceUrl.AppendPathSegment(path, false)
                    .WithOAuthBearerToken(bearerToken)
                    .WithTimeout(5);

                // The payload object's properties are sent as query-string parameters.
                if (payload != null)
                {
                    request = request.SetQueryParams(payload);
                }

                return await request.GetStringAsync();
            }
            catch (Exception)
            {
                if (isRetry)
                {
                    return output;
                }
                return await GetStringAsync(path, payload, true);
            }
        }

        /// <summary>
        /// Same retry scheme as GetStringAsync. A second failure returns default(T), which is null
        /// for reference types.
        /// </summary>
        public async Task<T> GetAsync<T>(string path, object payload = null, bool isRetry = false)
        {
            EnsureSiteContext();

            var bearerToken = await GetApiUserTokenAsync(isRetry);
            var output = default(T);
            try
            {
                var request = ServiceUrl.AppendPathSegment(path, false)
                    .WithOAuthBearerToken(bearerToken)
                    .WithTimeout(5);

                if (payload != null)
                {
                    request = request.SetQueryParams(payload);
                }

                return await request.GetJsonAsync<T>();
            }
            catch (Exception)
            {
                if (isRetry)
                {
                    return output;
                }

                return await GetAsync<T>(path, payload, true);
            }
        }

        /// <summary>
        /// The token logic is written out inline but matches GetApiUserToken. Blocking on .Result
        /// wraps request failures in AggregateException, which the catch handles the same way.
        /// </summary>
        public T Get<T>(string path, object payload = null, bool isRetry = false)
        {
            EnsureSiteContext();

            var bearerToken = EnsureWebAppToken();

            if (string.IsNullOrEmpty(bearerToken) || isRetry)
            {
                UpdateApiUserToken();
                bearerToken = EnsureWebAppToken();
            }

            var output = default(T);
            try
            {
                var request = ServiceUrl.AppendPathSegment(path, false)
                    .WithOAuthBearerToken(bearerToken)
                    .WithTimeout(5);

                if (payload != null)
                {
                    request = request.SetQueryParams(payload);
                }

                return request.GetJsonAsync<T>()
                    .Result;
            }
            catch (Exception)
            {
                if (isRetry)
                {
                    return output;
                }
                return Get<T>(path, payload, true);
            }
        }

        /// <summary>
        /// This assigns the global SiteContext.CurrentSite and leaves it set after the call
        /// returns.
        /// </summary>
        private void EnsureSiteContext()
        {
            if (ApiSiteInfo != null)
                SiteContext.CurrentSite = ApiSiteInfo;
        }

        /// <summary>
        /// No catch and no retry here: failures propagate to the caller, and a new token is
        /// requested only when the stored one is empty.
        /// </summary>
        public async Task PostAsync(string path, object payload)
        {
            EnsureSiteContext();

            var bearerToken = await GetApiUserTokenAsync(false);
            await ServiceUrl.AppendPathSegment(path, false)
                .WithOAuthBearerToken(bearerToken)
                .WithTimeout(5)
                .PostJsonAsync(payload);
        }

        /// <summary>
        /// A catch here triggers one retry, which re-authenticates first, and a second failure is
        /// ignored silently.
        /// </summary>
        public void Post(string path, object payload, bool isRetry = false)
        {
            EnsureSiteContext();

            // Passing isRetry forces re-authentication, so the second attempt runs with a freshly
            // requested token.
            var bearerToken = GetApiUserToken(isRetry);
            try
            {
                ServiceUrl.AppendPathSegment(path, false)
                    .WithOAuthBearerToken(bearerToken)
                    .WithTimeout(5)
                    .PostJsonAsync(payload)
                    .Wait();
            }
            catch (Exception)
            {
                if (isRetry)
                {
                    return;
                }
                // Recursion is limited to one level because the retry call passes true.
                Post(path, payload, true);
            }
        }

        /// <summary>
        /// Same behaviour as PostAsync but sends PUT: no retry, and exceptions reach the caller.
        /// </summary>
        public async Task PutAsync(string path, object payload)
        {
            EnsureSiteContext();

            var bearerToken = await GetApiUserTokenAsync(false);
            await ServiceUrl.AppendPathSegment(path, false)
                .WithOAuthBearerToken(bearerToken)
                .WithTimeout(5)
                .PutJsonAsync(payload);
        }
    }
}
