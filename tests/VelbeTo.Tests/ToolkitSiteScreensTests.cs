using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using VelbeTo.Core;
using Xunit;
using static VelbeTo.Tests.ExampleSites;

namespace VelbeTo.Tests
{
    public class ToolkitSiteScreensTests
    {
        /// <summary>Creates a toolkit site on site A's form that points at site B; returns the client on its edit page.</summary>
        private static PageClient CreateSitePointingAtB(string name)
        {
            var page = new PageClient().Get(SiteA + "/Admin/ToolkitSiteEdit.aspx");
            Assert.Contains("urlForHelp", page.Html);
            return page.Post(new Dictionary<string, string> { ["ToolkitSiteDisplayName$txt"] = name, ["ToolkitSiteUrl$txt"] = SiteB }, button: "btnOK");
        }

        /// <summary>Puts an (empty) agent package for Kentico 10.1 in site A's download folder; returns its path.</summary>
        private static string PutAgentPackage()
        {
            string package = Path.Combine(WebRoot(SiteA), "App_Data/CMSModules/VelbeTo.Tools/AgentDownloads",
                "Install_Toolkit_Build_" + VersionInfo.GetComponentVersion(VersionInfo.Component.Tool) + "_Kentico_10.1.zip");
            Directory.CreateDirectory(Path.GetDirectoryName(package));
            File.WriteAllText(package, string.Empty);
            return package;
        }

        [Fact]
        public void ASiteIsCreatedItsAgentCheckedItsKeyTakenWithAdminCredentialsOnlyAndReset()
        {
            string name = "Site B " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var page = CreateSitePointingAtB(name);
            Assert.Contains("objectid=", page.Url);
            // The agent control's start-up script names its key panel by the id the page gives it.
            Assert.Contains("$('#" + Regex.Match(page.Html, "id=\"([^\"]*pnlTokenEncrypted)\"").Groups[1].Value + "')", page.Html);

            // An agent package in the download folder is listed by the check, which still finds the agent.
            string package = PutAgentPackage();
            page.Post(button: "btnCheckVersion");
            File.Delete(package);
            Assert.Contains(Tools.Common.UI.Constants.SVC_VER_OK, page.Text);

            page.Post(new Dictionary<string, string> { ["txtCredentialsUsername"] = "administrator", ["txtCredentialsPassword"] = "admin-a" }, button: "btnSubmitCredentials");
            Assert.Contains(Tools.Common.UI.Constants.SVC_PASS_BAD, page.Text);

            page.Post(button: "btnCheckVersion");
            page.Post(new Dictionary<string, string> { ["txtCredentialsUsername"] = "administrator", ["txtCredentialsPassword"] = "admin-b" }, button: "btnSubmitCredentials");
            Assert.Contains(Tools.Common.UI.Constants.SVC_PASS_OK, page.Text);
            Assert.Equal(SiteKey(SiteB), page.Fields()[page.FieldName("txtTokenEncrypted")]);

            // With a key, the edit page offers the Key and Sites header buttons; Key opens this site's form.
            var edit = new PageClient().Get(page.Url);
            Assert.Matches(">Key<[\\s\\S]*>Sites<", edit.Html);
            var key = new PageClient().Get(page.Url).Follow("Key");
            Assert.Equal(name, key.Fields()[key.FieldName("ToolkitSiteDisplayName$txt")]);
            Assert.Equal(SiteKey(SiteB), edit.Fields()[edit.FieldName("txtTokenEncrypted")]);

            edit.Post(button: "btnReset");
            Assert.Contains(Tools.Common.UI.Constants.VER_RESET, edit.Text);
            Assert.DoesNotMatch(">Key<", new PageClient().Get(page.Url).Html);
            // Saved without a key, the site offers the agent check again.
            edit.Post(button: "btnOK");
            Assert.Contains("btnCheckVersion", new PageClient().Get(page.Url).Html);
        }

        [Fact]
        public void TheAgentCheckShowsAnOutdatedAgentsVersionAsCurrentAndTheNeededOneAsRecommended()
        {
            // The one agent package for the site's Kentico version is offered for download.
            var outdated = new ErrorInfo(VersionInfo.Component.Agent, new Version(1, 2, 3, 4), "10.1.5", ErrorCode.NotUpToDate);
            string package = PutAgentPackage();
            using (var agent = new ExtensionsSettingsScreensTests.RecordingAgent(Tools.ToolkitHelper.ErrorInfoToJson(outdated)))
            {
                var page = new PageClient().Get(SiteA + "/Admin/ToolkitSiteEdit.aspx");
                page.Post(new Dictionary<string, string> { ["ToolkitSiteDisplayName$txt"] = "Outdated " + Guid.NewGuid().ToString("N").Substring(0, 6), ["ToolkitSiteUrl$txt"] = agent.Url }, button: "btnOK");
                page.Post(button: "btnCheckVersion");
                File.Delete(package);
                Assert.Contains("Current Version: 1.2.3.4 Recommend Version: " + VersionInfo.GetComponentVersion(VersionInfo.Component.Agent), page.Text);
                Assert.Contains("Download the BelnoVel Kentico Agent", page.Text);
            }
        }

        [Fact]
        public void SavingASiteIsTrackedAtTheVendorService()
        {
            CreateSitePointingAtB("Tracked " + Guid.NewGuid().ToString("N").Substring(0, 6));
            Assert.Contains("CommonSaveSite", File.ReadAllText(Path.Combine(WebRoot(SiteA), "App_Data/VendorService.log")));
        }

        [Fact]
        public void TheListShowsTheSitesAndItsSearchActionLeadsToTheSearchPage()
        {
            string name = "Listed " + Guid.NewGuid().ToString("N").Substring(0, 6);
            CreateSitePointingAtB(name);

            var list = new PageClient().Get(SiteA + "/Admin/ToolkitSites.aspx");
            Assert.Contains(name, list.Text);
            string row = Regex.Match(list.Html, "<tr(?:(?!</tr>).)*" + name + "(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Value;
            string guid = Regex.Match(row, "search\\|([0-9a-f-]{36})").Groups[1].Value;
            Assert.NotEmpty(guid);

            list.Post(eventTarget: "gridSites", eventArgument: "search|" + guid);
            Assert.Contains("Search_Results.aspx?siteguid=" + guid, list.Url);
        }
    }
}
