// Stand-in for the vendor's web service, which cannot be had here. It records every request it is sent
// (in memory and in App_Data/VendorService.log of the site that serves it) and answers as the service
// would for a serial number with no subscription: usage tracking is acknowledged, the version check
// reports the caller's own version as the latest, and the subscription check answers "not subscribed".
// Only a test's own in-process call (SetSubscribed) can make it answer otherwise; no request can.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Script.Serialization;

namespace VelbeTo.VendorStandIn
{
    public class VendorServiceHandler : IHttpHandler
    {
        private static readonly List<string> received = new List<string>();
        private static bool subscribed;

        public bool IsReusable => true;

        /// <summary>The requests received so far, each as "page body".</summary>
        public static IReadOnlyList<string> Received { get { lock (received) return received.ToArray(); } }

        /// <summary>For tests only: makes the subscription check answer subscribed.</summary>
        public static void SetSubscribed(bool value) => subscribed = value;

        public void ProcessRequest(HttpContext context)
        {
            string page = Path.GetFileName(context.Request.Path);
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            Record(page, body, context.Server.MapPath("~/App_Data/VendorService.log"));
            context.Response.ContentType = "application/json";
            context.Response.Write(Answer(page, body));
        }

        private static void Record(string page, string body, string logFile)
        {
            lock (received)
            {
                received.Add(page + " " + body);
                File.AppendAllText(logFile, DateTime.Now.ToString("s") + " " + page + " " + body + Environment.NewLine);
            }
        }

        /// <summary>The service's answer to a request of that page; the body is the JSON the toolkit sends, followed by "&amp;LicenseKey=".</summary>
        public static string Answer(string page, string body)
        {
            var serializer = new JavaScriptSerializer();
            if (!string.Equals(page, "GetInfoGeneric.ashx", StringComparison.OrdinalIgnoreCase))
            {
                return serializer.Serialize(new { Message = "Activity recorded." });
            }
            int end = body.LastIndexOf("&LicenseKey=", StringComparison.Ordinal);
            var request = serializer.Deserialize<Dictionary<string, object>>(end >= 0 ? body.Substring(0, end) : body);
            string action = request.TryGetValue("Action", out object a) ? Convert.ToString(a) : string.Empty;
            switch (action.ToLowerInvariant())
            {
                case "versioncheck":
                    return serializer.Serialize(new { Message = "No newer version.", LatestVersion = request.TryGetValue("CurrentVersion", out object v) ? v : null, IsNewVersionAvailable = false });
                case "getsubscriptioninfo":
                    return serializer.Serialize(new Dictionary<string, object>
                    {
                        ["Message"] = subscribed ? "The subscription is active." : "This serial number has no active subscription.",
                        ["Status"] = subscribed ? "Active" : "NotSubscribed",
                        ["GetToolkitAddOns"] = subscribed,
                        ["SerialNumberNeeded"] = false,
                        ["SerialNumberNeededMessage"] = null,
                        ["SerialNumberNeededNextCheck"] = null
                    });
                default:
                    return serializer.Serialize(new { Message = "Unknown action " + action });
            }
        }
    }
}
