using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using VelbeTo.Core;
using Xunit;
using static VelbeTo.Tests.ExampleSites;

namespace VelbeTo.Tests
{
    /// <summary>
    /// The compare results page (Comparison_Results.aspx) of a compare project on site A whose left toolkit site is
    /// site A and whose right one is site B. The project is created on the compare-project form; its results page
    /// has no subscription gate and opens from its URL (the project list's Run compare is gated, and the vendor
    /// stand-in answers unpaid). The deployment tests open their results the same way.
    /// </summary>
    public class CompareResultsTests
    {
        private static readonly Lazy<string[]> sites = new Lazy<string[]>(() =>
        {
            string run = Guid.NewGuid().ToString("N").Substring(0, 6);
            return new[] { CreateToolkitSite("Compare left " + run, SiteA, "admin-a"), CreateToolkitSite("Compare right " + run, SiteB, "admin-b") };
        });

        /// <summary>Creates a toolkit site on site A's form and gets its key with the site's administrator; returns its name.</summary>
        private static string CreateToolkitSite(string name, string url, string password)
        {
            var page = new PageClient().Get(SiteA + "/Admin/ToolkitSiteEdit.aspx")
                .Post(new Dictionary<string, string> { ["ToolkitSiteDisplayName$txt"] = name, ["ToolkitSiteUrl$txt"] = url }, button: "btnOK");
            page.Post(button: "btnCheckVersion");
            page.Post(new Dictionary<string, string> { ["txtCredentialsUsername"] = "administrator", ["txtCredentialsPassword"] = password }, button: "btnSubmitCredentials");
            Assert.Equal(SiteKey(url), page.Fields()[page.FieldName("txtTokenEncrypted")]);
            return name;
        }

        /// <summary>
        /// Creates a compare project of the two toolkit sites (or of site A and a new toolkit site of site B at that
        /// address) on the project form and opens its results page from its URL, with the project's GUID from the
        /// project list; returns the client on the results page.
        /// </summary>
        internal static PageClient OpenNewProject(string rightUrl = null)
        {
            string[] names = rightUrl == null ? sites.Value : new[] { sites.Value[0], CreateToolkitSite("Compare right " + Guid.NewGuid().ToString("N").Substring(0, 6), rightUrl, "admin-b") };
            string name = "Project " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var form = new PageClient().Get(SiteA + "/Admin/CompareProjectEdit.aspx");
            string Option(string field, string text) => Regex.Match(
                Regex.Match(form.Html, "<select[^>]*name=\"[^\"]*" + Regex.Escape(field) + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value,
                "<option[^>]*value=\"([^\"]*)\"[^>]*>" + Regex.Escape(text) + "</option>").Groups[1].Value;
            form.Post(new Dictionary<string, string>
            {
                ["CompareProjectDisplayName$txt"] = name,
                ["CompareProjectLeftToolkitSiteGUID$drpObjects"] = Option("CompareProjectLeftToolkitSiteGUID$drpObjects", names[0]),
                ["CompareProjectRightToolkitSiteGUID$drpObjects"] = Option("CompareProjectRightToolkitSiteGUID$drpObjects", names[1])
            }, button: "btnOK");

            var list = new PageClient().Get(SiteA + "/Admin/CompareProjects.aspx");
            string row = Regex.Match(list.Html, "<tr>(?:(?!</tr>).)*" + Regex.Escape(name) + "(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Value;
            return list.Get(SiteA + "/CMSModules/VelbeToTools/Compare/Comparison_Results.aspx?guid=" + Regex.Match(row, "runcompare\\|([0-9a-f-]{36})").Groups[1].Value);
        }

        /// <summary>The filter set so that the compare needs no SQL Server: no database objects, pages and custom tables compared.</summary>
        internal static readonly Dictionary<string, string> NoSqlFilter = new Dictionary<string, string>
        {
            ["drpWithPaths$drp"] = "false",
            ["drpExcludePaths$drp"] = "true",
            ["drpExcludeFieldsContents$drp"] = "true"
        };

        /// <summary>The markup of one result grid.</summary>
        internal static string Grid(string html, string gridId) =>
            Regex.Match(html, "id=\"" + gridId + "_divGridBoundary\"(.*?)(?=id=\"\\w+_divGridBoundary\"|</form>)", RegexOptions.Singleline).Groups[1].Value;

        /// <summary>The names of the objects listed in a result grid.</summary>
        private static List<string> Names(string html, string gridId) =>
            Regex.Matches(Grid(html, gridId), "<tr data-type=\"[^\"]*\" data-id=\"[^\"]*\" data-rightid=\"[^\"]*\" data-name=\"([^\"]*)\"")
                .Cast<Match>().Select(m => HttpUtility.HtmlDecode(m.Groups[1].Value)).ToList();

        [Fact]
        public void RunShowsTheTwoSitesDifferencesInTheGrids()
        {
            var page = OpenNewProject();
            Assert.Contains("Comparison_Results.aspx?guid=", page.Url);
            Assert.Contains("click Run to compare", page.Text);
            Assert.Matches("value=\"Run\"[^>]*id=\"btnRunFilterWithoutSave\"", page.Html);

            page.Post(NoSqlFilter, button: "btnRunFilterWithoutSave");

            Assert.DoesNotContain("alert-error", page.Html);
            Assert.Matches("\\d+ objects compared in", page.Text);
            // Other tests add objects to the sites (imports, deployments), so only objects they leave alone are named.
            Assert.Superset(new HashSet<string> { "/About", "SiteA" }, new HashSet<string>(Names(page.Html, "gridLeft")));
            // Each page comes once, named by its alias path.
            Assert.Single(Names(page.Html, "gridLeft"), "/About");
            Assert.Contains("740fffd6-a834-56dd-8e05-e6e72bba2640", Names(page.Html, "gridRight"));
            Assert.Contains("Welcome", Names(page.Html, "gridMissingRight"));
            Assert.Empty(Names(page.Html, "gridMissingLeft"));

            // Refresh runs it again with the same filter.
            page.Post(button: "btnRunFilter");
            Assert.Contains("Welcome", Names(page.Html, "gridMissingRight"));
        }

        [Fact]
        public void ACompareThatNeedsDatabaseObjectsShowsTheSqlClientErrorOfTheAgent()
        {
            var page = OpenNewProject();
            page.Post(button: "btnRunFilterWithoutSave");

            // What site A's agent answers for the same profile: database objects are read with SQL.
            var reply = Json.Deserialize<Dictionary<string, object>>(SendGlobal(SiteA, new ToolkitRequestArguments { Action = MethodNames.GetKenticoObjects, Profile = new CompareProfile() }));
            Assert.Equal(true, reply["IsError"]);
            Assert.Contains("alert-error", page.Html);
            Assert.Contains(((string)reply["OriginalErrorText"]).Split('\n')[0], page.Text);
            Assert.DoesNotContain("<tr data-type=", page.Html);
        }

        [Fact]
        public void PagesAndCustomTableRowsAreComparedOnlyAsThePageSettingsSay()
        {
            var page = OpenNewProject();
            page.Post(new Dictionary<string, string>(NoSqlFilter) { ["drpExcludePaths$drp"] = "false", ["drpExcludeFieldsContents$drp"] = "false" }, button: "btnRunFilterWithoutSave");
            page.Post(new Dictionary<string, string> { ["gridIdentical$chkShowIdentical"] = "on" }, eventTarget: "gridIdentical$chkShowIdentical");
            Assert.Contains("Editors", Names(page.Html, "gridIdentical"));
            Assert.DoesNotMatch("data-type=\"(cms\\.document|customtableitem)", page.Html);

            // Pages on with /About excluded by its alias path: the other pages come once each.
            page.Post(new Dictionary<string, string>(NoSqlFilter) { ["txtFilterBizFormFormFieldName"] = "/About" }, button: "btnRunFilterWithoutSave");
            var names = Regex.Matches(page.Html, "<tr data-type=\"cms\\.document[^\"]*\" data-id=\"[^\"]*\" data-rightid=\"[^\"]*\" data-name=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.DoesNotContain("/About", names);
            Assert.Single(names, "/");
            Assert.Single(names, "/Home");
        }

        [Fact]
        public void EachFilterFieldReachesTheProfileValueItNamesAndASavedConfigurationBringsThemBack()
        {
            var fields = new Dictionary<string, string>
            {
                ["drpExcludeCodeNames$drp"] = "1",
                ["drpIncludeCodeNames$drp"] = "true",
                ["txtDateTimeFrom"] = "2020-01-02 03:04",
                ["txtDateTimeTo"] = "2030-05-06 07:08",
                ["drpExcludeObjectType$drp"] = "true",
                ["txtFilterBizFormSiteName"] = "folderin",
                ["txtFilterBizFormName"] = "folderout",
                ["drpIncludePageType$drp"] = "true",
                ["txtFilterBizFormFormDisplayName"] = "kwin",
                ["txtFilterBizFormFormComponentName"] = "kwout",
                ["drpWithPaths$drp"] = "false",
                ["drpExcludePaths$drp"] = "true",
                ["txtFilterBizFormFormFieldDisplayName"] = "/aliasin",
                ["txtFilterBizFormFormFieldName"] = "/aliasout",
                ["drpVersionHistory"] = "2",
                ["drpExcludeFieldsContents$drp"] = "true",
                ["drpExcludeFolders$drp"] = "true",
                ["txtFilterBizFormFormCodeName"] = "colout"
            };
            var page = OpenNewProject();
            string projectUrl = page.Url;
            page.Post(fields, button: "btnRunFilterWithoutSave");

            // The filter description is the profile's own summary of its values.
            string description = Regex.Match(page.Text, "INCLUDING:(.*?) EXCLUDING:(.*?) SEARCHING:").Value;
            string including = Regex.Match(description, "INCLUDING:(.*) EXCLUDING:").Groups[1].Value;
            string excluding = Regex.Match(description, "EXCLUDING:(.*) SEARCHING:").Groups[1].Value;
            foreach (string value in new[] { "Date Filter:", "2020", "2030", "Objects: Users", "Keywords: '\\kwin\\'", "Aliases: '\\/aliasin\\'", "Max Level: 2", "Custom Table Data", "Files: '\\folderin\\'" })
            {
                Assert.Contains(value, including);
            }
            foreach (string value in new[] { "Keywords: '\\kwout\\'", "Aliases: '\\/aliasout\\'", "Column Filter Exclude List: '\\colout\\'", "Files: '\\folderout\\'", "Database Objects" })
            {
                Assert.Contains(value, excluding);
            }

            string name = "Saved " + Guid.NewGuid().ToString("N").Substring(0, 6);
            page.Post(new Dictionary<string, string> { ["hdnShouldSaveProfile"] = "1", ["hdnSaveCompareConfigurationDisplayName"] = name });
            string saved = Regex.Match(page.Html, "<option selected=\"selected\" value=\"([^\"]+)\">" + name + "</option>").Groups[1].Value;
            Assert.NotEmpty(saved);

            // A new visit starts from the project's (empty) configuration; choosing the saved one fills every field again.
            var again = new PageClient().Get(projectUrl);
            Assert.Equal(string.Empty, again.Fields()[again.FieldName("txtFilterBizFormSiteName")]);
            again.Post(new Dictionary<string, string> { ["drpSavedConfigurations"] = saved }, eventTarget: again.FieldName("drpSavedConfigurations"));
            var shown = again.Fields();
            foreach (var field in fields)
            {
                Assert.Equal(field.Value, shown[again.FieldName(field.Key)]);
            }

            // Chosen on a page that still lists it after it was deleted, the saved configuration gives way to --New--.
            var other = OpenNewProject();
            var configurations = new PageClient().Get(SiteA + "/Admin/CompareConfigurations.aspx");
            configurations.Post(eventTarget: "gridConfigurations", eventArgument: "delete|" + Regex.Match(configurations.Html, "delete\\|(\\d+)(?:(?!</tr>).)*" + name, RegexOptions.Singleline).Groups[1].Value);
            other.Post(new Dictionary<string, string> { ["drpSavedConfigurations"] = saved }, eventTarget: other.FieldName("drpSavedConfigurations"));
            Assert.Contains("<option selected=\"selected\" value=\"" + Guid.Empty + "\">--New--</option>", other.Html);
        }

        [Fact]
        public void TheGridsRenderEachResultListAsATableWithTheirCheckBoxesAndScriptGlobals()
        {
            var page = OpenNewProject();
            page.Post(NoSqlFilter, button: "btnRunFilterWithoutSave");

            foreach (string grid in new[] { "gridLeft", "gridRight", "gridMissingRight" })
            {
                string table = Regex.Match(Grid(page.Html, grid), "<table>.*?</table>", RegexOptions.Singleline).Value;
                Assert.StartsWith("<table><thead><tr>", table);
                int headers = Regex.Matches(Regex.Match(table, "<thead>.*?</thead>", RegexOptions.Singleline).Value, "<th[ >]").Count;
                foreach (Match row in Regex.Matches(Regex.Match(table, "<tbody>.*?</tbody>", RegexOptions.Singleline).Value, "<tr .*?</tr>", RegexOptions.Singleline))
                {
                    Assert.Equal(headers, Regex.Matches(row.Value, "<td[ >]").Count);
                    Assert.Contains("searchViewButton", row.Value);
                }
            }
            Assert.Matches("<th[^>]*><span>Source Checksum</span></th><th[^>]*><span>Destination Checksum</span>", Grid(page.Html, "gridMissingRight"));
            Assert.Matches("data-type=\"cms.role\" data-id=\"\\d+\" data-rightid=\"\"", Grid(page.Html, "gridLeft"));

            // Identical and skipped items are counted, and listed once their own grid's box is ticked.
            Assert.Matches("\\d+ Objects were found below", Grid(page.Html, "gridIdentical"));
            Assert.DoesNotContain("<table>", Grid(page.Html, "gridIdentical"));
            page.Post(new Dictionary<string, string> { ["gridIdentical$chkShowIdentical"] = "on" }, eventTarget: "gridIdentical$chkShowIdentical");
            Assert.Contains("/Home", Names(page.Html, "gridIdentical"));
            Assert.DoesNotContain("<table>", Grid(page.Html, "gridSkipped"));
            page.Post(new Dictionary<string, string> { ["gridSkipped$chkShowSkipped"] = "on" }, eventTarget: "gridSkipped$chkShowSkipped");
            Assert.Matches("<th[^>]*><span>Name</span></th><th[^>]*><span>Reason</span></th>", Grid(page.Html, "gridSkipped"));
            Assert.Contains("Disabled via profile.SearchFileSystem setting", Grid(page.Html, "gridSkipped"));

            // The script globals the grids' client script reads are complete statements.
            Assert.Matches("var BSToolkitJS_AUTO_SEARCH = \\{url:'[^']*Comparison_Details.aspx\\?csiGuid=[0-9a-f-]{36}&csiGuid2=[0-9a-f-]{36}&cpGuid=\\w+'\\};", page.Html);
            Assert.Matches("var BSToolkitJS_COMPARE_SITES = \\{deployUrl:'[^']*Deployment_Report.aspx\\?sourceSiteGuid=[0-9a-f-]{36}&targetSiteGuid=[0-9a-f-]{36}', detailsUrl:'[^']*Comparison_Details.aspx'\\};", page.Html);
        }

        [Fact]
        public void ClearCacheComparesAfreshAndTheNextRunUsesTheCacheAgain()
        {
            string logs = Path.Combine(WebRoot(SiteA), "App_Data/CMSModules/VelbeTo.Tools/Logs");
            HashSet<string> Hashes() => new HashSet<string>(Directory.Exists(logs) ? Directory.GetFiles(logs, "*.Cache").Select(f => f.Substring(f.LastIndexOf('_') + 1)) : new string[0]);

            var page = OpenNewProject();
            page.Post(NoSqlFilter, button: "btnRunFilterWithoutSave");
            HashSet<string> cached = Hashes();
            Assert.Contains("id=\"btnClearCache\"", page.Html);

            page.Post(eventTarget: "btnClearCache");
            Assert.NotEmpty(Hashes().Except(cached));
            Assert.Contains("Welcome", Names(page.Html, "gridMissingRight"));

            HashSet<string> afterClear = Hashes();
            page.Post(button: "btnRunFilterWithoutSave");
            Assert.Empty(Hashes().Except(afterClear).Except(cached));
        }

        [Fact]
        public void AnUnknownProjectShowsAWarningInsteadOfTheFilter()
        {
            foreach (string query in new[] { "?guid=" + Guid.NewGuid(), string.Empty })
            {
                var page = new PageClient().Get(SiteA + "/CMSModules/VelbeToTools/Compare/Comparison_Results.aspx" + query);
                Assert.Equal(System.Net.HttpStatusCode.OK, page.Status);
                Assert.Contains("The compare project or one of its toolkit sites does not exist", page.Text);
                Assert.DoesNotContain("btnRunFilter", page.Html);
            }
        }

        [Fact]
        public void ACodeLookupRuleOfAnObjectTypeAndAColumnRunsNoSql()
        {
            // The rules GetIdCodeLookup builds for every compare: (object type, column, ends-with match[, object type match]).
            var rules = new List<ObjectCodeLookupInfo> { new ObjectCodeLookupInfo("cms.role", "RoleDisplayName", false), new ObjectCodeLookupInfo("VelbeTo.imageformat", "ImageFormatGUID", true, string.Empty) };
            rules[1].LoadIdCodeListFromSql();
            rules[1].MannuallyOverrideSingleRecord("aspx");

            Assert.Equal("Editors", Utils.SetReplacements(rules, "cms.role", "RoleDisplayName", "Editors", out bool changed));
            Assert.True(changed);
        }

        [Fact]
        public void AScheduledTaskWhoseDataHasNoIntervalIsComparedWithItsDataAsItIs()
        {
            var task = new CMS.DataEngine.BaseInfo(new CMS.DataEngine.ObjectTypeInfo("cms.scheduledtask", "CMS.ScheduledTask", "TaskID", "TaskName", "TaskDisplayName"));
            task.SetValue("TaskID", 1);
            task.SetValue("TaskName", "Cleanup");
            task.SetValue("TaskData", "keep30days");

            CompareObjectInfo compared = CompareObjectInfo.CreateInstance(task, new CompareProfile(), new List<ObjectCodeLookupInfo>(), true);
            Assert.Contains("<b>TaskData</b>: keep30days", compared.FullText);
        }
    }
}
