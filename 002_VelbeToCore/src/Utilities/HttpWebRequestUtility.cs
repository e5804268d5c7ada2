/*
 * Thin wrappers over HttpWebRequest for GET and POST calls with an optional Authorization header.
 * Other helpers read a response body as text and deserialize it from JSON through JsonUtility. Get
 * sets the process-wide TLS protocols before connecting. The response returned by Get or Post goes
 * to GetDataFromResponse or GetObjectFromResponse, and both of these close it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace VelbeTo.Core.Utilities
{
    public static class HttpWebRequestUtility
    {
        public static HttpWebResponse Get(string url, string authorizationHeaderValue = "")
        {
            SecurityProtocolUtility.SetSecurityProtocol();

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            if (!string.IsNullOrEmpty(authorizationHeaderValue))
            {
                request.Headers.Add(HttpRequestHeader.Authorization, authorizationHeaderValue);
            }

            // GetResponse throws WebException for 4xx and 5xx status codes, so callers get a
            // response object only for other replies.
            return (HttpWebResponse)request.GetResponse();
        }

        public static T GetObjectFromResponse<T>(HttpWebResponse response) where T : class
        {
            return JsonUtility.GetObjectFromJson<T>(GetDataFromResponse(response));
        }

        public static HttpWebResponse Post(string url, string data, string authorizationHeaderValue = "", NameValueCollection additionalHeaders = null)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            if (!string.IsNullOrEmpty(authorizationHeaderValue))
            {
                request.Headers.Add(HttpRequestHeader.Authorization, authorizationHeaderValue);
            }

            request.Method = "POST";

            if (additionalHeaders != null)
            {
                SetHeaderValue(request, additionalHeaders, "Content-Type");
                SetHeaderValue(request, additionalHeaders, HttpRequestHeader.Accept.ToString());
                // Content-Type and Accept are restricted headers that Headers.Add rejects, so they
                // are moved into the matching properties first; the remaining headers are added as
                // they are.
                request.Headers.Add(additionalHeaders);
            }

            // The body is encoded as ISO-8859-1 at one byte per character, so ContentLength equals
            // the character count.
            byte[] byteArray = Encoding.GetEncoding("ISO-8859-1").GetBytes(data);
            request.ContentLength = byteArray.Length;
            using (var dataStream = request.GetRequestStream())
            {
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Flush();
                dataStream.Close();
            }

            return (HttpWebResponse)request.GetResponse();
        }

        private static void SetHeaderValue(HttpWebRequest request, NameValueCollection headers, string key)
        {
            if (headers.AllKeys.Contains(key))
            {
                if (key == "Content-Type")
                {
                    request.ContentType = headers[key];
                }
                if (key == "Accept")
                {
                    request.Accept = headers[key];
                }
                // The key is removed from the caller's own collection, and the caller still sees
                // that change after Post returns.
                headers.Remove(key);
            }
        }

        public static string GetDataFromResponse(HttpWebResponse response)
        {
            var receiveStream = response.GetResponseStream();
            StreamReader readStream = null;

            // Without a declared charset, the reader falls back to UTF-8 and detects any
            // byte-order mark.
            if (string.IsNullOrWhiteSpace(response.CharacterSet))
            {
                readStream = new StreamReader(receiveStream);
            }
            else
            {
                readStream = new StreamReader(receiveStream, Encoding.GetEncoding(response.CharacterSet));
            }

            var data = readStream.ReadToEnd();

            // Closing the response here means it cannot be read again after this call.
            response.Close();
            readStream.Close();

            return data;
        }
    }
}
