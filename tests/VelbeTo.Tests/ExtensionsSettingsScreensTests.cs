/*
 * End-to-end checks of the toolkit's admin screens on the two running example sites, driven
 * through PageClient as a browser would: the extensions list, the installer dialog, the object
 * importer, and the settings form with its vendor service. The helpers redo what the pages'
 * scripts and links do: InstallerUrl builds the installer address from a list button's attributes,
 * CreateSite registers a toolkit site on site A and, given a password, fetches its key, and
 * OpenImporter follows the admin page's import link for a package and site. RecordingAgent acts as
 * a site's agent on a free local port, recording every decrypted request so a test can check what
 * the importer sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using VelbeTo.Core;
using Xunit;
using static VelbeTo.Tests.ExampleSites;

namespace VelbeTo.Tests
{
    public class ExtensionsSettingsScreensTests
    {
        private const string ExtensionsList = "/CMSModules/VelbeToTools/Extensions/ExtensionsList.aspx";
        private const string SettingsForm = "/CMSModules/VelbeToTools/Settings/Settings.aspx";

        /// <summary>The installer dialog's URL for an install button of the list, as Common/js/ExtensionsList.js builds it.</summary>
        private static string InstallerUrl(string listHtml, string extensionName)
        {
            // The pattern needs the attributes in this order: data-url, data-name,
            // data-localversion, data-version; group 1 is the package URL, group 2 the installed
            // version, group 3 the offered version.
            Match button = Regex.Match(listHtml, "<button[^>]*data-url=\"([^\"]*)\"[^>]*data-name=\"" + Regex.Escape(extensionName) + "\"[^>]*data-localversion=\"([^\"]*)\"[^>]*data-version=\"([^\"]*)\"");
            Assert.True(button.Success, "no install button for " + extensionName);
            // The list's script declares the UI folder URL in BSToolkitJS_CODE; it is the base of
            // the installer address.
            string folder = Regex.Match(listHtml, "BSToolkitJS_CODE = \\{urlUIFolder:'([^']*)'\\};").Groups[1].Value;
            // NONE as the local version marks an extension that is not installed.
            bool installed = button.Groups[2].Value != "NONE";
            string version = Uri.EscapeDataString(button.Groups[3].Value);
            // Example: Sample extension with local version NONE and version 1.0.0 gives folder +
            // Common/ExtensionInstaller.aspx?downloadUrl=<escaped
            // URL>&packageVersion=1.0.0&packageName=install&image=Sample%20extension; an installed
            // one gets packageType=<version>&packageName=autoupgrade instead.
            return folder + "Common/ExtensionInstaller.aspx?downloadUrl=" + Uri.EscapeDataString(button.Groups[1].Value) + "&packageVersion=" + version
                + (installed ? "&packageType=" + version + "&packageName=autoupgrade" : "&packageName=install") + "&image=" + Uri.EscapeDataString(extensionName);
        }

        /// <summary>A toolkit site made on site A's form; with a password, its key is taken from the site's agent.</summary>
        private static void CreateSite(string name, string url, string adminPassword = null)
        {
            // One PageClient carries the cookies and form fields through every post, so the
            // version check and credential steps act on the site just saved.
            var page = new PageClient().Get(SiteA + "/Admin/ToolkitSiteEdit.aspx");
            page.Post(new Dictionary<string, string> { ["ToolkitSiteDisplayName$txt"] = name, ["ToolkitSiteUrl$txt"] = url }, button: "btnOK");
            // Without a password the version check and credentials are skipped, as for
            // RecordingAgent, from which no key is fetched.
            if (adminPassword != null)
            {
                page.Post(button: "btnCheckVersion");
                page.Post(new Dictionary<string, string> { ["txtCredentialsUsername"] = "administrator", ["txtCredentialsPassword"] = adminPassword }, button: "btnSubmitCredentials");
                // The credential step counts as passed only if the page shows the SVC_PASS_OK
                // text.
                Assert.Contains(Tools.Common.UI.Constants.SVC_PASS_OK, page.Text);
            }
        }

        /// <summary>Opens the object importer for the package and the toolkit site of that name, from the admin page that links to it.</summary>
        private static PageClient OpenImporter(string package, string siteName)
        {
            var admin = new PageClient().Get(SiteA + "/Admin/ImportPackage.aspx");
            // The package path is posted first; the page then lists a row per toolkit site with an
            // import link.
            admin.Post(new Dictionary<string, string> { ["txtPackage"] = package }, button: "btnPackage");
            // The tempered pattern cannot cross a </tr>, so the match is the single table row
            // naming the site.
            string row = Regex.Match(admin.Html, "<tr>(?:(?!</tr>).)*" + Regex.Escape(siteName) + "(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Value;
            // The href is HTML-decoded, since & in it is written as &amp;, and resolved against
            // admin.Url, the address reached after any redirect.
            string link = HttpUtility.HtmlDecode(Regex.Match(row, "class=\"import-link\"[^>]*href=\"([^\"]*)\"").Groups[1].Value);
            Assert.NotEmpty(link);
            return new PageClient().Get(new Uri(new Uri(admin.Url), link).ToString());
        }

        [Fact]
        public void TheListShowsTheRepositorysInstalledAndAvailableExtensionsWithTheirVersions()
        {
            var list = new PageClient().Get(SiteA + ExtensionsList);

            // Everything before the first "Available extensions" text is taken as the installed
            // section, the rest as the available one.
            string installed = list.Html.Substring(0, list.Html.IndexOf("Available extensions", StringComparison.Ordinal));
            string available = list.Html.Substring(installed.Length);
            Assert.Matches("Toolkit for Kentico</div></td><td [^>]*><div[^>]*>Compares[^<]*</div></td><td ><div[^>]*>" + Regex.Escape(typeof(Tools.ToolsModule).Assembly.GetName().Version.ToString()) + "</div></td><td ><div[^>]*>0\\.1\\.0\\.0<", installed);
            // Sample extension is not installed on site A: NONE locally, 1.0.0 offered.
            Assert.Matches("Sample extension</div>.*NONE</div></td><td ><div[^>]*>1\\.0\\.0<", available);
            Assert.Contains("Reporting extension", available);
            Assert.Contains("Unsupported on&nbsp;12.0", available);
            // An extension with no downloads yet is listed as unsupported; of two downloads for one version, the first is offered.
            Assert.Contains("Announced extension", available);
            Assert.Contains("data-url=\"" + SiteA + "/ExtensionRepository/Packages/VelbeTo.Mirrored_1.1.0_Kentico_12.0.xml\"", list.Html);
            // Header texts are the resource strings, not their keys
            Assert.Contains("<th class=\"\" ><span>Version</span></th>", list.Html);
            // The install buttons carry the repository's package; the list's script opens the installer with them.
            Assert.Contains("data-url=\"" + SiteA + "/ExtensionRepository/Packages/VelbeTo.SampleExtension_1.0.0_Kentico_12.0.xml\"", list.Html);
            // InstallerUrl parses this exact declaration, so both must change together.
            Assert.Contains("var BSToolkitJS_CODE = {urlUIFolder:'" + SiteA + "/CMSModules/VelbeToTools/'};", list.Html);
        }

        [Fact]
        public void TheInstallerChecksAWindowsAccountUpToTheMissingLogonAndWithoutOneImportsThePackageOnTheSite()
        {
            // Site B's menu in its order: Search sites (which lists this site without its key), then Extensions.
            new PageClient().Get(SiteB + "/Admin/Default.aspx").Follow("Search sites");
            // Each Get starts a new PageClient, so the two menu visits share no cookies.
            var list = new PageClient().Get(SiteB + "/Admin/Default.aspx").Follow("Extensions");
            // The URL is built from site B's list, so the dialog targets site B.
            var installer = new PageClient().Get(InstallerUrl(list.Html, "Sample extension"));
            Assert.Contains("Site: Example site B (" + SiteB + "/)", installer.Text);
            Assert.Contains("Version: 1.0.0 (Exported from KX v12.0)", installer.Text);
            Assert.Contains("Extension: Sample extension", installer.Text);
            Assert.Contains("Package: " + SiteB + "/ExtensionRepository/Packages/VelbeTo.SampleExtension_1.0.0_Kentico_12.0.xml", installer.Text);

            // With a Windows account given, the installer checks it against site B before
            // importing, and here the check fails.
            installer.Post(new Dictionary<string, string> { ["txtWindowsLoginUserId"] = "installer", ["txtWindowsLoginPassword"] = "secret", ["txtWindowsLoginDomain"] = "EXAMPLE" }, button: "btnAutoUpdate");
            Assert.Contains("The Windows account was not accepted by " + SiteB + "/", installer.Text);
            Assert.Contains("Windows logon failed", installer.Text);

            // With user and domain emptied, no account is sent and the package is imported on site
            // B, whose Modules page then lists it with code name and version.
            installer.Post(new Dictionary<string, string> { ["txtWindowsLoginUserId"] = "", ["txtWindowsLoginDomain"] = "" }, button: "btnAutoUpdate");
            Assert.Contains("The package was installed.", installer.Text);
            Assert.Matches("<td>Sample extension</td><td>VelbeTo.SampleExtension</td><td>1.0.0</td>", new PageClient().Get(SiteB + "/Admin/Modules.aspx").Html);
        }

        [Fact]
        public void TheImporterImportsAPackageOfThisSiteOnTheChosenToolkitSite()
        {
            // Random suffixes keep site and module names unique, since all tests share the running
            // sites' state.
            string name = "Import target " + Guid.NewGuid().ToString("N").Substring(0, 6);
            CreateSite(name, SiteB, "admin-b");
            string module = "VelbeTo.Imported" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string file = "Packages/" + module + ".xml";
            // The package is written into site A's own repository folder, so site A's importer
            // finds it by its ~/ path.
            File.WriteAllText(Path.Combine(WebRoot(SiteA), "ExtensionRepository", file),
                "<package><cms.resource><ResourceName>" + module + "</ResourceName><ResourceDisplayName>Imported module</ResourceDisplayName><ResourceVersion>3.0.0</ResourceVersion></cms.resource></package>");

            var importer = OpenImporter("~/ExtensionRepository/" + file, name);
            Assert.Contains("Site: " + name + " (" + SiteB + ")", importer.Text);
            Assert.Contains("Package: " + module + ".xml (~/ExtensionRepository/" + file + ")", importer.Text);

            // The import must land on site B only, which the two Modules pages then check.
            importer.Post(button: "btnAutoUpdate");
            Assert.Contains("The package was installed.", importer.Text);
            Assert.Contains("<td>" + module + "</td><td>3.0.0</td>", new PageClient().Get(SiteB + "/Admin/Modules.aspx").Html);
            Assert.DoesNotContain(module, new PageClient().Get(SiteA + "/Admin/Modules.aspx").Html);
        }

        [Fact]
        public void TheWindowsAccountReachesTheAgentAsDomainUserAndPasswordInTheirPlaces()
        {
            // RecordingAgent plays the toolkit site's agent; CreateSite gets no password here, so
            // no key is asked of it.
            using (var agent = new RecordingAgent())
            {
                string name = "Recording agent " + Guid.NewGuid().ToString("N").Substring(0, 6);
                CreateSite(name, agent.Url);
                var importer = OpenImporter("~/ExtensionRepository/Packages/VelbeTo.SampleExtension_1.0.0_Kentico_12.0.xml", name);

                importer.Post(new Dictionary<string, string> { ["txtWindowsLoginUserId"] = "installer", ["txtWindowsLoginPassword"] = "secret", ["txtWindowsLoginDomain"] = "EXAMPLE" }, button: "btnAutoUpdate");
                Assert.Contains("The package was installed.", importer.Text);

                // Single demands exactly one account check and one import request; actions are
                // compared ignoring case.
                var check = agent.Requests.Single(r => string.Equals((string)r["Action"], Actions.Auth_SXAUser_Auth, StringComparison.OrdinalIgnoreCase));
                var account = RecordingAgent.Members(check["Args"]);
                // The account check's Args must carry domain, user and password each under its own
                // name.
                Assert.Equal(new object[] { "EXAMPLE", "installer", "secret" }, new[] { account["Domain"], account["Username"], account["Password"] });
                var import = agent.Requests.Single(r => string.Equals((string)r["Action"], MethodNames.ImportRemotePackage, StringComparison.OrdinalIgnoreCase));
                var package = RecordingAgent.Members(import["Args"]);
                // The import must run as that account: runAsAnotherUser true with the same three
                // values, and the Base64 content must be the sample package.
                Assert.Equal(new object[] { true, "EXAMPLE", "installer", "secret" }, new[] { package["runAsAnotherUser"], package["domain"], package["username"], package["password"] });
                Assert.Contains("Sample extension", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)package["base64FileContent"])));
            }
        }

        [Fact]
        public void TheSettingsFormSavesTheSerialNumberEncryptedUnderTheKeyTheServiceReadsAndMasksTheApiSecret()
        {
            // Site B's settings form is used before its Settings application.
            string serial = "SN-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var form = new PageClient().Get(SiteB + SettingsForm);
            // After the save the form shows the serial in its field, masks the API secret as ten
            // asterisks and never echoes it.
            form.Post(new Dictionary<string, string> { ["serialNumberElement"] = serial, ["apiSecretElement"] = "api-secret" }, button: "submitButton");
            Assert.Equal(serial, form.Fields()["serialNumberElement"]);
            Assert.Matches("<input type=\"password\" name=\"apiSecretElement\" id=\"apiSecretElement\" value=\"\\*{10}\" />", form.Html);
            Assert.DoesNotContain("api-secret", form.Html);
            // The license element must hold text after the save.
            Assert.NotEmpty(Regex.Match(form.Html, "<span id=\"licenseElement\" class=\"license\">([^<]+)</span>").Groups[1].Value);

            // The vendor's service is sent the serial number in clear; the settings redirect leads to the module's
            // category in the Settings application, which shows its keys, the serial number stored encrypted.
            Assert.Contains("\"SerialNumber\":\"" + serial + "\"", File.ReadAllText(Path.Combine(WebRoot(SiteB), "App_Data/VendorService.log")));
            // SettingsRedirect must end, after redirects, on the System frameset with a category
            // selected.
            var settings = new PageClient().Get(SiteB + "/CMSModules/VelbeToTools/Common/SettingsRedirect.aspx");
            Assert.Contains("/CMSModules/System/System_Frameset.aspx?settingsKeys=&selectedCategoryId=", settings.Url);
            Assert.Matches("<h2 class=\"settings-category\">Toolkit for Kentico</h2>[\\s\\S]*<legend>General</legend>", settings.Html);
            Assert.Contains("<tr><th>License</th>", settings.Html);
            // The Serial number row must hold a value other than the plain serial, its stored
            // encrypted form.
            string stored = Regex.Match(settings.Html, "<tr><th>Serial number</th><td>([^<]*)</td>").Groups[1].Value;
            Assert.NotEmpty(stored);
            Assert.NotEqual(serial, stored);
        }

        [Fact]
        public void WithTheServiceAnsweringUnpaidTheSettingsFormShowsTheNoMatchPanelAndTheListNoActiveSubscription()
        {
            // Site A's form shows these texts on a plain GET, with nothing posted.
            var form = new PageClient().Get(SiteA + SettingsForm);
            Assert.Contains("This serial number has no active subscription.", form.Text);
            Assert.Contains("Please confirm your serial number", form.Text);

            var list = new PageClient().Get(SiteA + ExtensionsList);
            Assert.DoesNotContain("content-msg", list.Html);
            // The subscription dialog's URL comes from the list's modalDialog call and is
            // relative, so it is joined to SiteA.
            string subscription = Regex.Match(list.Html, "modalDialog\\('([^']*Subscription\\.aspx)'").Groups[1].Value;
            var dialog = new PageClient().Get(SiteA + subscription);
            Assert.Equal(HttpStatusCode.OK, dialog.Status);
            Assert.Contains("Manage your subscription at your account", dialog.Text);
        }

        /// <summary>
        /// A toolkit site's agent on this machine that records the requests it is sent (decrypted with the global
        /// key) and answers each with an empty reply, the agent's "done", or with the given reply (as errors come).
        /// </summary>
        internal sealed class RecordingAgent : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// Each decrypted request, in arrival order.
            /// </summary>
            private readonly List<Dictionary<string, object>> requests = new List<Dictionary<string, object>>();

            public RecordingAgent(string reply = null)
            {
                // Binding to port 0 lets the system pick a free loopback port, which is read and
                // released before HttpListener claims it.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port;
                listener.Prefixes.Add(Url + "/");
                listener.Start();
                // Requests are served one at a time on a background task until the listener stops.
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        // GetContext throws once Dispose closes the listener; returning then ends
                        // the task.
                        try { context = listener.GetContext(); } catch (Exception) { return; }
                        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        // Bodies are decrypted with the global key only; the lock guards the list
                        // against Requests reading it from the test thread.
                        lock (requests) requests.Add(Json.Deserialize<Dictionary<string, object>>(CryptoHelper.Decrypt(body, CryptoHelper.GetGlobalBaseKey())));
                        // Without a given reply the answer is a compressed empty string, encrypted
                        // with the global key.
                        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(CryptoHelper.Encrypt(reply ?? CompressionHelper.Compress(string.Empty), CryptoHelper.GetGlobalBaseKey()));
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                });
            }

            public string Url { get; }

            /// <summary>
            /// A copy taken under the lock, so a caller can enumerate it while requests still
            /// arrive.
            /// </summary>
            public List<Dictionary<string, object>> Requests { get { lock (requests) return requests.ToList(); } }

            /// <summary>The members of request Args: a JSON object, or the Key/Value pairs of a serialised ExpandoObject.</summary>
            public static Dictionary<string, object> Members(object args) =>
                args as Dictionary<string, object> ?? ((IEnumerable)args).Cast<Dictionary<string, object>>().ToDictionary(p => (string)p["Key"], p => p["Value"]);

            public void Dispose() => listener.Close();
        }
    }
}
