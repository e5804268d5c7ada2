using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;
using VelbeTo.Core;
using VelbeTo.Tools;
using Xunit;
using static VelbeTo.Tests.ExampleSites;
using static VelbeTo.Tests.CompareResultsTests;

namespace VelbeTo.Tests
{
    /// <summary>
    /// The compare details dialog (Comparison_Details.aspx) and the deployment wizard (Deployment_Report.aspx),
    /// opened from the compare results page of a project on site A (left toolkit site A, right toolkit site B),
    /// with the URLs and values the results page's client script sends.
    /// </summary>
    public class CompareDeployTests
    {
        /// <summary>Runs the compare (of site A and site B, or of site A and site B at that address) and returns the results page.</summary>
        private static PageClient Results(string rightUrl = null)
        {
            var page = OpenNewProject(rightUrl);
            page.Post(NoSqlFilter, button: "btnRunFilterWithoutSave");
            Assert.DoesNotContain("alert-error", page.Html);
            return page;
        }

        /// <summary>The grid row (type, id, right id) of the object with this name.</summary>
        private static string[] Row(string html, string name)
        {
            var m = Regex.Match(html, "<tr data-type=\"([^\"]*)\" data-id=\"([^\"]*)\" data-rightid=\"([^\"]*)\" data-name=\"" + Regex.Escape(name) + "\"");
            Assert.True(m.Success, name + " is not in the grids");
            return new[] { m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value };
        }

        /// <summary>
        /// Ticks rows on the results page the way its deploy link sends them (type~id**~name**~name, one a line) and
        /// opens the wizard at the URL the page then opens, in a dialog of that page (its session; the results page stays).
        /// </summary>
        private static PageClient OpenWizard(PageClient results, params string[] lines)
        {
            string dialogId = DateTime.Now.Ticks.ToString();
            results.Post(new Dictionary<string, string> { ["deploySelection"] = string.Join("\r\n", lines), ["deployDialogId"] = dialogId });
            Assert.Contains("var BSToolkitJS_OPEN_DEPLOY = '" + dialogId + "';", results.Html);
            string url = Regex.Match(results.Html, "var BSToolkitJS_COMPARE_SITES = \\{deployUrl:'([^']*)'").Groups[1].Value;
            return results.Open(new Uri(new Uri(results.Url), url).ToString() + "&SupportsDeploy=true&DialogUniqueID=" + dialogId);
        }

        /// <summary>
        /// Site A's staging switches and site B's web-farm state as the agent's state actions report them, after
        /// setting them to the value when one is given.
        /// </summary>
        private static List<object> StagingState(bool? value = null)
        {
            dynamic switches = new ExpandoObject();
            switches.StagingMode = switches.StagingLogChanges = switches.StagingLogObjectChanges = switches.StagingLogDataChanges = value;
            dynamic farm = new ExpandoObject();
            farm.ServerEnabled = value;
            var a = Json.Deserialize<GenericResponse>(SendForSite(SiteA, new ToolkitRequestArguments { Action = Actions.SchedulerTask_State_UpdateState, Args = switches }));
            var b = Json.Deserialize<GenericResponse>(SendForSite(SiteB, new ToolkitRequestArguments { Action = Actions.WebFarm_State_UpdateState, Args = farm }));
            return new List<object> { a.Properties["StagingMode"], a.Properties["StagingLogChanges"], a.Properties["StagingLogObjectChanges"], a.Properties["StagingLogDataChanges"], b.Properties["ServerEnabled"] };
        }

        [Fact]
        public void TheWizardDeploysASelectedObjectAPageAndAFileFromSiteAToSiteBAndPutsStagingBack()
        {
            // A role and a page of their own on site A only (imported through the agent, as AgentTests does), so that the seeded ones stay.
            string roleName = "Deployed" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string pagePath = "/" + roleName;
            Assert.Equal(string.Empty, ImportPackage(SiteA, "<package><cms.role><RoleName>" + roleName + "</RoleName><RoleDisplayName>Deployed role</RoleDisplayName><SiteID>1</SiteID></cms.role>"
                + "<cms.document><ClassName>CMS.MenuItem</ClassName><NodeAliasPath>" + pagePath + "</NodeAliasPath><NodeLevel>1</NodeLevel><DocumentName>Deployed page</DocumentName><DocumentCulture>en-US</DocumentCulture><NodeSiteID>1</NodeSiteID></cms.document></package>"));
            StagingState(false);

            var results = Results();
            results.Post(eventTarget: "btnClearCache");
            Assert.Matches("<input type='checkbox' class='deploySelect' />", Grid(results.Html, "gridLeft"));
            var role = Regex.Match(Grid(results.Html, "gridLeft"), "<tr data-type=\"cms.role\" data-id=\"(\\d+)\" data-rightid=\"\" data-name=\"(" + roleName + ")\"");
            Assert.True(role.Success);
            string file = "deploytest/" + Guid.NewGuid().ToString("N") + ".txt";
            Directory.CreateDirectory(Path.Combine(WebRoot(SiteA), "deploytest"));
            File.WriteAllText(Path.Combine(WebRoot(SiteA), file), "deployed from site A");

            string[] page = Row(Grid(results.Html, "gridLeft"), pagePath);

            var wizard = OpenWizard(results, "cms.role~" + role.Groups[1].Value + "**~" + roleName + "**~" + roleName, "File~" + file + "**~" + file + "**~" + file,
                page[0] + "~" + page[1] + "**~" + pagePath + "**~" + pagePath);
            Assert.Contains(roleName, wizard.Text);
            Assert.Contains(file, wizard.Text);
            Assert.Contains("Objects Action Type CodeName New items will be deployed cms.role " + roleName, wizard.Text);
            Assert.Contains("Files Action Type CodeName New items will be deployed File " + file, wizard.Text);
            wizard.Post(button: "btnNext");
            Assert.Contains("Step 1 of 5: Deployment method", wizard.Text);
            Assert.Contains("Write the files as the web site's own account", wizard.Text);
            wizard.Post(new Dictionary<string, string> { ["radFileDeploymentMethod"] = "Direct" }, button: "btnNext");
            Assert.Contains("I have a backup of the target's database", wizard.Text);
            wizard.Post(new Dictionary<string, string> { ["ckbBackupDynamicComponents"] = "on", ["ckbBackupFileSystem"] = "on", ["ckbBackupDatabase"] = "on" }, button: "btnNext");
            Assert.Contains("The selected items and the items they depend on.", wizard.Text);
            wizard.Post(button: "btnNext");
            Assert.Matches("id=\"btnDeploy\"", wizard.Html);
            wizard.Post(button: "btnDeploy");
            Assert.Equal(3, Regex.Matches(wizard.Text, "Result: Deployment succeeded.").Count);
            Assert.Contains("Objects Action Type CodeName New items were deployed cms.role " + roleName, wizard.Text);
            // The staging switches the deployment turned on are back at their earlier values, and site B's web farm is left as it was.
            Assert.Equal(new List<object> { false, false, false, false, false }, StagingState());

            // Site B now holds all three: the file under its web root, and the role and the page, which the fresh compare that
            // "Close and compare again" closes the dialog for and asks of the results page (its clear-cache link) lists as identical.
            Assert.Equal("deployed from site A", File.ReadAllText(Path.Combine(WebRoot(SiteB), file)));
            string closeAgain = HttpUtility.HtmlDecode(Regex.Match(wizard.Html, "<input[^>]*id=\"btnCloseAndRerunCompare\"[^>]*>").Value);
            Assert.Contains("value=\"Close and compare again\"", closeAgain);
            Match click = Regex.Match(closeAgain, "onclick=\"wopener\\.document\\.getElementById\\('(\\w+)'\\)\\.click\\(\\); return CloseDialog\\(\\);\"");
            Assert.True(click.Success, closeAgain);
            Match link = Regex.Match(results.Html, "<a id=\"" + click.Groups[1].Value + "\"[^>]*href=\"javascript:__doPostBack\\(&#39;([^&]+)&#39;");
            results.Post(new Dictionary<string, string> { ["gridIdentical$chkShowIdentical"] = "on" }, eventTarget: link.Groups[1].Value);
            foreach (string name in new[] { roleName, pagePath })
            {
                Assert.DoesNotContain("data-name=\"" + name + "\"", Grid(results.Html, "gridLeft"));
                Assert.Contains("data-name=\"" + name + "\"", Grid(results.Html, "gridIdentical"));
            }

            // A later postback of the dialog shows the results without deploying again.
            File.Delete(Path.Combine(WebRoot(SiteB), file));
            wizard.Post();
            Assert.Contains("Result: Deployment succeeded.", wizard.Text);
            Assert.False(File.Exists(Path.Combine(WebRoot(SiteB), file)));
        }

        [Fact]
        public void TheWizardRefusesToDeployWithoutASelectionOrWithoutTheBackupsAndAWindowsLogon()
        {
            // Nothing ticked: the summary says so and offers no deployment.
            var empty = OpenWizard(Results());
            Assert.Contains("Nothing can be deployed: no item is selected", empty.Text);
            Assert.DoesNotContain("id=\"btnDeploy\"", empty.Html);

            // A file: another Windows account is refused with the logon's error, and the backups must be confirmed.
            string file = "deploytest/" + Guid.NewGuid().ToString("N") + ".txt";
            Directory.CreateDirectory(Path.Combine(WebRoot(SiteA), "deploytest"));
            File.WriteAllText(Path.Combine(WebRoot(SiteA), file), "not deployed");
            var wizard = OpenWizard(Results(), "File~" + file + "**~" + file + "**~" + file);
            wizard.Post(button: "btnNext");
            wizard.Post(new Dictionary<string, string> { ["radFileDeploymentMethod"] = "Other" }, eventTarget: "radFileDeploymentMethod$1");
            Assert.Contains("Domain", wizard.Text);
            wizard.Post(new Dictionary<string, string> { ["radFileDeploymentMethod"] = "Other", ["txtSystemDomain"] = "EXAMPLE", ["txtSystemName"] = "someone", ["txtSystemPassword"] = "wrong" }, button: "btnNext");
            Assert.Contains("The Windows user name or password is not correct.", wizard.Text);
            Assert.Contains("Step 1 of 5: Deployment method", wizard.Text);

            // Back to the site's own account: the account typed before is not tried again.
            wizard.Post(new Dictionary<string, string> { ["radFileDeploymentMethod"] = "Direct" }, eventTarget: "radFileDeploymentMethod$0");
            Assert.DoesNotContain("Domain", wizard.Text);
            wizard.Post(button: "btnNext");
            Assert.Contains("Step 2 of 5: Backups", wizard.Text);
            wizard.Post(new Dictionary<string, string> { ["ckbBackupDynamicComponents"] = "on" }, button: "btnNext");
            Assert.Contains("Confirm the backups before you go on.", wizard.Text);
            Assert.Contains("Step 2 of 5: Backups", wizard.Text);
            Assert.False(File.Exists(Path.Combine(WebRoot(SiteB), file)));
        }

        [Fact]
        public void TheDetailsDialogOfAPageLetsItsPageTypesFieldsDiffer()
        {
            var results = Results();
            results.Post(new Dictionary<string, string> { ["gridIdentical$chkShowIdentical"] = "on" }, eventTarget: "gridIdentical$chkShowIdentical");
            var details = results.Get(results.ViewUrl("/Home"));
            Assert.Matches("<ConfigTag LeftName='MenuItemName'[^>]*AllowDifference='ClickableArea'", details.Html);
        }

        [Fact]
        public void TheReportExplainsASkippedDependencyWhoseParentHasNoResultYet()
        {
            var items = new List<DeploymentObjectInfo>
            {
                new DeploymentObjectInfo { Type = "cms.role", FullCodeName = "Editors", Order = 1 },
                new DeploymentObjectInfo { Type = "cms.userrole", FullCodeName = "Editors.jane", Order = 2, IsDependencyItem = true,
                    ParentType = "cms.role", ParentCode = "Editors", DeploymentResult = "Transfer Not Performed" }
            };
            var objects = new Literal();

            Tools.UI.DeploymentReportHelper.AddItemsToReport(false, true, "Add", "Objects", items, items, objects, new Literal(), new Literal(), new Literal(), new Literal());

            Assert.Contains("its dependency item <b>cms.role :: Editors</b> is only being installed on the target.<br />The dependency object <b>cms.role :: Editors</b> was: ", objects.Text);
        }

        [Fact]
        public void TheWizardShowsTheStagingErrorWhenTheTargetAcceptsNoStagingAndSiteAHasNoServerForIt()
        {
            string Package(bool enabled) => "<package><cms.settingskey><KeyName>CMSStagingServiceEnabled</KeyName><KeyValue>" + enabled + "</KeyValue></cms.settingskey></package>";
            Assert.Equal(string.Empty, ImportPackage(SiteB, Package(false)));
            try
            {
                // Site B by another name of this machine, for which site A has no staging server.
                var results = Results(SiteB.Replace("127.0.0.1", "localhost"));
                string[] row = Row(Grid(results.Html, "gridMissingRight"), "Welcome");
                var wizard = OpenWizard(results, row[0] + "~" + row[1] + "**~Welcome**~Welcome");
                Assert.Equal(200, (int)wizard.Status);
                wizard.Post(button: "btnNext");
                Assert.Contains("The target site does not accept staging tasks", wizard.Text);
            }
            finally
            {
                ImportPackage(SiteB, Package(true));
            }
        }

        [Fact]
        public void TheDetailsDialogShowsTheColumnsOfAnObjectFromBothSites()
        {
            var results = Results();
            string url = results.ViewUrl("Welcome");
            var details = results.Get(url);

            Assert.Equal(200, (int)details.Status);
            Assert.Contains("Page Comparison: Welcome (cms.emailtemplate)", details.Text);
            // The sites in the order of the columns, left then right, and once each, also after Show all and Synchronize.
            foreach (string button in new[] { null, "btnShowAll", "btnSynch" })
            {
                if (button != null) details.Post(button: button);
                Assert.Single(Regex.Matches(details.Text, "Site: " + Regex.Escape(SiteA) + " Site: " + Regex.Escape(SiteB)).Cast<Match>());
                Assert.Single(Regex.Matches(details.Html, "<ConfigTag LeftName='EmailTemplateName'").Cast<Match>());
            }
            // One column of both sites per tag, a differing one marked; the script that lays them out is on the page.
            Assert.Matches("<ConfigTag LeftName='EmailTemplateText' LeftValue='Hello [^']*' RightName='EmailTemplateText' RightValue='[^']*We are glad you came.'[^>]*IsDifferent='Different'", details.Html);
            Assert.Matches("<ConfigTag LeftName='EmailTemplateName' LeftValue='Welcome' RightName='EmailTemplateName' RightValue='Welcome'[^>]*IsDifferent='Same'", details.Html);
            Assert.Contains(Regex.Matches(details.Html, "<script src=\"([^\"]*WebResource.axd[^\"]*)\"").Cast<Match>(),
                m => new PageClient().Get(new Uri(new Uri(details.Url), HttpUtility.HtmlDecode(m.Groups[1].Value)).ToString()).Html.Contains("getElementsByTagName('ConfigTag')"));

            // Opened with no object of either site: the dialog says that neither has one.
            details.Get(Regex.Replace(url, "ObjectId=\\d*", "ObjectId="));
            Assert.Equal(200, (int)details.Status);
            Assert.Contains("Neither environment has information for this object type.", details.Text);
        }
    }
}
