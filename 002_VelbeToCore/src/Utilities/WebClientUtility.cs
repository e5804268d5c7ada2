using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace VelbeTo.Core.Utilities {
    public static class WebClientUtility {

        /// <summary>
        /// Accounts for security issues where multiple sites do not support TLS 1.2 so the
        /// default protocol type in .NET needs over write with Tls12.
        /// 
        /// https://support.microsoft.com/en-us/help/3140245/update-to-enable-tls-1-1-and-tls-1-2-as-a-default-secure-protocols-in-wi
        /// </summary>
        public static void SetSecurityProtocol() {
            // This is a process-wide setting that replaces every other enabled protocol for all
            // later connections in the AppDomain, not just the ones made here.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Sends the provided json to the endpoint to process.
        /// </summary>
        /// <param name="url">The endpoint url.</param>
        /// <param name="json">The post content json.</param>
        /// <param name="authorizationHeaderValue">The authorization header value.</param>
        /// <returns>Result from the post.</returns>
        public static string Post(string url, string json, string authorizationHeaderValue = "") {
            // Set before every request, so the protocol holds even if other code changed it in the
            // meantime.
            SetSecurityProtocol();

            string result = "";

            using (var client = new WebClient()) {

                // The body is always declared as JSON. The parameter overload relies on this
                // because it sends JSON, not form encoding.
                client.Headers[HttpRequestHeader.ContentType] = "application/json";

                if (!string.IsNullOrEmpty(authorizationHeaderValue)) {
                    client.Headers.Add(HttpRequestHeader.Authorization, authorizationHeaderValue);
                }

                // The body is sent as UTF-8 and the response is decoded as UTF-8 whatever charset
                // the server reports. A non-success status makes WebClient throw a WebException
                // instead of returning.
                var resultBytes = client.UploadData(url, "POST", Encoding.UTF8.GetBytes(json));
                result = Encoding.UTF8.GetString(resultBytes);

            }

            return result;
        }

        /// <summary>
        /// An overload that will take a name-value collection to send to the endpoint and attempt 
        /// to process.
        /// </summary>
        /// <param name="url">The endpoint url.</param>
        /// <param name="paramaters">The parameters.</param>
        /// <param name="authorizationHeaderValue">The authorization header value.</param>
        /// <returns>Result from the post.</returns>
        public static string Post(string url, NameValueCollection paramaters, string authorizationHeaderValue = "") {
            // The collection is serialized to JSON and sent through the string overload, so the
            // same headers and protocol apply.
            return Post(url, JsonUtility.ConvertToJson(paramaters), authorizationHeaderValue);
        }

        /// <summary>
        /// Similar to previous methods, this one takes the return value and deserializes it into an object
        /// that is expected.
        /// </summary>
        /// <typeparam name="T">Generic type that is expected to be returned</typeparam>
        /// <param name="url">The endpoint url.</param>
        /// <param name="jsonToPost">The json to post.</param>
        /// <param name="authorizationHeaderValue">The authorization header value.</param>
        /// <returns>The generic type of object returned from the endpoint.</returns>
        public static T PostJsonObject<T>(string url, string jsonToPost, string authorizationHeaderValue = "") where T : class {
            var response = Post(url, jsonToPost, authorizationHeaderValue);
            // An empty response body gives null instead of being handed to the deserializer.
            return !string.IsNullOrEmpty(response) ? JsonUtility.GetObjectFromJson<T>(response) : null;
        }

        /// <summary>
        /// Retrieves the result of a get query to the endpoint.
        /// </summary>
        /// <param name="url">The endpoint url.</param>
        /// <param name="authorizationHeaderValue">The authorization header value.</param>
        /// <returns>Result from the get.</returns>
        public static string Get(string url, string authorizationHeaderValue = "") {
            SetSecurityProtocol();
            string result = "";

            using (var client = new WebClient()) {

                // The header is added only when a value is given, so the default "" sends no
                // Authorization header.
                if (!string.IsNullOrEmpty(authorizationHeaderValue)) {
                    client.Headers.Add(HttpRequestHeader.Authorization, authorizationHeaderValue);
                }

                // Without a charset in the response, DownloadString decodes with the client's
                // Encoding, UTF-8 as in Post. A non-success status throws.
                client.Encoding = Encoding.UTF8;
                result = client.DownloadString(url);                

            }

            return result;
        }

        /// <summary>
        /// An overload that will convert the json result into an object based on the generic type provided.
        /// </summary>
        /// <typeparam name="T">Generic type t</typeparam>
        /// <param name="url">The endpoint url.</param>
        /// <param name="authorizationHeaderValue">The authorization header value.</param>
        /// <returns>The object of generic type t.</returns>
        public static T GetObjectFromJson<T>(string url, string authorizationHeaderValue = "") where T : class {
            var response = Get(url, authorizationHeaderValue);
            // An empty body gives null, the same as in PostJsonObject.
            return !string.IsNullOrEmpty(response) ? JsonUtility.GetObjectFromJson<T>(response) : null;
        }
    }
}
