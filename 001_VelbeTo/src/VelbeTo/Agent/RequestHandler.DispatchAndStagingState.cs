using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using CMS.DataEngine;
using CMS.Helpers;
using CMS.SiteProvider;
using CMS.Synchronization;
using SimpleImpersonation;
using VelbeTo.Core;

namespace VelbeTo.Agent
{
    public static partial class RequestHandler
    {
        /// <summary>The handler of each action, matched without regard to case.</summary>
        private static readonly Dictionary<string, Action<HttpContext, ToolkitRequestArguments>> Handlers =
            new Dictionary<string, Action<HttpContext, ToolkitRequestArguments>>(StringComparer.OrdinalIgnoreCase)
            {
                [AgentActions.GetVersion] = GetVersion,
                [AgentActions.GetKenticoVersion] = GetKenticoVersion,
                [AgentActions.GetEncryptionKey] = GetEncryptionKey,
                [AgentActions.GetPageTypeList] = (context, args) => GetPageTypes(context),
                [AgentActions.GetKenticoObjectTypeList] = (context, args) => GetKenticoObjectTypes(context),
                [MethodNames.GetKenticoObjects] = GetListOfObjects,
                [ActionNames.GetObjectDetails] = GetObjectDetail,
                [ActionNames.GetParentByTypeAndId] = GetParentObjectDetail,
                [Convert.ToString(TkCompareActions.search)] = GetParentChildObjectList,
                [ToolkitObjectHelper.ToolkitAction_Search] = GetSearchResults,
                [MethodNames.DeployKenticoObject] = DeployKenticoObject,
                [MethodNames.DeployFileObject] = DeployFileObject,
                [MethodNames.DeployDatabaseObject] = DeployDatabaseObject,
                [MethodNames.ImportRemotePackage] = ImportKenticoObject,
                [ActionNames.LightDeployment_GetStagingInfo] = GetStagingInfo,
                [ActionNames.LightDeployment_CheckForStagingServer] = CheckForStagingServer,
                [TOOLKIT_ACTIONS.CONFIG_MODE_OFF] = ConfigModeOff,
                [TOOLKIT_ACTIONS.STAGING_MODE_ON] = StagingModeOn,
                [Actions.WebFarm_State_UpdateState] = UpdateWebFarmState,
                [Actions.SchedulerTask_State_UpdateState] = UpdateSchedulerTaskState,
                [Actions.Auth_SXAUser_Auth] = AuthenticateWindowsUser,
            };

        /// <summary>
        /// The agent's entry point: reads the request body, decrypts it with the global key, and runs
        /// the handler of its action. A failure is answered as ErrorInfo JSON encrypted with the global key only.
        /// </summary>
        public static void ProcessRequest(HttpContext context)
        {
            try
            {
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string json = CryptoHelper.Decrypt(body, CryptoHelper.GetGlobalBaseKey());
                var args = new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Deserialize<ToolkitRequestArguments>(json);
                args.Args = ToExpando(args.Args);

                if (args.Action == null || !Handlers.TryGetValue(args.Action, out var handler))
                {
                    throw new InvalidOperationException("The agent has no action named '" + args.Action + "'.");
                }
                handler(context, args);
            }
            catch (Exception ex)
            {
                context.Response.Clear();
                var error = new ErrorInfo(ex) { Component = VersionInfo.Component.Agent, ComponentVersion = VersionInfo.GetComponentVersion(VersionInfo.Component.Agent), KenticoVersion = VersionInfo.GetKenticoVersion(true) };
                error.OriginalException = null;
                ReturnJsonToClient(context, SerializeToJson(error), null, false, false);
            }
        }

        /// <summary>
        /// Args arrive as a JSON object, or as a list of Key/Value pairs when the client serialised an
        /// ExpandoObject that way; the handlers read them as dynamic members.
        /// </summary>
        private static object ToExpando(object args)
        {
            switch (args)
            {
                case IDictionary<string, object> members:
                    IDictionary<string, object> expando = new ExpandoObject();
                    foreach (var member in members) expando[member.Key] = member.Value;
                    return expando;
                case System.Collections.IEnumerable pairs when !(args is string):
                    return Utils.DynamicJsonToExpando(pairs.Cast<object>().ToArray());
                default:
                    return new ExpandoObject();
            }
        }

        /// <summary>
        /// The physical root of the web-farm server of that name; this site runs on one server, so its application root.
        /// </summary>
        private static string GetWebFarmServerPath(string webFarmServerName)
        {
            return GetApplicationRootPath();
        }

        private static bool GetSetting(string keyName) => SettingsKeyInfoProvider.GetBoolValue(keyName, SiteContext.CurrentSiteName);

        private static void SetSetting(string keyName, object value) => SettingsKeyInfoProvider.SetValue(keyName, SiteContext.CurrentSiteName, value);

        private static void ReturnResponse(HttpContext context, GenericResponse response)
        {
            response.Version = VersionInfo.GetComponentVersion(VersionInfo.Component.Agent).ToString();
            response.KenticoVersion = VersionInfo.GetKenticoVersion(true);
            ReturnJsonToClient(context, SerializeToJson(response));
        }

        /// <summary>
        /// Whether this site, as a deployment target, accepts staging tasks, and its server colour.
        /// </summary>
        private static void GetStagingInfo(HttpContext context, ToolkitRequestArguments args)
        {
            dynamic properties = new ExpandoObject();
            properties.IsValid = GetSetting(AgentConstants.StagingServiceEnabledSettingKey);
            properties.ServerColor = SettingsKeyInfoProvider.GetValue(AgentConstants.StagingServerColorSettingKey, SiteContext.CurrentSiteName) ?? string.Empty;
            ReturnResponse(context, new GenericResponse { ResultID = SiteContext.CurrentSiteID, Properties = properties });
        }

        /// <summary>
        /// Finds this site's staging server for the target URL, or creates it when the target accepts
        /// staging. ResultID is the server's ID, -2 when the server exists but is disabled, 0 when there is none.
        /// </summary>
        private static void CheckForStagingServer(HttpContext context, ToolkitRequestArguments args)
        {
            string url = UrlHelper.Combine((string)args.Args.Url, AgentConstants.StagingServicePath);
            bool targetIsValid = Convert.ToBoolean(args.Args.IsValid);
            var response = new GenericResponse();
            dynamic properties = new ExpandoObject();

            ServerInfo server = ServerInfoProvider.GetServers().Items()
                .FirstOrDefault(s => s.ServerSiteID == SiteContext.CurrentSiteID && string.Equals(s.ServerURL, url, StringComparison.OrdinalIgnoreCase));
            properties.UsingEvtenexStagingSetup = server == null;
            if (server == null && targetIsValid)
            {
                server = new ServerInfo
                {
                    ServerName = ValidationHelper.GetCodeName((string)args.Args.SiteName),
                    ServerDisplayName = (string)args.Args.SiteName,
                    ServerURL = url,
                    ServerSiteID = SiteContext.CurrentSiteID,
                    ServerEnabled = true,
                    ServerUsername = SettingsKeyInfoProvider.GetValue(AgentConstants.StagingServiceUsernameSettingKey, SiteContext.CurrentSiteName),
                    ServerPassword = SettingsKeyInfoProvider.GetValue(AgentConstants.StagingServicePasswordSettingKey, SiteContext.CurrentSiteName)
                };
                ServerInfoProvider.SetServerInfo(server);
            }

            if (server == null)
            {
                response.ErrorMessage = "The target site does not accept staging tasks, and this site has no staging server for " + url + ".";
            }
            else
            {
                response.ResultID = server.ServerEnabled ? server.ServerID : -2;
                properties.Auth = server.ServerAuthentication.ToString();
                properties.StagingServerName = server.ServerName;
                properties.StagingServerUsername = server.ServerUsername;
                properties.StagingServerUrl = server.ServerURL;
            }
            properties.IsValid = server != null && server.ServerEnabled;
            response.Properties = properties;
            ReturnResponse(context, response);
        }

        /// <summary>
        /// Turns configuration mode off on the target, so that applying tasks logs none, and tells whether it was on.
        /// </summary>
        private static void ConfigModeOff(HttpContext context, ToolkitRequestArguments args)
        {
            dynamic properties = new ExpandoObject();
            properties.TargetWasInConfigMode = GetSetting(AgentConstants.ConfigModeSettingKey);
            SetSetting(AgentConstants.ConfigModeSettingKey, false);
            ReturnResponse(context, new GenericResponse { Properties = properties });
        }

        /// <summary>
        /// Turns staging on at the source (staging mode, change logging, the staging server) and tells
        /// how each was before.
        /// </summary>
        private static void StagingModeOn(HttpContext context, ToolkitRequestArguments args)
        {
            ServerInfo server = ServerInfoProvider.GetServerInfo(ValidationHelper.GetInteger(args.Args.StagingServerId, 0));
            dynamic properties = new ExpandoObject();
            properties.SourceWasInConfigMode = GetSetting(AgentConstants.ConfigModeSettingKey);
            properties.SourceWasInStagingMode = GetSetting(AgentConstants.StagingModeSettingKey);
            properties.SourceStagingLogChanges = GetSetting(AgentConstants.StagingLogChangesSettingKey);
            properties.SourceStagingLogObjectChanges = GetSetting(AgentConstants.StagingLogObjectChangesSettingKey);
            properties.SourceStagingLogDataChanges = GetSetting(AgentConstants.StagingLogDataChangesSettingKey);
            properties.SourceStagingServerWasEnabled = server != null && server.ServerEnabled;

            SetSetting(AgentConstants.StagingModeSettingKey, true);
            SetSetting(AgentConstants.StagingLogChangesSettingKey, true);
            SetSetting(AgentConstants.StagingLogObjectChangesSettingKey, true);
            SetSetting(AgentConstants.StagingLogDataChangesSettingKey, true);
            if (server != null)
            {
                server.ServerEnabled = true;
                ServerInfoProvider.SetServerInfo(server);
            }
            properties.SourceStagingServerEnabled = server != null;
            ReturnResponse(context, new GenericResponse { ResultID = server?.ServerID ?? 0, Properties = properties });
        }

        /// <summary>
        /// Sets whether this site's web-farm server is enabled, unless the value is empty; replies with the state it had.
        /// </summary>
        private static void UpdateWebFarmState(HttpContext context, ToolkitRequestArguments args)
        {
            dynamic properties = new ExpandoObject();
            properties.ServerEnabled = GetSetting(AgentConstants.WebFarmEnabledSettingKey);
            if (args.Args.ServerEnabled != null)
            {
                SetSetting(AgentConstants.WebFarmEnabledSettingKey, Convert.ToBoolean(args.Args.ServerEnabled));
            }
            ReturnResponse(context, new GenericResponse { Properties = properties });
        }

        /// <summary>
        /// Sets the staging switches the arguments name (the settings key "CMS" + name each) and, from TasksEnabled,
        /// the staging server's state; an empty value leaves its switch as it is. Replies with the states they had.
        /// </summary>
        private static void UpdateSchedulerTaskState(HttpContext context, ToolkitRequestArguments args)
        {
            var values = (IDictionary<string, object>)args.Args;
            IDictionary<string, object> properties = new ExpandoObject();
            foreach (string name in new[] { "StagingMode", "StagingLogChanges", "StagingLogObjectChanges", "StagingLogDataChanges" })
            {
                properties[name] = GetSetting("CMS" + name);
                if (values.TryGetValue(name, out object value) && value != null)
                {
                    SetSetting("CMS" + name, Convert.ToBoolean(value));
                }
            }
            ServerInfo server = ServerInfoProvider.GetServerInfo(ValidationHelper.GetInteger(values.TryGetValue("ServerId", out object id) ? id : null, 0));
            properties["TasksEnabled"] = server?.ServerEnabled;
            if (server != null && values.TryGetValue("TasksEnabled", out object enabled) && enabled != null)
            {
                server.ServerEnabled = Convert.ToBoolean(enabled);
                ServerInfoProvider.SetServerInfo(server);
            }
            ReturnResponse(context, new GenericResponse { ResultID = server?.ServerID ?? 0, Properties = properties });
        }

        /// <summary>
        /// Logs the Windows account on; replies "" when it can, else the logon's error.
        /// </summary>
        private static void AuthenticateWindowsUser(HttpContext context, ToolkitRequestArguments args)
        {
            string result = string.Empty;
            try
            {
                using (Impersonation.LogonUser((string)args.Args.Domain, (string)args.Args.Username, (string)args.Args.Password, LogonType.Network))
                {
                }
            }
            catch (Exception ex)
            {
                result = "Windows logon failed: " + ex.Message;
            }
            ReturnJsonToClient(context, result, args.Profile);
        }
    }

    /// <summary>
    /// Serves the agent at ToolkitServices.ToolkitServicesPath (registered in the site's Web.config).
    /// </summary>
    public class AgentHandler : IHttpHandler
    {
        public bool IsReusable => true;

        public void ProcessRequest(HttpContext context) => RequestHandler.ProcessRequest(context);
    }
}
