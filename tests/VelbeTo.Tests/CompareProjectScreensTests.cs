/*
 * Tests that drive site A's admin pages over HTTP with PageClient, covering toolkit sites, compare
 * projects, saved compare configurations and the group filter. Pages are read by regular
 * expressions: Option turns a dropdown's visible text into its posted value, SelectedOption reads
 * the value a dropdown shows as chosen, and Row cuts out the table row holding some text. Each
 * test names what it creates with six hex characters of a new GUID, so it can find its own row in
 * lists that other tests also fill. The helpers post the same form field names that the pages
 * render.
 */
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
    public class CompareProjectScreensTests
    {
        /// <summary>The value of the option with that text in the select whose name ends with the field.</summary>
        private static string Option(PageClient page, string field, string text)
        {
            // The select's name only has to end with the field, because ASP.NET prefixes control
            // names. The lazy match stops at the first closing tag. If nothing matches,
            // Groups[1].Value is empty, so Option returns an empty string.
            string select = Regex.Match(page.Html, "<select[^>]*name=\"[^\"]*" + Regex.Escape(field) + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
            // The option's whole inner text must equal the given text, so "Staging" does not match
            // an option reading "Staging 2".
            return Regex.Match(select, "<option[^>]*value=\"([^\"]*)\"[^>]*>" + Regex.Escape(text) + "</option>").Groups[1].Value;
        }

        /// <summary>
        /// The tempered token (?:(?!&lt;/select&gt;).)* keeps the search inside one select, so a
        /// selected option of a later dropdown is never taken. The pattern expects the selected
        /// attribute before value, and returns empty if no option is marked.
        /// </summary>
        private static string SelectedOption(PageClient page, string field) =>
            Regex.Match(page.Html, "<select[^>]*name=\"[^\"]*" + Regex.Escape(field) + "\"[^>]*>(?:(?!</select>).)*<option selected=\"selected\" value=\"([^\"]*)\"", RegexOptions.Singleline).Groups[1].Value;

        /// <summary>The grid row that shows the text.</summary>
        private static string Row(PageClient page, string text) =>
            Regex.Match(page.Html, "<tr>(?:(?!</tr>).)*" + Regex.Escape(text) + "(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Value;

        /// <summary>Adds a toolkit site on site A's toolkit-site form; returns its name.</summary>
        private static string CreateToolkitSite(string url)
        {
            // The name is "Site " plus the first six hex characters of a GUID, for example "Site
            // 3f9a1c". CreateProject uses this name as dropdown text to find the site.
            string name = "Site " + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The page returned by the post is dropped; the name is all the callers need.
            new PageClient().Get(SiteA + "/Admin/ToolkitSiteEdit.aspx")
                .Post(new Dictionary<string, string> { ["ToolkitSiteDisplayName$txt"] = name, ["ToolkitSiteUrl$txt"] = url }, button: "btnOK");
            return name;
        }

        /// <summary>Creates a project between site A (registered by the list itself) and the named site; returns the client on its edit page.</summary>
        private static PageClient CreateProject(string name, string rightSite, string group)
        {
            // One client loads the list and then the edit form. The option values below are
            // scraped from that form before posting, so the GUIDs sent are exactly the ones it
            // rendered.
            var page = new PageClient().Get(SiteA + "/Admin/CompareProjects.aspx").Get(SiteA + "/Admin/CompareProjectEdit.aspx");
            return page.Post(new Dictionary<string, string>
            {
                ["CompareProjectDisplayName$txt"] = name,
                ["CompareProjectLeftToolkitSiteGUID$drpObjects"] = Option(page, "CompareProjectLeftToolkitSiteGUID$drpObjects", "Example site A"),
                ["CompareProjectRightToolkitSiteGUID$drpObjects"] = Option(page, "CompareProjectRightToolkitSiteGUID$drpObjects", rightSite),
                ["CompareProjectToolkitGroupGUID$drpObjects"] = Option(page, "CompareProjectToolkitGroupGUID$drpObjects", group)
            }, button: "btnOK");
        }

        [Fact]
        public void AProjectIsCreatedBetweenTwoToolkitSitesListedWithThemAndItsGroupAndEdited()
        {
            string siteB = CreateToolkitSite(SiteB);
            string name = "Project " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var edit = CreateProject(name, siteB, "Staging");
            // After saving, the client is on the edit page of the stored project, whose URL
            // carries objectid.
            Assert.Contains("objectid=", edit.Url);
            Assert.Equal(Option(edit, "CompareProjectRightToolkitSiteGUID$drpObjects", siteB), SelectedOption(edit, "CompareProjectRightToolkitSiteGUID$drpObjects"));

            string row = Row(new PageClient().Get(SiteA + "/Admin/CompareProjects.aspx"), name);
            // For the left site, the assertions expect a trailing slash after SiteA. For site B,
            // they expect the address exactly as it was entered.
            Assert.Contains("<a href=\"" + SiteA + "/\" target=\"_blank\">Example site A (" + SiteA + "/)</a>", row);
            Assert.Contains(">" + siteB + " (" + SiteB + ")</a>", row);
            Assert.Contains("<td>Staging</td>", row);

            // Posting on the same client edits the saved project. An empty group value clears the
            // group, and the list then shows the grid's default group text.
            edit.Post(new Dictionary<string, string>
            {
                ["CompareProjectDisplayName$txt"] = name + " renamed",
                ["CompareProjectToolkitGroupGUID$drpObjects"] = ""
            }, button: "btnOK");
            row = Row(new PageClient().Get(SiteA + "/Admin/CompareProjects.aspx"), name + " renamed");
            Assert.Contains(">" + siteB + " (" + SiteB + ")</a>", row);
            Assert.Contains("<td>" + ToolkitConstants.DefaultGridGroupNameColumn + "</td>", row);
        }

        [Fact]
        public void WithoutASubscriptionRunCompareIsStoppedWithTheGatesMessageAndTheFormOffersNoRunButton()
        {
            // The settings form's test may have saved a serial number; this one starts from none.
            new PageClient().Get(SiteA + "/CMSModules/VelbeToTools/Settings/Settings.aspx").Post(new Dictionary<string, string> { ["serialNumberElement"] = string.Empty }, button: "submitButton");
            string name = "Gated " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var edit = CreateProject(name, "Example site A", "Production");
            // A fresh client opens the edit page, so the check sees the form as first rendered.
            Assert.DoesNotContain("Run compare", new PageClient().Get(edit.Url).Text);

            var list = new PageClient().Get(SiteA + "/Admin/CompareProjects.aspx");
            Assert.Contains("Enter the toolkit's serial number in its settings to compare sites.", list.Text);
            // The row's postback argument carries the project GUID in its 36-character dashed
            // form.
            string guid = Regex.Match(Row(list, name), "runcompare\\|([0-9a-f-]{36})").Groups[1].Value;
            Assert.NotEmpty(guid);
            // The grid's postback is posted with event target gridProjects and argument
            // "runcompare|<guid>".
            list.Post(eventTarget: "gridProjects", eventArgument: "runcompare|" + guid);

            Assert.EndsWith("/Admin/CompareProjects.aspx", list.Url);
            // MsgCompareProjectsDeleted is used as the format string, with the
            // scheduled-subscription message as {0} and an empty {1}.
            Assert.Contains(string.Format(ToolkitConstants.MsgCompareProjectsDeleted, ToolkitConstants.MsgCompareProjectsDeletedSubscriptionScheduled, string.Empty), list.Text);
            // The vendor service's log shows that the gate asked for subscription info and touched
            // CompareSession.
            string vendorLog = File.ReadAllText(Path.Combine(WebRoot(SiteA), "App_Data/VendorService.log"));
            Assert.Contains("getsubscriptioninfo", vendorLog);
            Assert.Contains("CompareSession", vendorLog);
        }

        [Fact]
        public void AProjectWhoseSiteWasDeletedStillListsWithTheSiteMarkedNotFound()
        {
            // This toolkit site exists only to be deleted under a project that uses it.
            string doomed = CreateToolkitSite("http://127.0.0.1:9/");
            string name = "Orphan " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var edit = CreateProject(name, doomed, "(default group)");
            // The site's GUID is read before deletion, because the list then shows it after the
            // blank-value prefix.
            string siteGuid = SelectedOption(edit, "CompareProjectRightToolkitSiteGUID$drpObjects");

            var sites = new PageClient().Get(SiteA + "/Admin/ToolkitSites.aspx");
            // Unlike projects, sites are deleted by their numeric ID.
            string siteId = Regex.Match(Row(sites, doomed), "delete\\|(\\d+)").Groups[1].Value;
            sites.Post(eventTarget: "gridSites", eventArgument: "delete|" + siteId);

            string row = Row(new PageClient().Get(SiteA + "/Admin/CompareProjects.aspx"), name);
            Assert.Contains("<td>" + ToolkitConstants.MsgCompareProjectsGridBlankValueSite + siteGuid + "</td>", row);
            Assert.Contains("Example site A (", row);
        }

        [Fact]
        public void SavedConfigurationsAreListedWithTheirProfileReadableAndOpenANewProjectWithThemAsTemplate()
        {
            var list = new PageClient().Get(SiteA + "/Admin/CompareConfigurations.aspx");
            // This configuration must already exist on site A. Its profile summary is asserted in
            // readable form, without encoded newlines.
            string row = Row(list, "Pages and custom tables, no users or roles");
            Assert.Contains("INCLUDING:All Objects. Page Options: Page Types: 'cms.menuitem'. Custom Table Data,", row);
            Assert.Contains("EXCLUDING:Objects: 'cms.user' | 'cms.role'.", row);
            Assert.DoesNotContain("%0A", row);

            // A configuration saved on a results page with braces in a keyword shows them as they are.
            string name = "Braces " + Guid.NewGuid().ToString("N").Substring(0, 6);
            // Braces are put in an include keyword on a new results page, and the hidden fields
            // ask that page to save its profile under the new name.
            CompareResultsTests.OpenNewProject().Post(new Dictionary<string, string> { ["drpIncludePageType$drp"] = "true", ["txtFilterBizFormFormDisplayName"] = "{%currentuser%}", ["hdnShouldSaveProfile"] = "1", ["hdnSaveCompareConfigurationDisplayName"] = name });
            // The row is HTML-decoded and stripped of %0A before the check, so the keyword is
            // found wrapped as '\…\'.
            Assert.Contains("Keywords: '\\{%currentuser%}\\'", HttpUtility.HtmlDecode(Row(new PageClient().Get(SiteA + "/Admin/CompareConfigurations.aspx"), name)).Replace("%0A", ""));

            // The GUID comes from the row read earlier, not from the list after the save.
            string guid = Regex.Match(row, "edit\\|([0-9a-f-]{36})").Groups[1].Value;
            list.Post(eventTarget: "gridConfigurations", eventArgument: "edit|" + guid);
            // The edit postback redirects to a new project form that uses the configuration as a
            // template, and its dropdown is preset to it.
            Assert.Contains("CompareProjectEdit.aspx?TemplateID=" + guid, list.Url);
            Assert.Equal(guid, SelectedOption(list, "CompareProjectCompareConfigurationGuid$drpObjects"));
        }

        [Fact]
        public void TheGroupFilterListsTheGroupsKeepsTheChoiceInItsCookieAndReturnsItsWhereCondition()
        {
            var page = new PageClient().Get(SiteA + "/Admin/ToolkitGroupFilter.aspx");
            var options = Regex.Matches(page.Html, "<option[^>]*>([^<]*)</option>").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            // The order is asserted too: the any-group entry, then Anonymous, then groups
            // alphabetically.
            Assert.Equal(new[] { "-- Any Group --", "Anonymous", "Production", "Staging" }, options);
            string staging = Option(page, "groupList", "Staging");

            page.Post(new Dictionary<string, string> { ["groupList"] = staging }, button: "btnOK");
            // A real group becomes an EXISTS condition on Membership_UserGroup with that group's
            // GUID.
            Assert.Contains("(EXISTS (SELECT MemberUserID FROM Membership_UserGroup WHERE GroupGUID = '" + staging + "' AND MemberUserID in (UserID)))", page.Text);

            // The same client is reused, so the choice saved by the last post can come back as the
            // selected option.
            page.Get(SiteA + "/Admin/ToolkitGroupFilter.aspx");
            Assert.Equal(staging, SelectedOption(page, "groupList"));

            page.Post(new Dictionary<string, string> { ["groupList"] = "Anonymous" }, button: "btnOK");
            // "Anonymous" means users in no group, so the condition is NOT EXISTS without a
            // GroupGUID.
            Assert.Contains("(NOT EXISTS (SELECT MemberUserID FROM Membership_UserGroup WHERE MemberUserID in (UserID)))", page.Text);
            page.Post(new Dictionary<string, string> { ["groupList"] = "NA" }, button: "btnOK");
            // An unknown value such as "NA" yields no condition, so the text ends right after the
            // label.
            Assert.Matches("applies on SQL Server\\): \\s*$", page.Text);
        }
    }
}
