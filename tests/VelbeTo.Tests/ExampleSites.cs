using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using VelbeTo.Core;

// The tests share the stand-in's in-memory store and the two example sites, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace VelbeTo.Tests
{
    /// <summary>
    /// The two example sites that test.sh starts (example-sites/start.sh), and a plain sender of agent requests.
    /// </summary>
    public static class ExampleSites
    {
        public static readonly string SiteA = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("VELBETO_PORT_A") ?? "8081");
        public static readonly string SiteB = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("VELBETO_PORT_B") ?? "8082");

        public static readonly JavaScriptSerializer Json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

        /// <summary>Posts the request encrypted with the global key and returns the raw reply.</summary>
        public static string Post(string site, string body)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.UploadString(site + "/" + ToolkitServices.ToolkitServicesPath, body);
            }
        }

        public static string Send(string site, ToolkitRequestArguments args) =>
            Post(site, CryptoHelper.Encrypt(Json.Serialize(args), CryptoHelper.GetGlobalBaseKey()));

        /// <summary>The reply decrypted with the global key and the site's key, decompressed when asked.</summary>
        public static string SendForSite(string site, ToolkitRequestArguments args, bool compressed = true)
        {
            string reply = CryptoHelper.Decrypt(Send(site, args), CryptoHelper.GetGlobalBaseKey() + SiteKey(site));
            return compressed ? CompressionHelper.Decompress(reply) : reply;
        }

        /// <summary>A reply encrypted with the global key only: the version replies and errors.</summary>
        public static string SendGlobal(string site, ToolkitRequestArguments args) =>
            CryptoHelper.Decrypt(Send(site, args), CryptoHelper.GetGlobalBaseKey());

        /// <summary>Sends a package (its XML) to the site's agent to import, as the importer does; returns the agent's reply.</summary>
        public static string ImportPackage(string site, string package)
        {
            dynamic args = new ExpandoObject();
            args.runAsAnotherUser = false;
            args.domain = args.username = args.password = "";
            args.base64FileContent = Convert.ToBase64String(Encoding.UTF8.GetBytes(package));
            return SendForSite(site, new ToolkitRequestArguments { Action = MethodNames.ImportRemotePackage, Args = args });
        }

        private static readonly Dictionary<string, string> keys = new Dictionary<string, string>();

        /// <summary>The site's key, asked of its agent with the example administrator's credentials.</summary>
        public static string SiteKey(string site)
        {
            lock (keys)
            {
                if (!keys.TryGetValue(site, out string key))
                {
                    string password = site == SiteA ? "admin-a" : "admin-b";
                    var reply = Json.Deserialize<Dictionary<string, string>>(SendGlobal(site, new ToolkitRequestArguments { Action = AgentActions.GetEncryptionKey, Id = "administrator", Type = password }));
                    keys[site] = key = reply["Key"];
                }
                return key;
            }
        }

        /// <summary>The web root of the started site.</summary>
        public static string WebRoot(string site) =>
            Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../example-sites/run", site == SiteA ? "sitea" : "siteb"));
    }
}
