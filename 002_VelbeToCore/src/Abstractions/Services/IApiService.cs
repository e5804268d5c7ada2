using VelbeTo.Core.Enums;
using VelbeTo.Core.Extensions;
using VelbeTo.Core.Models;

using CMS.SiteProvider;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelbeTo.Core.Abstractions.Services
{
    public interface IApiService
    {
        /// <summary>
        /// Base address that the path arguments of the Get, Post and Put methods are taken relative
        /// to.
        /// </summary>
        string ServiceUrl { get; }
        SiteInfo ApiSiteInfo { get; set; }

        /// <summary>
        /// Attempts to authenticate with the ApiUser's settings in the instance of the service
        /// </summary>
        /// <returns></returns>
        ApiUser Authenticate();

        Task<ApiUser> AuthenticateAsync();

        Task<ApiUser> AuthenticateAsync(string username, string password);

        /// <summary>
        /// Logs event data
        /// </summary>
        /// <param name="activityTypeEnum"></param>
        /// <param name="extension"></param>
        void LogExtensionActivity(ClientActivityTypeEnum activityTypeEnum, IExtension extension);

        /// <summary>
        /// Logs an activity not tied to an extension object. The site domain and additional info
        /// may be omitted.
        /// </summary>
        void LogActivity(ClientActivityTypeEnum activityTypeEnum, string source, string productCode, string siteDomain = null, string additionalInfo = null);

        /// <summary>
        /// Get Subscription elements
        /// </summary>
        /// <returns></returns>
        IEnumerable<ApiProduct> GetSubscriptionProducts();

        /// <summary>
        /// Callers set isRetry when calling again after a failed attempt.
        /// </summary>
        Task<T> GetAsync<T>(string path, object payload = null, bool isRetry = false);
        T Get<T>(string path, object payload = null, bool isRetry = false);


        Task PostAsync(string path, object payload);
        Task PutAsync(string path, object payload);
    }
}
