using VelbeTo.Core;
using VelbeTo.Core.Utilities;
using System;
using System.Dynamic;
using System.Reflection;

namespace VelbeTo.Tools
{
    
    public static partial class CompareHelper
    {
        /// <summary>
        /// Turns off config mode on the target and turns on staging on the source
        /// </summary>
        /// <param name="sourceSiteInfo"></param>
        /// <param name="targetSiteInfo"></param>
        /// <param name="stagingServerId"></param>
        /// <returns>The modes both sites reported before the change</returns>
        public static dynamic TurnOnStagingAsNeeded(ToolkitSiteInfo sourceSiteInfo, ToolkitSiteInfo targetSiteInfo, int stagingServerId)
        {
            //Initialize the response
            dynamic response = new ExpandoObject();

            //Default the target's config mode
            response.TargetWasInConfigMode = false;

            //Default the source's config and staging modes
            response.SourceWasInConfigMode = false;
            // The defaults below are what the caller reads if a response property is missing;
            // later assignments overwrite every one of them, so a field added here must also be
            // copied from the source response.
            response.SourceWasInStagingMode = false;

            //Default the source's staging settings
            response.SourceStagingLogChanges = false;
            // Object and data change logging are reported separately from the general log flag so
            // each can be restored on its own.
            response.SourceStagingLogObjectChanges = false;
            response.SourceStagingLogDataChanges = false;
            response.SourceStagingServerEnabled = false;
            // SourceStagingServerEnabled is the state after the change, and
            // SourceStagingServerWasEnabled is the state before it; restoring later needs the
            // second.
            response.SourceStagingServerWasEnabled = false;

            //Make sure to turn off config mode on target so no logging occurs
            var toolkitArgs = new ToolkitRequestArguments()
                {
                    Action = TOOLKIT_ACTIONS.CONFIG_MODE_OFF
                };

            //Get the JSON
            var compareResponseBody = ToolkitHelper.GetJsonFromRemoteSite(targetSiteInfo, toolkitArgs);

            //Parse the target's response
            var compareResponse = PostProcessResponse(
                                    MethodBase.GetCurrentMethod().Name,
                                    targetSiteInfo,
                                    toolkitArgs,
                                    compareResponseBody);

            //Set the result 
            response.TargetWasInConfigMode = compareResponse.Properties.TargetWasInConfigMode;

            //Now turn on staging mode in the source
            toolkitArgs = new ToolkitRequestArguments()
            {
                Action = TOOLKIT_ACTIONS.STAGING_MODE_ON
            };

            //Populate with the staging server id
            toolkitArgs.Args = new ExpandoObject();
            // The remote staging action reads StagingServerId from Args, so the property name must
            // stay exactly this.
            toolkitArgs.Args.StagingServerId = stagingServerId;

            //Get the JSON
            var compareSourceResponseBody = ToolkitHelper.GetJsonFromRemoteSite(sourceSiteInfo, toolkitArgs);

            //Parse the source's response
            var compareSourceResponse = PostProcessResponse(
                                    MethodBase.GetCurrentMethod().Name,
                                    sourceSiteInfo,
                                    toolkitArgs,
                                    compareSourceResponseBody);

            //Set the result 
            response.SourceWasInConfigMode = compareSourceResponse.Properties.SourceWasInConfigMode;
            // These fields come back only from the source site's response; the target's reply
            // supplies TargetWasInConfigMode alone, so property names must match what each remote
            // action returns.
            response.SourceWasInStagingMode = compareSourceResponse.Properties.SourceWasInStagingMode;
            response.SourceStagingLogChanges = compareSourceResponse.Properties.SourceStagingLogChanges;
            response.SourceStagingLogObjectChanges = compareSourceResponse.Properties.SourceStagingLogObjectChanges;
            response.SourceStagingLogDataChanges = compareSourceResponse.Properties.SourceStagingLogDataChanges;
            response.SourceStagingServerEnabled = compareSourceResponse.Properties.SourceStagingServerEnabled;
            response.SourceStagingServerWasEnabled = compareSourceResponse.Properties.SourceStagingServerWasEnabled;

            // The caller uses these "was" values to put both sites back afterwards, so returning
            // them unchanged from the remote replies matters more than the current state.
            return response;
        }

    }
}
