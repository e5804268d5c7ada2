/*
 * Runs the tools module's logic in the test process against the two example sites: start-up
 * installation of the module package, the agent client's calls to site B, the subscription lookup,
 * group lookup by name, building comparison lists and ordering deployment items. The start-up test
 * relies on the shared event log and resource store, and the subscription test on the request log
 * in site A's App_Data folder. Each of these leaves state behind that later tests share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CMS.Base;
using CMS.Core;
using CMS.DataEngine;
using CMS.EventLog;
using CMS.Modules;
using VelbeTo.Core;
using VelbeTo.Core.Enums;
using VelbeTo.Tools;
using VelbeTo.Tools.Utilities;
using Xunit;
using static VelbeTo.Tests.ExampleSites;

namespace VelbeTo.Tests
{
    public class ToolsLogicTests
    {
        [Fact]
        public void TheModuleInstallsItsPackageAtStartOnceAndThenSkips()
        {
            // Modules must be registered before PostStart fires, because the install runs in the
            // start-up handler. The MODULEINSTALL count is taken after this first start so that
            // the second start can be measured against it.
            ModuleManager.StartModules(new[] { typeof(ToolsModule).Assembly });
            ApplicationEvents.PostStart.StartEvent();

            ResourceInfo module = ResourceInfoProvider.GetResourceInfo(ToolkitConstants.BS_TOOLS_MODULE);
            Assert.Equal(new ToolsExtension().Version.ToString(3), module.ResourceVersion);
            int installs = EventLogProvider.Events.Count(e => e.EventCode == "MODULEINSTALL");

            // A second start must add no MODULEINSTALL event and must leave exactly one resource
            // with the module's name.
            ApplicationEvents.PostStart.StartEvent();
            Assert.Equal(installs, EventLogProvider.Events.Count(e => e.EventCode == "MODULEINSTALL"));
            Assert.Single(ResourceInfoProvider.GetResources().Items(), r => r.ResourceName == ToolkitConstants.BS_TOOLS_MODULE);
        }

        [Fact]
        public void TheClientReachesASitesAgentAndReadsItsReplies()
        {
            // CheckVersion returns the reachable agent's version as text, which matches the agent
            // component version of this build.
            Assert.Equal(VersionInfo.GetComponentVersion(VersionInfo.Component.Agent).ToString(), AgentInstallation.CheckVersion(SiteB));

            // The result pairs a success flag (Key) with the generated key (Value). Right
            // credentials give site B's key, while a wrong password only clears the flag.
            var key = AgentInstallation.AuthenticateAdminAndGenerateKey(SiteB, "administrator", "admin-b");
            Assert.True(key.Key);
            Assert.Equal(SiteKey(SiteB), key.Value);
            Assert.False(AgentInstallation.AuthenticateAdminAndGenerateKey(SiteB, "administrator", "wrong").Key);

            // The site carries just the URL and the key obtained above, which is enough for the
            // staging request to reach and be read from site B's agent.
            var site = new ToolkitSiteInfo { ToolkitSiteUrl = SiteB, ToolkitSiteEncryptionKey = key.Value };
            GenericResponse staging = CompareHelper.GetStagingServerInfoFromTarget(site);
            Assert.Equal(true, staging.Properties.IsValid);
        }

        [Fact]
        public void TheVendorStandInAnswersUnpaidAndTheSubscriptionGateStaysShut()
        {
            // The cache is cleared so the lookup really calls the service, which the log line then
            // proves.
            SubscriptionUtility.ClearCache();
            dynamic subscription = SubscriptionUtility.GetSubscriptionInfo(VersionInfo.Component.Compare);

            Assert.False((bool)subscription.GetToolkitAddOns);
            Assert.Contains("getsubscriptioninfo", File.ReadAllText(Path.Combine(WebRoot(SiteA), "App_Data/VendorService.log")));
        }

        [Fact]
        public void AToolkitGroupIsFoundByItsName()
        {
            ToolkitGroupInfoProvider.SetToolkitGroupInfo(new ToolkitGroupInfo { ToolkitGroupName = "Testing" });
            Assert.Equal("Testing", ToolkitGroupInfoProvider.GetToolkitGroupInfo("Testing")?.ToolkitGroupName);
        }

        /// <summary>
        /// The KCID doubles as name and id. Only the hash and timestamp differ between cases, and
        /// they decide which list an object lands in.
        /// </summary>
        private static CompareObjectInfo Object(string kcid, string hash, DateTime modified) =>
            new CompareObjectInfo { KCID = kcid, FullName = kcid, Type = "cms.role", Id = kcid, Hash = hash, TimeStamp = modified };

        [Fact]
        public void ComparisonListsSortObjectsBySideAndChangeAndTheDateFilterSkipsOthers()
        {
            var march = new DateTime(2026, 3, 15);
            var left = new RequestResponseCompareList
            {
                CompareList = new List<CompareObjectInfo>
                {
                    Object("left.only", "1", march), Object("same", "2", march),
                    Object("newer.left", "3", march.AddDays(2)), Object("newer.right", "4", march),
                    Object("too.old", "5", march.AddMonths(-2))
                },
                SkippedList = new List<SkippedItemInfo> { new SkippedItemInfo("cms.webfarmserver", "Excluded") }
            };
            var right = new RequestResponseCompareList
            {
                CompareList = new List<CompareObjectInfo>
                {
                    Object("right.only", "6", march), Object("same", "2", march),
                    Object("newer.left", "7", march), Object("newer.right", "8", march.AddDays(1))
                },
                SkippedList = new List<SkippedItemInfo>()
            };
            // With the March window, the January object "too.old" is skipped rather than listed.
            // Objects with differing hashes go to the list of the side whose timestamp is later,
            // e.g. "newer.left" (March 17 vs 15) to MissingRightUrlList.
            var profile = new CompareProfile { UseDateTimeFilter = true, DateTimeFrom = new DateTime(2026, 3, 1), DateTimeTo = new DateTime(2026, 3, 31) };

            dynamic result = CompareHelper.GenerateComparisonLists(profile, left, right);

            Assert.Equal(new[] { "left.only" }, ((List<ComparisonObjectInfo>)result.LeftUrlList).Select(x => x.KCID));
            Assert.Equal(new[] { "right.only" }, ((List<ComparisonObjectInfo>)result.RightUrlList).Select(x => x.KCID));
            Assert.Equal(new[] { "newer.left" }, ((List<ComparisonObjectInfo>)result.MissingRightUrlList).Select(x => x.KCID));
            Assert.Equal(new[] { "newer.right" }, ((List<ComparisonObjectInfo>)result.MissingLeftUrlList).Select(x => x.KCID));
            ComparisonObjectInfo same = Assert.Single((List<ComparisonObjectInfo>)result.IdenticalUrlList);
            Assert.Equal("same", same.RightObjectId);
            var skipped = (List<SkippedItemInfo>)result.SkippedUrlList;
            Assert.Contains(skipped, s => s.Name == "too.old");
            Assert.Contains(skipped, s => s.Name == "cms.webfarmserver");
            // The returned lists keep the left input object itself, not a copy.
            Assert.Same(left, result.ToolkitSiteToolkitListOutputObject);

            // A missing right side yields null rather than empty lists.
            Assert.Null(CompareHelper.GenerateComparisonLists(profile, left, null));
        }

        [Fact]
        public void DeploymentItemsAreOrderedByTypeThenActionThenDeploymentOrderThenIds()
        {
            DeploymentObjectInfo Item(ToolkitObjectType type, ToolkitAction action, string objectType, string id) =>
                new DeploymentObjectInfo { ToolkitObjectType = type, ToolkitAction = action, Type = objectType, SourceId = id, TargetId = "" };
            var items = new List<DeploymentObjectInfo>
            {
                Item(ToolkitObjectType.File, ToolkitAction.Add, "File", "1"),
                Item(ToolkitObjectType.KenticoObject, ToolkitAction.Update, "cms.role", "1"),
                Item(ToolkitObjectType.KenticoObject, ToolkitAction.Add, "cms.role", "9"),
                Item(ToolkitObjectType.KenticoObject, ToolkitAction.Add, "cms.cssstylesheet", "10"),
                Item(ToolkitObjectType.KenticoObject, ToolkitAction.Add, "cms.cssstylesheet", "2"),
            };

            // Expected order is the stylesheet adds 2 then 10, role add 9, role update 1, and the
            // file last, because Kentico objects precede files and Add precedes Update.
            var sorted = DeployHelper.SortObjectList(items);

            // Stylesheets (deployment order 10000) go before other objects of the same action; ids sort as numbers.
            Assert.Equal(new[] { "2", "10", "9", "1", "1" }, sorted.Select(x => x.SourceId));
            Assert.Equal(ToolkitObjectType.File, sorted.Last().ToolkitObjectType);
        }
    }
}
