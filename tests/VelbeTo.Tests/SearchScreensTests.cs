using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using VelbeTo.Core;
using Xunit;
using static VelbeTo.Tests.ExampleSites;

namespace VelbeTo.Tests
{
    /// <summary>
    /// The search module's screens on site A: its site list and form, the search results page (Search_Results.aspx)
    /// searching site B through its agent, and a hit's details dialog (Search_Details.aspx); and the agent's search
    /// action with the rules of its weighting and matching.
    /// </summary>
    public class SearchScreensTests
    {
        /// <summary>A toolkit site for site B, made on site A's search site form, with its key; its GUID.</summary>
        private static readonly Lazy<string> siteB = new Lazy<string>(() =>
        {
            string name = "Search B " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var page = new PageClient().Get(SiteA + "/Admin/SearchSiteEdit.aspx")
                .Post(new Dictionary<string, string> { ["ToolkitSiteDisplayName$txt"] = name, ["ToolkitSiteUrl$txt"] = SiteB }, button: "btnOK");
            page.Post(button: "btnCheckVersion");
            page.Post(new Dictionary<string, string> { ["txtCredentialsUsername"] = "administrator", ["txtCredentialsPassword"] = "admin-b" }, button: "btnSubmitCredentials");
            Assert.Equal(SiteKey(SiteB), page.Fields()[page.FieldName("txtTokenEncrypted")]);
            var list = new PageClient().Get(SiteA + "/Admin/SearchSites.aspx");
            string row = Regex.Match(list.Html, "<tr(?:(?!</tr>).)*" + name + "(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Value;
            return Regex.Match(row, "search\\|([0-9a-f-]{36})").Groups[1].Value;
        });

        /// <summary>The filter set so that the search needs no SQL Server: no database objects.</summary>
        private static readonly Dictionary<string, string> NoSqlFilter = new Dictionary<string, string> { ["drpWithPaths$drp"] = "false" };

        private static Dictionary<string, string> Search(string terms, Dictionary<string, string> filter = null)
        {
            var fields = new Dictionary<string, string>(filter ?? new Dictionary<string, string>()) { ["txtSearch"] = terms };
            return fields;
        }

        /// <summary>The hits of the results grid: (name, type, id, weight, "Found in" as the page shows it).</summary>
        private static List<string[]> Hits(string html) =>
            Regex.Matches(html, "<tr data-type=\"([^\"]*)\" data-id=\"([^\"]*)\" data-rightid=\"\" data-name=\"([^\"]*)\">(.*?)</tr>", RegexOptions.Singleline)
                .Cast<Match>().Select(m =>
                {
                    string[] cells = Regex.Matches(m.Groups[4].Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline).Cast<Match>()
                        .Select(c => Regex.Replace(c.Groups[1].Value, "<[^>]+>", string.Empty)).ToArray();
                    return new[] { HttpUtility.HtmlDecode(m.Groups[3].Value), m.Groups[1].Value, m.Groups[2].Value, cells[3], HttpUtility.HtmlDecode(cells[5]) };
                }).ToList();

        [Fact]
        public void TheSearchSiteListsSearchActionOpensTheResultsPageOnThatSite()
        {
            string guid = siteB.Value;
            var list = new PageClient().Get(SiteA + "/Admin/SearchSites.aspx");
            list.Post(eventTarget: "gridSearchSites", eventArgument: "search|" + guid);

            Assert.Contains("Search_Results.aspx?siteguid=" + guid, list.Url);
            Assert.Matches("<option selected=\"selected\" value=\"" + guid + "\">", list.Html);
            Assert.Contains(SiteB, list.Text);
        }

        [Fact]
        public void TheSearchSiteFormShowsItsGuidedTourAndInEditModeTheKeyButton()
        {
            var form = new PageClient().Get(SiteA + "/Admin/SearchSiteEdit.aspx");
            Assert.Contains("#task_new", form.Text);

            string guid = siteB.Value;
            var list = new PageClient().Get(SiteA + "/Admin/SearchSites.aspx");
            string id = Regex.Match(Regex.Match(list.Html, "<tr(?:(?!</tr>).)*" + guid + "(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Value, "edit\\|(\\d+)").Groups[1].Value;
            var edit = new PageClient().Get(SiteA + "/Admin/SearchSiteEdit.aspx?objectid=" + id);
            Assert.Contains("#task_modify", edit.Text);
            // Its header button opens the edited site's form.
            var key = edit.Follow("Setup Secret Key");
            Assert.Contains("adapter=simpleconnect", key.Url);
            Assert.Equal(SiteB, key.Fields()[key.FieldName("ToolkitSiteUrl$txt")]);
        }

        [Fact]
        public void ASearchOfSiteBListsTheObjectHoldingTheTermAndItsDetailsOpen()
        {
            var page = new PageClient().Get(SiteA + "/CMSModules/GARRENORSearch/UI/Search_Results.aspx?siteguid=" + siteB.Value);
            page.Post(Search("glad", NoSqlFilter), button: "btnRunFilterWithoutSave");

            Assert.DoesNotContain("alert-error", page.Html);
            var hits = Hits(page.Html);
            var welcome = hits.Single(h => h[0].Contains("Welcome"));
            Assert.Equal("cms.emailtemplate", welcome[1]);
            Assert.True(int.Parse(welcome[3]) > 0);
            Assert.Contains("found for search: glad", page.Text);
            // "Found in" is the object's text around the term, without the markup of its full text.
            Assert.Contains("We are glad you came.", welcome[4]);
            Assert.DoesNotContain("<", welcome[4]);

            // The View button opens the dialog with the object's columns, the terms in bold and the site.
            var details = page.Open(page.ViewUrl("Welcome"));
            Assert.Contains("Search Terms: glad", details.Text);
            Assert.Contains("Site " + SiteB + " Object Welcome e-mail", details.Text);
            Assert.Contains("We are <b>glad</b> you came.", details.Html);
            // Its content-tree link passes the site's URL to its script as a string.
            Assert.Contains("openRemoteDocumentName('" + SiteB + "')", HttpUtility.HtmlDecode(details.Html));

            // Terms with brackets: the page type's display name, which its form definition follows.
            page.Post(Search("Page (menu item)", NoSqlFilter), button: "btnRunFilterWithoutSave");
            Assert.Contains("ClassFormDefinition: <form>", Hits(page.Html).Single(h => h[0] == "CMS.MenuItem")[4]);
            var pageType = page.Open(page.ViewUrl("CMS.MenuItem"));
            Assert.Equal(System.Net.HttpStatusCode.OK, pageType.Status);
            Assert.Contains("<b>Page</b> <b>(menu</b> <b>item)</b>", pageType.Html);

            // Every stylesheet and script the results page asks for is there.
            foreach (Match resource in Regex.Matches(page.Html, "<(?:link[^>]*href|script[^>]*src)=\"([^\"]+)\""))
            {
                Assert.Equal(System.Net.HttpStatusCode.OK, new PageClient().Get(new Uri(new Uri(page.Url), HttpUtility.HtmlDecode(resource.Groups[1].Value)).ToString()).Status);
            }
        }

        [Fact]
        public void ASearchThatNeedsDatabaseObjectsShowsTheSqlClientErrorOfTheAgent()
        {
            var page = new PageClient().Get(SiteA + "/CMSModules/GARRENORSearch/UI/Search_Results.aspx?siteguid=" + siteB.Value);
            page.Post(Search("glad"), button: "btnRunFilterWithoutSave");

            var profile = new CompareProfile();
            profile.SetSearchTerms("glad");
            var reply = Json.Deserialize<Dictionary<string, object>>(SendGlobal(SiteB, new ToolkitRequestArguments { Action = ToolkitObjectHelper.ToolkitAction_Search, Profile = profile }));
            Assert.Equal(true, reply["IsError"]);
            Assert.Contains("alert-error", page.Html);
            Assert.Contains(((string)reply["OriginalErrorText"]).Split('\n')[0], page.Text);
            Assert.Empty(Hits(page.Html));
        }

        [Fact]
        public void NoSiteChosenEmptyTermsAndAnUnknownSiteGiveTheirMessages()
        {
            var page = new PageClient().Get(SiteA + "/CMSModules/GARRENORSearch/UI/Search_Results.aspx?siteguid=" + siteB.Value);
            page.Post(Search("   ", NoSqlFilter), button: "btnRunFilterWithoutSave");
            Assert.Contains("Search box cannot be blank.", page.Text);

            // Site B's own toolkit site does not match its address, so its results page starts at "<Select site>".
            var noSite = new PageClient().Get(SiteB + "/CMSModules/GARRENORSearch/UI/Search_Results.aspx");
            Assert.Matches("<select[^>]*lstSites[^>]*>\\s*<option[^>]*value=\"\">&lt;Select site&gt;</option>", noSite.Html);
            noSite.Post(Search("glad", NoSqlFilter), button: "btnRunFilterWithoutSave");
            Assert.Contains("Search must have a site selected.", noSite.Text);

            // Choosing "<Select site>" again after a site, and an unknown site in the query, lead to the same message.
            string own = Regex.Match(noSite.Html, "<option value=\"([0-9a-f-]{36})\">Example site B</option>").Groups[1].Value;
            noSite.Post(new Dictionary<string, string> { ["lstSites"] = own }, eventTarget: noSite.FieldName("lstSites"));
            Assert.Contains("Example site B " + SiteB, noSite.Text);
            noSite.Post(new Dictionary<string, string> { ["lstSites"] = "" }, eventTarget: noSite.FieldName("lstSites"));
            Assert.Equal(System.Net.HttpStatusCode.OK, noSite.Status);
            noSite.Post(Search("glad", NoSqlFilter), button: "btnRunFilterWithoutSave");
            Assert.Contains("Search must have a site selected.", noSite.Text);

            var unknown = new PageClient().Get(SiteB + "/CMSModules/GARRENORSearch/UI/Search_Results.aspx?siteguid=" + Guid.NewGuid());
            Assert.Equal(System.Net.HttpStatusCode.OK, unknown.Status);
            Assert.Matches("<select[^>]*lstSites[^>]*>\\s*<option[^>]*value=\"\">&lt;Select site&gt;</option>", unknown.Html);
            unknown.Post(Search("glad", NoSqlFilter), button: "btnRunFilterWithoutSave");
            Assert.Contains("Search must have a site selected.", unknown.Text);
        }

        /// <summary>The agent's search of site B for the terms, with no database objects; its hits.</summary>
        private static List<Dictionary<string, object>> AgentSearch(string terms, bool pagesAndCustomTables = false)
        {
            var profile = new CompareProfile { SearchDatabaseObjects = false, RequestFrom = CompareProfile.ToolkitModule.Search, SearchPages = pagesAndCustomTables, SearchCustomTableData = pagesAndCustomTables };
            profile.SetSearchTerms(terms);
            var reply = Json.Deserialize<Dictionary<string, object>>(SendForSite(SiteB, new ToolkitRequestArguments { Action = ToolkitObjectHelper.ToolkitAction_Search, Profile = profile }));
            Assert.True(reply.ContainsKey("KenticoVersion") && reply.ContainsKey("Version"));
            return ((System.Collections.ArrayList)reply["SearchResultInfoList"]).Cast<Dictionary<string, object>>().ToList();
        }

        [Fact]
        public void TheAgentsSearchListsEachMatchingObjectOnceWithItsTypeAndId()
        {
            var hits = AgentSearch("glad").Where(h => (string)h["Type"] == "cms.emailtemplate").ToList();
            var hit = Assert.Single(hits);
            Assert.Equal("1", hit["ID"]);
            Assert.Equal("Welcome", hit["Name"]);
            Assert.Equal("Welcome e-mail", hit["Display"]);
            Assert.Contains("glad", (string)hit["Context"]);

            // Pages and custom-table rows come from their own sections, once each.
            Assert.Single(AgentSearch("deploy", true), h => (string)h["Type"] == "customtableitem.velbeto.faq");
            Assert.Equal("/Home", Assert.Single(AgentSearch("Home", true), h => ((string)h["Type"]).StartsWith("cms.document"))["Name"]);
        }

        [Fact]
        public void TheAgentsSearchMatchesAtTheStartWeighsPhrasesAboveScatteredTermsAndNeedsEveryTerm()
        {
            string fullText = Json.Deserialize<Dictionary<string, object>>(SendForSite(SiteB, new ToolkitRequestArguments { Action = ActionNames.GetObjectDetails, Type = "cms.emailtemplate", Id = "1", Profile = new CompareProfile() }))["FullText"] as string;
            // The object's text starts with this term and holds it nowhere else: a match at position 0.
            string start = fullText.Substring(0, fullText.IndexOf("</b>") + 4);
            Assert.Equal(fullText.LastIndexOf(start), fullText.IndexOf(start));
            Assert.Contains(AgentSearch(start), h => (string)h["Type"] == "cms.emailtemplate" && (string)h["ID"] == "1");

            int phrase = AgentSearch("glad you").Where(h => (string)h["Type"] == "cms.emailtemplate").Select(h => (int)h["ResultWeight"]).Single();
            int scattered = AgentSearch("glad Hello").Where(h => (string)h["Type"] == "cms.emailtemplate").Select(h => (int)h["ResultWeight"]).Single();
            Assert.True(phrase > scattered, phrase + " > " + scattered);
            Assert.DoesNotContain(AgentSearch("glad nowhere-word"), h => (string)h["Type"] == "cms.emailtemplate");
        }
    }
}
