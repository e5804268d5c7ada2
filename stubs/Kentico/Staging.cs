// Stand-in for Kentico CMS (CMS.Synchronization): staging servers and tasks are objects of the store.
// LogObjectChange / LogDocumentChange make a task holding the object's values as JSON; RunSynchronization
// posts it to the staging server's URL, where the other site's StagingTaskReceiver applies it to its store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using CMS.DataEngine;
using CMS.DocumentEngine;

namespace CMS.DataEngine
{
    public enum TaskTypeEnum { None, UpdateObject, DeleteObject, CreateObject, UpdateDocument, UpdateDocumentWithoutVersion, DeleteDocument, CreateDocument }
}

namespace CMS.Synchronization
{
    public enum ServerAuthenticationEnum { UserName = 0, X509 = 1 }

    public interface ISynchronizationTask
    {
        int TaskID { get; }
    }

    public partial class StagingTaskInfo : AbstractInfo<StagingTaskInfo>, ISynchronizationTask
    {
        public const string OBJECT_TYPE = "staging.task";
        public static ObjectTypeInfo TYPEINFO = new ObjectTypeInfo(OBJECT_TYPE, "Staging.Task", "TaskID", "TaskTitle", "TaskTitle", null, "TaskTime", "TaskSiteID");

        public StagingTaskInfo() : base(TYPEINFO) { }

        public int TaskID { get => GetIntegerValue(nameof(TaskID), 0); set => SetValue(nameof(TaskID), value); }
        public string TaskTitle { get => GetStringValue(nameof(TaskTitle), string.Empty); set => SetValue(nameof(TaskTitle), value); }
        public string TaskObjectType { get => GetStringValue(nameof(TaskObjectType), string.Empty); set => SetValue(nameof(TaskObjectType), value); }
        public TaskTypeEnum TaskType { get => (TaskTypeEnum)GetIntegerValue(nameof(TaskType), 0); set => SetValue(nameof(TaskType), (int)value); }
        public string TaskData { get => GetStringValue(nameof(TaskData), string.Empty); set => SetValue(nameof(TaskData), value); }
        public int TaskServerID { get => GetIntegerValue(nameof(TaskServerID), 0); set => SetValue(nameof(TaskServerID), value); }
    }

    public partial class StagingTaskInfoProvider : AbstractInfoProvider<StagingTaskInfo, StagingTaskInfoProvider>
    {
        public static ObjectQuery<StagingTaskInfo> GetTasks() => ProviderObject.GetObjectQuery();
        public static StagingTaskInfo GetTaskInfo(int taskId) => ProviderObject.GetInfoById(taskId);
        public static void DeleteTaskInfo(StagingTaskInfo task) => ProviderObject.DeleteInfo(task);
    }

    public partial class ServerInfo : AbstractInfo<ServerInfo>
    {
        public const string OBJECT_TYPE = "staging.server";
        public static ObjectTypeInfo TYPEINFO = new ObjectTypeInfo(OBJECT_TYPE, "Staging.Server", "ServerID", "ServerName", "ServerDisplayName", "ServerGUID", "ServerLastModified", "ServerSiteID");

        public ServerInfo() : base(TYPEINFO) { }

        public int ServerID { get => GetIntegerValue(nameof(ServerID), 0); set => SetValue(nameof(ServerID), value); }
        public string ServerName { get => GetStringValue(nameof(ServerName), string.Empty); set => SetValue(nameof(ServerName), value); }
        public string ServerDisplayName { get => GetStringValue(nameof(ServerDisplayName), string.Empty); set => SetValue(nameof(ServerDisplayName), value); }
        public string ServerURL { get => GetStringValue(nameof(ServerURL), string.Empty); set => SetValue(nameof(ServerURL), value); }
        public bool ServerEnabled { get => GetBooleanValue(nameof(ServerEnabled), true); set => SetValue(nameof(ServerEnabled), value); }
        public int ServerSiteID { get => GetIntegerValue(nameof(ServerSiteID), 0); set => SetValue(nameof(ServerSiteID), value); }
        public ServerAuthenticationEnum ServerAuthentication { get => (ServerAuthenticationEnum)GetIntegerValue(nameof(ServerAuthentication), 0); set => SetValue(nameof(ServerAuthentication), (int)value); }
        public string ServerUsername { get => GetStringValue(nameof(ServerUsername), string.Empty); set => SetValue(nameof(ServerUsername), value); }
        public string ServerPassword { get => GetStringValue(nameof(ServerPassword), string.Empty); set => SetValue(nameof(ServerPassword), value); }
    }

    public partial class ServerInfoProvider : AbstractInfoProvider<ServerInfo, ServerInfoProvider>
    {
        public static ObjectQuery<ServerInfo> GetServers() => ProviderObject.GetObjectQuery();
        public static ServerInfo GetServerInfo(int serverId) => ProviderObject.GetInfoById(serverId);
        public static ServerInfo GetServerInfo(string serverName, int siteId) =>
            GetServers().Items().FirstOrDefault(s => string.Equals(s.ServerName, serverName, StringComparison.OrdinalIgnoreCase) && (siteId <= 0 || s.ServerSiteID == siteId));
        public static void SetServerInfo(ServerInfo server) => ProviderObject.SetInfo(server);
    }

    public partial class LogObjectChangeSettings
    {
        public LogObjectChangeSettings(BaseInfo infoObj, TaskTypeEnum taskType) { InfoObj = infoObj; TaskType = taskType; }
        public BaseInfo InfoObj { get; }
        public TaskTypeEnum TaskType { get; set; }
        public int ServerID { get; set; }
        public int SiteID { get; set; }
        public bool RunAsynchronously { get; set; }
        public bool LogStaging { get; set; } = true;
    }

    public partial class LogDocumentChangeSettings
    {
        public TreeNode Node { get; set; }
        public TaskTypeEnum TaskType { get; set; }
        public int ServerID { get; set; }
        public bool RunAsynchronously { get; set; }
    }

    public static partial class SynchronizationHelper
    {
        private static readonly JavaScriptSerializer serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

        /// <summary>Makes a staging task holding the object's values, when its type logs synchronization.</summary>
        internal static List<ISynchronizationTask> LogTask(BaseInfo info, TaskTypeEnum taskType, int serverId)
        {
            var tasks = new List<ISynchronizationTask>();
            if (info == null || info.TypeInfo.LogSynchronization == SynchronizationTypeEnum.None) return tasks;
            var data = new Dictionary<string, object>
            {
                ["objectType"] = info.TypeInfo.ObjectType,
                ["values"] = info.ColumnNames.ToDictionary(c => c, c => info.GetValue(c))
            };
            var task = new StagingTaskInfo
            {
                TaskTitle = taskType + " " + info.TypeInfo.ObjectType + " " + info.ObjectCodeName,
                TaskObjectType = info.TypeInfo.ObjectType,
                TaskType = taskType,
                TaskServerID = serverId,
                TaskData = serializer.Serialize(data)
            };
            InfoStore.Set(task);
            tasks.Add(task);
            return tasks;
        }

        /// <summary>
        /// Of the settings, only LogStaging, InfoObj, TaskType and ServerID are read; SiteID and
        /// RunAsynchronously are ignored, so the task is always logged at once on the calling
        /// thread, where Kentico can log it asynchronously.
        /// </summary>
        public static List<ISynchronizationTask> LogObjectChange(LogObjectChangeSettings settings) =>
            settings.LogStaging ? LogTask(settings.InfoObj, settings.TaskType, settings.ServerID) : new List<ISynchronizationTask>();

        public static List<ISynchronizationTask> LogObjectChange(BaseInfo infoObj, TaskTypeEnum taskType) => LogTask(infoObj, taskType, 0);
    }

    public static partial class DocumentSynchronizationHelper
    {
        /// <summary>
        /// RunAsynchronously is ignored here too, and the task is logged at once.
        /// </summary>
        public static List<ISynchronizationTask> LogDocumentChange(LogDocumentChangeSettings settings) =>
            SynchronizationHelper.LogTask(settings.Node, settings.TaskType, settings.ServerID);
    }

    public static partial class StagingHelper
    {
        /// <summary>Posts the task to the server's URL; returns "" when the target applied it, else the error text.</summary>
        public static string RunSynchronization(int taskId, int serverId, bool runOlderTasks = false)
        {
            StagingTaskInfo task = StagingTaskInfoProvider.GetTaskInfo(taskId);
            if (task == null) return "Task with ID " + taskId + " does not exist.";
            ServerInfo server = ServerInfoProvider.GetServerInfo(serverId);
            if (server == null || !server.ServerEnabled) return "Server with ID " + serverId + " does not exist or is disabled.";
            try
            {
                using (var client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    // ServerAuthentication is not read, so the user name and password are sent as
                    // plain request headers even for a server set to X509, where Kentico
                    // authenticates by certificate instead.
                    client.Headers["X-Staging-User"] = server.ServerUsername;
                    client.Headers["X-Staging-Password"] = server.ServerPassword;
                    string result = client.UploadString(server.ServerURL, task.TaskData);
                    if (!string.IsNullOrEmpty(result)) return result;
                }
                // The task is deleted as soon as this one server accepts it, unlike Kentico, which
                // keeps a task until every server it was logged for has synchronized it.
                StagingTaskInfoProvider.DeleteTaskInfo(task);
                return string.Empty;
            }
            catch (WebException ex)
            {
                string body = ex.Response == null ? null : new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                return "Synchronization to " + server.ServerURL + " failed: " + (string.IsNullOrEmpty(body) ? ex.Message : body);
            }
        }

        /// <summary>Applies a posted task to this site's store: the object of the same GUID, else code name, is updated, else created.</summary>
        public static string ApplyTask(string taskData)
        {
            var data = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(taskData);
            string objectType = (string)data["objectType"];
            var values = (Dictionary<string, object>)data["values"];
            if (objectType.StartsWith(TreeNode.OBJECT_TYPE + ".")) objectType = TreeNode.OBJECT_TYPE;
            BaseInfo sample = InfoStore.NewInfo(objectType);
            ObjectTypeInfo typeInfo = sample.TypeInfo;
            BaseInfo existing = InfoStore.All(objectType).FirstOrDefault(o =>
                (typeInfo.GUIDColumn != null && values.ContainsKey(typeInfo.GUIDColumn) && string.Equals(o.GetStringValue(typeInfo.GUIDColumn, null), Convert.ToString(values[typeInfo.GUIDColumn]), StringComparison.OrdinalIgnoreCase))
                || (typeInfo.CodeNameColumn != null && values.ContainsKey(typeInfo.CodeNameColumn) && string.Equals(o.GetStringValue(typeInfo.CodeNameColumn, null), Convert.ToString(values[typeInfo.CodeNameColumn]), StringComparison.OrdinalIgnoreCase)));
            BaseInfo target = existing ?? InfoStore.NewInfo(objectType);
            foreach (var pair in values)
            {
                if (typeInfo.IDColumn != null && string.Equals(pair.Key, typeInfo.IDColumn, StringComparison.OrdinalIgnoreCase)) continue;
                target.SetValue(pair.Key, pair.Value);
            }
            InfoStore.Set(target);
            return string.Empty;
        }
    }

    /// <summary>
    /// The staging service of a site: receives posted tasks and applies them, when the site's settings
    /// CMSStagingServiceEnabled, CMSStagingServiceUsername and CMSStagingServicePassword let the sender in.
    /// </summary>
    public partial class StagingTaskReceiver : IHttpHandler
    {
        public bool IsReusable => true;

        public void ProcessRequest(HttpContext context)
        {
            string user = context.Request.Headers["X-Staging-User"];
            string password = context.Request.Headers["X-Staging-Password"];
            string site = CMS.SiteProvider.SiteContext.CurrentSiteName;
            if (!SettingsKeyInfoProvider.GetBoolValue("CMSStagingServiceEnabled", site)
                || user != SettingsKeyInfoProvider.GetValue("CMSStagingServiceUsername", site)
                || password != SettingsKeyInfoProvider.GetValue("CMSStagingServicePassword", site))
            {
                context.Response.StatusCode = 403;
                context.Response.Write("The staging service is disabled, or its user name or password is wrong.");
                return;
            }
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            try
            {
                context.Response.Write(StagingHelper.ApplyTask(body));
            }
            catch (Exception ex)
            {
                context.Response.Write("Task could not be applied: " + ex.Message);
            }
        }
    }
}
