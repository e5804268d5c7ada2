using System;
using System.Dynamic;
using System.IO.Compression;
using System.Reflection;
using System.Web.Script.Serialization;

using VelbeTo.Core;

namespace VelbeTo.Tools
{
public static partial class CompareHelper
{
	/// <summary>
	/// Puts back on the source site what TurnOnStagingAsNeeded changed there (staging mode, the change logs and the
	/// staging server), each from the earlier value it captured. States it did not capture, the target's among
	/// them, are sent empty, and the agent leaves them as they are.
	/// </summary>
	public static void RestoreOriginalStagingConfig(ToolkitSiteInfo sourceSiteInfo, ToolkitSiteInfo targetSiteInfo, int stagingServerId, dynamic originalState)
	{
var requestObj = new ToolkitRequestArguments { Action = Actions.WebFarm_State_UpdateState };
		requestObj.Args = new ExpandoObject();
		requestObj.Args.ServerEnabled = null;
		// The web-farm server state goes to the target site, while the scheduled-task state below
		// goes to the source site.
		var requestResponse = ToolkitHelper.GetJsonFromRemoteSite(targetSiteInfo, requestObj);
		// The reply is only logged on failure and then dropped, so a failed restore does not stop
		// the second request.
		PostProcessResponse(MethodBase.GetCurrentMethod().Name, targetSiteInfo, requestObj, requestResponse);

requestObj = new ToolkitRequestArguments { Action = Actions.SchedulerTask_State_UpdateState };
		requestObj.Args = new ExpandoObject();
		requestObj.Args.ServerId = stagingServerId;
		requestObj.Args.TasksEnabled = originalState.SourceStagingServerWasEnabled;
		requestObj.Args.ImportTasksEnabled = null;
		requestObj.Args.MLTasksEnabled = null;
		requestObj.Args.NotificationsEnabled = null;
		requestObj.Args.ExportTasksEnabled = null;
		requestObj.Args.StagingLogChanges = originalState.SourceStagingLogChanges;
		requestObj.Args.StagingLogObjectChanges = originalState.SourceStagingLogObjectChanges;
		requestObj.Args.StagingLogDataChanges = originalState.SourceStagingLogDataChanges;
		requestObj.Args.StagingMode = originalState.SourceWasInStagingMode;
		requestObj.Args.IntegrationTasksEnabled = null;
		var responseResult = ToolkitHelper.GetJsonFromRemoteSite(sourceSiteInfo, requestObj);
		PostProcessResponse(MethodBase.GetCurrentMethod().Name, sourceSiteInfo, requestObj, responseResult);
	}

	/// <summary>
	/// Never throws for bad or missing replies; both are turned into a response with ErrorCode
	/// "Communication".
	/// </summary>
	static GenericResponse PostProcessResponse(string methodName, ToolkitSiteInfo siteInfo, ToolkitRequestArguments requestObj, string responseResult, params object[] ParamList)
	{
		if (!string.IsNullOrEmpty(responseResult))
		{
			try
			{
				// The serializer's default length limit is a few megabytes, so it is raised to let
				// large replies through.
				var serializer = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue };
				var resp = serializer.Deserialize<GenericResponse>(responseResult);
				 // Properties is swapped for a dynamic form so callers can read its members by
				 // name.
				 if (resp.Properties != null) resp.Properties = DynamicJson.ToExpando(resp.Properties);
				return resp;
			}
			catch (Exception ex)
			{
				ToolkitHelper.WriteToErrorLog(String.Format(@"Remote URL: {0}, Action: {1}, Type: {2}, Id: {3}, Result: {4}", siteInfo.ToolkitSiteUrl, requestObj.Action, requestObj.Type, requestObj.Id, responseResult));
				Services.TrackError(String.Format(@"Possibly a communication problem in {0} in VelbeTo. Input param(s): {1}.", methodName, ParamList), ex);
				return new GenericResponse { ErrorCode = @"Communication", ErrorMessage = ex.Message };
			}
		}
		else
		{
			// A null or empty reply counts as a communication failure, not as success.
			return new GenericResponse { ErrorCode = @"Communication", ErrorMessage = @"No response received." };
		}
	}

	public static string AuthenticateWindowsUser(ToolkitSiteInfo siteInfo, string domain, string username, string password)
	{
var requestObj = new ToolkitRequestArguments { Action = Actions.Auth_SXAUser_Auth };
		requestObj.Args = new ExpandoObject();
		requestObj.Args.Domain = domain;
		requestObj.Args.Username = username;
		requestObj.Args.Password = password;

		// A non-empty reply is the logon error, handed on wrapped with the retry-later message.
		return WrapErrorWithSite(ToolkitHelper.GetJsonFromRemoteSite(siteInfo, requestObj), Resources.ToolkitRemoteSendFailureRetryLater);
	}
	}
}
