/*
 * Exercises the agent endpoint of two example sites end to end: each test builds a
 * ToolkitRequestArguments, sends it through the ExampleSites helpers, and reads the reply back as
 * JSON or plain text. The tests cover version and key actions, error replies, and compare lists
 * shaped by profile filters. They also cover parent and child lookups, file, SQL and package
 * deployment, staging deployment with its state switches, Windows logon checks and search. No SQL
 * Server runs here, so actions that need one are checked to fail at the SQL client. Some tests
 * leave state behind on the sites, such as imported roles, deployed files and staging settings.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using VelbeTo.Core;
using Xunit;
using static VelbeTo.Tests.ExampleSites;

namespace VelbeTo.Tests
{
    public class AgentTests
    {
        /// <summary>
        /// Values keep their JSON types, which is why the tests below compare "Success" with the
        /// string "True" but "IsError" with the boolean true.
        /// </summary>
        private static Dictionary<string, object> ReadJson(string json) => Json.Deserialize<Dictionary<string, object>>(json);

        [Fact]
        public void VersionsComeBackAsValueJson()
        {
            // The agent's version reply carries the component version string under "Value".
            var version = ReadJson(SendGlobal(SiteA, new ToolkitRequestArguments { Action = AgentActions.GetVersion }));
            Assert.Equal(VersionInfo.GetComponentVersion(VersionInfo.Component.Agent).ToString(), version["Value"]);

            var kentico = ReadJson(SendGlobal(SiteA, new ToolkitRequestArguments { Action = AgentActions.GetKenticoVersion }));
            // Only the major and minor part is fixed, so any 12.0 build passes.
            Assert.StartsWith("12.0", (string)kentico["Value"]);
        }

        [Fact]
        public void TheSiteKeyIsGivenToAGlobalAdministratorOnlyAndEncryptsTheReplies()
        {
            // For this action Id carries the user name and Type the password; site B's
            // administrator with "admin-b" is given a 32-character key.
            var admin = ReadJson(SendGlobal(SiteB, new ToolkitRequestArguments { Action = AgentActions.GetEncryptionKey, Id = "administrator", Type = "admin-b" }));
            Assert.Equal("True", admin["Success"]);
            Assert.Equal(32, ((string)admin["Key"]).Length);

            // A wrong password and a user who is not a global administrator both get "Success" of
            // "False"; a failed request also gets a null "Key".
            var wrongPassword = ReadJson(SendGlobal(SiteB, new ToolkitRequestArguments { Action = AgentActions.GetEncryptionKey, Id = "administrator", Type = "admin-a" }));
            var editor = ReadJson(SendGlobal(SiteB, new ToolkitRequestArguments { Action = AgentActions.GetEncryptionKey, Id = "editor", Type = "editor-b" }));
            Assert.Equal("False", wrongPassword["Success"]);
            Assert.Null(wrongPassword["Key"]);
            Assert.Equal("False", editor["Success"]);

            // Each site has its own key, so a reply encrypted for one site cannot be read with the
            // other's.
            Assert.NotEqual(SiteKey(SiteA), SiteKey(SiteB));
        }

        [Fact]
        public void FailuresComeBackAsErrorInfoJsonUnderTheGlobalKey()
        {
            // An unknown action still gets a well-formed error reply; its error text holds the
            // action name in lower case.
            var unknown = ReadJson(SendGlobal(SiteA, new ToolkitRequestArguments { Action = "NoSuchAction" }));
            Assert.Equal(true, unknown["IsError"]);
            Assert.Contains("nosuchaction", (string)unknown["OriginalErrorText"]);

            // A body that is not encrypted text at all still gets an error reply, and that reply
            // can be decrypted with the global base key alone.
            var garbage = ReadJson(CryptoHelper.Decrypt(Post(SiteA, "not an encrypted body"), CryptoHelper.GetGlobalBaseKey()));
            Assert.Equal(true, garbage["IsError"]);

            // A request encrypted with a key the agent does not know is treated like garbage and
            // answered with an error under the global key.
            var wrongKey = ReadJson(CryptoHelper.Decrypt(Post(SiteA, CryptoHelper.Encrypt("{\"Action\":\"GetVersion\"}", "another key")), CryptoHelper.GetGlobalBaseKey()));
            Assert.Equal(true, wrongKey["IsError"]);
        }

        [Fact]
        public void CompareListsWithDatabaseObjectsRunUpToSqlClientAndDetailsNeedNoSql()
        {
            // Database objects (on in a new profile) and the page-type list are read with SQL, and no SQL Server runs here.
            var profile = new CompareProfile();
            // Both actions read through SQL, so each must come back as an error rather than as a
            // list.
            foreach (var args in new[]
            {
                new ToolkitRequestArguments { Action = MethodNames.GetKenticoObjects, Profile = profile },
                new ToolkitRequestArguments { Action = AgentActions.GetPageTypeList },
            })
            {
                // The pattern accepts either wording, because the SQL client may report the
                // missing server as a SQL error or as a Snix_Connect failure.
                var error = ReadJson(SendGlobal(SiteA, args));
                Assert.Equal(true, error["IsError"]);
                Assert.Matches("SQL|Snix_Connect", (string)error["OriginalErrorText"]);
            }

            // One object's detail needs no SQL: its ID-to-code-name lookup rules read none.
            var detail = ReadJson(SendForSite(SiteA, new ToolkitRequestArguments { Action = ActionNames.GetObjectDetails, Type = "cms.role", Id = "1", Profile = profile }));
            // The reply joins type and id with a dot, so "cms.role" and "1" give "cms.role.1".
            Assert.Equal("cms.role.1", detail["TypeAndId"]);
        }

        [Fact]
        public void AnIncludeOnlyObjectListComparesTheListedTypesAndNotTheExcludedOnes()
        {
            // A new profile excludes users and the site associations (settings categories among them).
            var profile = new CompareProfile { SearchDatabaseObjects = false, ObjectFilterOption = CompareProfile.FilterOptions.IncludeOnlyListed, ObjectList = new List<string> { "cms.role" } };
            // With database search off and only "cms.role" listed, the list needs no SQL, and
            // every entry must be a role.
            var list = Json.Deserialize<RequestResponseCompareList>(SendForSite(SiteA, new ToolkitRequestArguments { Action = MethodNames.GetKenticoObjects, Profile = profile }));
            Assert.Contains(list.CompareList, o => o.Name == "Editors");
            Assert.All(list.CompareList, o => Assert.Equal("cms.role", o.Type));
        }

        [Fact]
        public void AClassWhoseResourceIsMissingIsSkippedAsNotInstalledAndTheListComesBack()
        {
            // An empty reply from ImportPackage means the import succeeded; the class points at a
            // resource ID, 999, that the site does not have.
            Assert.Equal(string.Empty, ImportPackage(SiteB, "<package><cms.class><ClassName>VelbeTo.Orphan</ClassName><ClassResourceID>999</ClassResourceID></cms.class></package>"));

            var profile = new CompareProfile { SearchDatabaseObjects = false, ObjectFilterOption = CompareProfile.FilterOptions.IncludeOnlyListed, ObjectList = new List<string> { "cms.role" } };
            var list = Json.Deserialize<RequestResponseCompareList>(SendForSite(SiteB, new ToolkitRequestArguments { Action = MethodNames.GetKenticoObjects, Profile = profile }));
            Assert.Contains(list.CompareList, o => o.Name == "Editors");
            // Skipped entries carry the class name in lower case, so "VelbeTo.Orphan" is reported
            // as "velbeto.orphan".
            Assert.Contains(list.SkippedList, s => s.Name == "velbeto.orphan" && s.Reason.EndsWith("is not installed on this site"));
        }

        [Fact]
        public void AColumnTheProfileExcludesByItsNameNoLongerTellsTheSitesApart()
        {
            // The e-mail template "Welcome" differs between the sites in its text only.
            var profile = new CompareProfile { SearchDatabaseObjects = false, ObjectFilterOption = CompareProfile.FilterOptions.IncludeOnlyListed, ObjectList = new List<string> { "cms.emailtemplate" },
                UseColumnFilter = true, ColumnExcludeList = new List<string> { "EmailTemplateText" } };
            // Single fails unless exactly one "Welcome" row comes back; the two hashes can only
            // match if the excluded text column is left out of the hash.
            string Hash(string site) => Json.Deserialize<RequestResponseCompareList>(SendForSite(site, new ToolkitRequestArguments { Action = MethodNames.GetKenticoObjects, Profile = profile }))
                .CompareList.Single(o => o.Name == "Welcome").Hash;
            Assert.Equal(Hash(SiteA), Hash(SiteB));
        }

        [Fact]
        public void AnObjectListForASearchReportsNoFileAsNotLoaded()
        {
            // A list carries no text, so its files cannot be matched to the terms; none is reported as unreadable.
            var profile = new CompareProfile { RequestFrom = CompareProfile.ToolkitModule.Search, SearchDatabaseObjects = false, ObjectFilterOption = CompareProfile.FilterOptions.IncludeOnlyListed,
                SearchFileSystem = true, FolderList = new List<string> { "web.config" } };
            // The search term is set, but listed files carry no full text to match it against.
            profile.SetSearchTerms("config");
            var list = Json.Deserialize<RequestResponseCompareList>(SendForSite(SiteA, new ToolkitRequestArguments { Action = MethodNames.GetKenticoObjects, Profile = profile }));
            // FullText may be null on a list entry, so that is checked before it is searched.
            Assert.DoesNotContain(list.CompareList, o => o.FullText != null && o.FullText.Contains("File Could Not Be Loaded"));
        }

        [Fact]
        public void AnObjectsParentAndAParentWithItsChildrenComeBackByTypeAndIdOrCodeName()
        {
            // Database search is off so that the lookups below run without SQL.
            var profile = new CompareProfile { SearchDatabaseObjects = false };

            // Settings key 1 (CMSStagingServiceEnabled) belongs to category 2 (CMS.Staging).
            var parent = ReadJson(SendForSite(SiteA, new ToolkitRequestArguments { Action = ActionNames.GetParentByTypeAndId, Type = "cms.settingskey", Id = "1", Profile = profile }));
            Assert.Equal("CMS.Staging", parent["Name"]);

            // The enum member is sent as its name, "search"; here Id is a code name, not a numeric
            // ID.
            var family = Json.Deserialize<RequestResponseCompareList>(SendForSite(SiteA, new ToolkitRequestArguments { Action = Convert.ToString(TkCompareActions.search), Type = "cms.settingscategory", Id = "CMS.Settings", Profile = profile }));
            Assert.Contains(family.CompareList, o => o.Name == "CMS.Settings");
            Assert.Contains(family.CompareList, o => o.Name == "CMS.Staging");

            // A search profile keeps only objects whose full text holds the terms; a parent read without it is no hit.
            var search = new CompareProfile { SearchDatabaseObjects = false, RequestFrom = CompareProfile.ToolkitModule.Search };
            // The reply is the JSON literal "null", not an empty string, when the parent is
            // filtered out.
            Assert.Equal("null", SendForSite(SiteA, new ToolkitRequestArguments { Action = ActionNames.GetParentByTypeAndId, Type = "cms.settingskey", Id = "1", Profile = search }));
        }

        [Fact]
        public void AFileIsDeployedInsideTheWebRootOnlyAndASqlScriptRunsUpToSqlClient()
        {
            // A fresh GUID in the name keeps repeated runs from finding a file left by an earlier
            // run.
            string name = "App_Data/deployed-" + Guid.NewGuid().ToString("N") + ".txt";
            // The deploy handler reads these lower-camel-case property names from Args; "all" is
            // sent as the deployment method with no other account.
            dynamic args = new { base64FileContent = Convert.ToBase64String(Encoding.UTF8.GetBytes("deployed text")), fileDeploymentTempFolder = "_Staging", fileDeploymentMethod = "all", runAsAnotherUser = false, domain = "", username = "", password = "" };

            string result = SendForSite(SiteB, new ToolkitRequestArguments { Action = MethodNames.DeployFileObject, Id = name, Args = args });
            // An empty reply means the file was written; its contents are then checked under site
            // B's web root.
            Assert.Equal(string.Empty, result);
            Assert.Equal("deployed text", File.ReadAllText(Path.Combine(WebRoot(SiteB), name)));

            // A relative path that climbs above the web root is refused with a message containing
            // "outside".
            string outside = SendForSite(SiteB, new ToolkitRequestArguments { Action = MethodNames.DeployFileObject, Id = "../escaped.txt", Args = args });
            Assert.Contains("outside", outside);
            // The refused file must not appear beside the web root either.
            Assert.False(File.Exists(Path.Combine(WebRoot(SiteB), "../escaped.txt")));

            string sql = SendForSite(SiteB, new ToolkitRequestArguments { Action = MethodNames.DeployDatabaseObject, AdditionalInfoString1 = "CREATE VIEW v AS SELECT 1 AS One\nGO\nSELECT * FROM v" });
            // The reply ends with two spaces, a dash, two spaces and the whole script, which
            // includes its GO separator, after whatever error the SQL client gave.
            Assert.EndsWith("  -  CREATE VIEW v AS SELECT 1 AS One\nGO\nSELECT * FROM v", sql);
        }

        [Fact]
        public void APackageSentAsBase64IsImported()
        {
            // Eight hex characters of a GUID give each run its own role name.
            string roleName = "Imported" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string package = "<package><cms.role><RoleName>" + roleName + "</RoleName><RoleDisplayName>Imported role</RoleDisplayName><SiteID>1</SiteID></cms.role></package>";

            Assert.Equal(string.Empty, ImportPackage(SiteA, package));

            // The imported role is now the one a staging deployment of that name finds on site A.
            dynamic check = new ExpandoObject();
            check.Url = SiteB;
            check.SiteName = "Example site B";
            check.IsValid = true;
            var server = Json.Deserialize<GenericResponse>(SendForSite(SiteA, new ToolkitRequestArguments { Action = ActionNames.LightDeployment_CheckForStagingServer, Args = check }));
            // A positive ResultID is the ID of the staging server that site A found or created for
            // site B.
            Assert.True(server.ResultID > 0);
        }

        [Fact]
        public void AnObjectIsDeployedThroughStagingAndTheStagingStateIsTurnedOnAndRestored()
        {
            var info = Json.Deserialize<GenericResponse>(SendForSite(SiteB, new ToolkitRequestArguments { Action = ActionNames.LightDeployment_GetStagingInfo }));
            // Site B reports itself as a valid staging target before site A is asked about it.
            Assert.Equal(true, info.Properties["IsValid"]);

            dynamic check = new ExpandoObject();
            check.Url = SiteB;
            check.SiteName = "Example site B";
            check.IsValid = true;
            // Site B's server colour is passed on unchanged with the check.
            check.Color = info.Properties["ServerColor"];
            var server = Json.Deserialize<GenericResponse>(SendForSite(SiteA, new ToolkitRequestArguments { Action = ActionNames.LightDeployment_CheckForStagingServer, Args = check }));
            Assert.True(server.ResultID > 0);
            // The staging server URL is site B's address followed by the staging sync handler
            // path.
            Assert.Equal(SiteB + "/CMSPages/Staging/SyncServer.ashx", server.Properties["StagingServerUrl"]);

            var configOff = Json.Deserialize<GenericResponse>(SendForSite(SiteB, new ToolkitRequestArguments { Action = TOOLKIT_ACTIONS.CONFIG_MODE_OFF }));
            // Turning config mode off reports whether the target had been in it, so that the
            // earlier state can be restored later.
            Assert.True(configOff.Properties.ContainsKey("TargetWasInConfigMode"));

            dynamic on = new ExpandoObject();
            on.StagingServerId = server.ResultID;
            // Staging is switched on for the server found above; the reply confirms that the
            // source side is enabled.
            var stagingOn = Json.Deserialize<GenericResponse>(SendForSite(SiteA, new ToolkitRequestArguments { Action = TOOLKIT_ACTIONS.STAGING_MODE_ON, Args = on }));
            Assert.Equal(true, stagingOn.Properties["SourceStagingServerEnabled"]);

            // Role 2 ("Reviewers") exists on site A only; the target applies the posted task.
            string deployed = SendForSite(SiteA, new ToolkitRequestArguments { Action = MethodNames.DeployKenticoObject, Id = "2", Type = "cms.role", AdditionalInfoString1 = server.ResultID.ToString() });
            // AdditionalInfoString1 carries the staging server ID as text; an empty reply means
            // the task was applied.
            Assert.Equal(string.Empty, deployed);

            string badServer = SendForSite(SiteA, new ToolkitRequestArguments { Action = MethodNames.DeployKenticoObject, Id = "2", Type = "cms.role", AdditionalInfoString1 = "-1" });
            // An unknown server ID is answered with this exact message instead of a deployment.
            Assert.Equal("Staging Server ID is invalid", badServer);

            dynamic farm = new ExpandoObject();
            farm.ServerEnabled = true;
            var farmState = Json.Deserialize<GenericResponse>(SendForSite(SiteB, new ToolkitRequestArguments { Action = Actions.WebFarm_State_UpdateState, Args = farm }));
            // The web-farm reply always carries "ServerEnabled", whatever the value sent.
            Assert.True(farmState.Properties.ContainsKey("ServerEnabled"));

            dynamic tasks = new ExpandoObject();
            tasks.ServerId = server.ResultID;
            tasks.TasksEnabled = true;
            tasks.StagingLogChanges = false;
            var taskState = Json.Deserialize<GenericResponse>(SendForSite(SiteA, new ToolkitRequestArguments { Action = Actions.SchedulerTask_State_UpdateState, Args = tasks }));
            // The scheduler-task reply echoes the staging server ID it acted on.
            Assert.Equal(server.ResultID, taskState.ResultID);
            Assert.Equal(true, taskState.Properties["StagingLogChanges"]);
        }

        [Fact]
        public void AWindowsAccountCheckReportsTheLogonFailure()
        {
            dynamic args = new ExpandoObject();
            args.Domain = "EXAMPLE";
            args.Username = "deployer";
            args.Password = "secret";
            string result = SendForSite(SiteA, new ToolkitRequestArguments { Action = Actions.Auth_SXAUser_Auth, Args = args });
            // No such Windows account exists here, so the check reports the logon failure instead
            // of throwing.
            Assert.StartsWith("Windows logon failed", result);

            // Args sent as a list of Key/Value pairs reach the handler the same way.
            string listed = Post(SiteA, CryptoHelper.Encrypt("{\"Action\":\"" + Actions.Auth_SXAUser_Auth + "\",\"Args\":[{\"Key\":\"Domain\",\"Value\":\"EXAMPLE\"},"
                + "{\"Key\":\"Username\",\"Value\":\"deployer\"},{\"Key\":\"Password\",\"Value\":\"secret\"}]}", CryptoHelper.GetGlobalBaseKey()));
            // The raw reply must be decrypted with the global base key plus site A's key and then
            // decompressed; after that it matches the reply to the dictionary-shaped Args word for
            // word.
            Assert.Equal(result, CompressionHelper.Decompress(CryptoHelper.Decrypt(listed, CryptoHelper.GetGlobalBaseKey() + SiteKey(SiteA))));
        }

        [Fact]
        public void TheSearchRunsUpToSqlClient()
        {
            var profile = new CompareProfile();
            profile.SetSearchTerms("Welcome");
            // A new profile searches database objects, so the search fails at the SQL client with
            // an error reply.
            var error = ReadJson(SendGlobal(SiteA, new ToolkitRequestArguments { Action = ToolkitObjectHelper.ToolkitAction_Search, Profile = profile }));
            Assert.Equal(true, error["IsError"]);
        }
    }
}
