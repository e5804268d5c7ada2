/*
 * Answers agent requests for version information and the local site encryption key, and pushes a
 * single object, custom table item or page to a staging server, writing each result back to the
 * client as JSON. A deploy request goes from DeployKenticoObject to PushObjectViaStaging, which
 * loads the item and logs an update task through the platform's synchronization helpers. It then
 * passes the task list to RunStagingtaskGetResult, which runs each task through RunStagingTask and
 * concatenates any error text. An empty result string means no task reported an error.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Web;
using VelbeTo.Core;
using VelbeTo.Core.Enums;
using static VelbeTo.Core.KenticoVersionHelper;
using CMS.CustomTables;
using CMS.DataEngine;
using CMS.DocumentEngine;
using CMS.Helpers;
using CMS.Membership;
using CMS.Synchronization;

namespace VelbeTo.Agent
{
    public static partial class RequestHandler
    {
        private static void GetVersion(HttpContext context, ToolkitRequestArguments args)
        {
            // Creates Args when it is null so Component can be set; GetComponentVersion reads it
            // back, so the agent's own version is returned through the same path as any other
            // component.
            args.Args = (args.Args != null) ? args.Args : new ExpandoObject();

            args.Args.Component = VersionInfo.Component.Agent;
            GetComponentVersion(context, args);
        }

        private static void GetComponentVersion(HttpContext context, ToolkitRequestArguments args)
        {
            // The component comes from the client as a value cast to the enum, and the reply
            // always has the single-key shape {"Value": version}.
            string componentVersion = VersionInfo.GetComponentVersion((VersionInfo.Component)args.Args.Component).ToString();
            ReturnJsonToClient(context, SerializeToJson(new Dictionary<string, string> { ["Value"] = componentVersion }), args.Profile, false, false);
        }

        private static void GetKenticoVersion(HttpContext context, ToolkitRequestArguments args)
        {
            string kenticoVersion = VersionInfo.GetKenticoVersion(true);
            ReturnJsonToClient(context, SerializeToJson(new Dictionary<string, string> { ["Value"] = kenticoVersion }), args.Profile, false, false);
        }

        private static void GetEncryptionKey(HttpContext context, ToolkitRequestArguments args)
        {
            // The credentials travel in the request's Id and Type fields rather than in dedicated
            // fields.
            string username = args.Id;
            string password = args.Type;

            bool isGlobalAdmin = false;
            // A failed authentication returns null, which leaves isGlobalAdmin false.
            UserInfo u = AuthenticationHelper.AuthenticateUser(username, password, CMS.SiteProvider.SiteContext.CurrentSiteName, true);

            if (u != null)
            {
                isGlobalAdmin = VelbeTo.Core.KenticoVersionHelper.UserHelper.IsGlobalAdministrator(u);
            }

            string localEncryptionKey = null;
            // The key is read only for a global administrator; for anyone else the reply carries
            // Success "False" and a null Key.
            if (isGlobalAdmin)
            {
                localEncryptionKey = CryptoHelper.GetLocalSiteKey();
            }

            string ek = SerializeToJson(new Dictionary<string, string> { ["Success"] = isGlobalAdmin.ToString(), ["Key"] = localEncryptionKey });

            ReturnJsonToClient(context, ek, args.Profile, false, false);
        }

        private static void DeployKenticoObject(HttpContext context, ToolkitRequestArguments args)
        {
            string sResult = string.Empty;

            try
            {
                // A non-numeric Id becomes -1, and a missing or non-numeric server id in
                // AdditionalInfoString1 also becomes -1, which PushObjectViaStaging reports as an
                // invalid staging server.
                int objId = ValidationHelper.GetInteger(args.Id, -1);
                string objType = args.Type;

                ToolkitObjectType tot = EnumsHelper.GetToolkitObjectType(objType);

                sResult = PushObjectViaStaging(ValidationHelper.GetInteger(args.AdditionalInfoString1, -1), objId, objType, tot);

            }
            catch (Exception ex)
            {
                // Any exception message replaces the result, and this reply is sent without a
                // profile and with both flags set, unlike the version handlers.
                sResult = ex.Message;
            }
            ReturnJsonToClient(context, sResult, null, true, true);

        }

        /// <summary>
        /// Returns an empty string when every task ran without error, otherwise the messages joined
        /// together; the item lookup sits outside the try block, so a lookup exception reaches the
        /// caller.
        /// </summary>
        public static string PushObjectViaStaging(int stagingServerId, int objectId, string objectType, ToolkitObjectType toolkitObjectType)
        {
            BaseInfo item;

            if (toolkitObjectType == ToolkitObjectType.KenticoCustomTableItem)
            {
                // The custom table class name is the object type lowercased with the custom table
                // namespace prefix removed.
                item = CustomTableItemProvider.GetItem(objectId, objectType.ToLower().Replace(AgentConstants.NAMESPACE_KENTICO_CUSTOM_CUSTOMTABLES, string.Empty));
            }
            else
            {
                item = VelbeTo.Core.Utilities.BaseInfoUtility.GetInfoById(objectType, objectId);
            }
            
            string strInfo = string.Empty;
            try
            {
                // A server id of zero or less skips all logging and returns only the invalid-id
                // message.
                if (stagingServerId > 0)
                {
                    List<ISynchronizationTask> tasksList = new List<ISynchronizationTask>();
                    // Objects and custom table items are logged as object updates; any other
                    // toolkit type treats objectId as a page id.
                    if (toolkitObjectType == ToolkitObjectType.KenticoObject || toolkitObjectType == ToolkitObjectType.KenticoCustomTableItem)
                    {

                        // For class structures and forms, synchronization logging is switched on
                        // for the type when it is off, so that the logging call below can produce
                        // a task instead of an empty list.
                        if (objectType == "cms.classstructure" || objectType == "cms.form")
                        {
                            //Custom Tables -> enable synchronization
                            if (ObjectTypeInfoHelper.GetLogSynchronization(item.TypeInfo) ==
                                    SynchronizationTypeEnum.None)
                            {
                                ObjectTypeInfoHelper.SetLogSynchronization(item.TypeInfo, SynchronizationTypeEnum.LogSynchronization);
                            }
                        }

                        // The task is logged for the given server and the item's own site id; a
                        // null item throws here and the exception text is returned from the catch
                        // below.
                        LogObjectChangeSettings log = new LogObjectChangeSettings(item, TaskTypeEnum.UpdateObject)
                        {
                            ServerID = stagingServerId,
                            SiteID = item.Generalized.ObjectSiteID,
                            RunAsynchronously = false,
                            LogStaging = true
                        };

                        tasksList = CMS.Synchronization.SynchronizationHelper.LogObjectChange(log);
                        strInfo = RunStagingtaskGetResult(stagingServerId, objectId, objectType, toolkitObjectType, item, tasksList);

                    }
                    else
                    {
                        // Load the data
                        TreeNode node = new TreeProvider().SelectSingleDocument(objectId);

                        // When no page has this id, no task is logged and the result stays empty.
                        if (node != null)
                        {
                            LogDocumentChangeSettings logDocChange = new LogDocumentChangeSettings()
                            {
                                ServerID = stagingServerId,
                                TaskType = TaskTypeEnum.UpdateDocument,
                                Node = node,
                                RunAsynchronously = false,
                            };

                            tasksList = DocumentSynchronizationHelper.LogDocumentChange(logDocChange);

                            // The item passed here was loaded by object type and id, and
                            // RunStagingtaskGetResult only reads it when the task list is empty.
                            strInfo += RunStagingtaskGetResult(stagingServerId, objectId, objectType, toolkitObjectType, item, tasksList);

                            // A second pass with UpdateDocumentWithoutVersion runs only when the
                            // first pass left no message, for example when one task ran and
                            // returned no errors; any message from the first pass skips it.
                            if (string.IsNullOrEmpty(strInfo))
                            {
                                logDocChange.TaskType = TaskTypeEnum.UpdateDocumentWithoutVersion;

                                tasksList = DocumentSynchronizationHelper.LogDocumentChange(logDocChange);

                                strInfo += RunStagingtaskGetResult(stagingServerId, objectId, objectType, toolkitObjectType, item, tasksList);
                            }
                        
                        }
                    }


                }
                else
                {
                    strInfo += "Staging Server ID is invalid";
                }

            }
            catch (Exception ex)
            {
                // The whole exception, not just its message, is appended after the same marker
                // that RunStagingTask uses.
                strInfo += string.Format("<Error modifying the Tasks> {0}", ex);
            }
            return strInfo;
        }

        private static string RunStagingtaskGetResult(int stagingServerId, int objectId, string objectType, ToolkitObjectType toolkitObjectType, BaseInfo item, List<ISynchronizationTask> tasksList)
        {
            string strInfo = string.Empty;
            // An empty list is explained in a fixed order: synchronization disabled for the type,
            // then the form case, then a hint chosen by toolkit type.
            if (tasksList.Count == 0)
            {
                if (ObjectTypeInfoHelper.GetLogSynchronization(item.TypeInfo) == SynchronizationTypeEnum.None)
                {
                    return "Task list is empty. Object synchronization is disabled: " + objectType + ". No task will be run.";
                }
                else if (objectType == "cms.form")
                {
                    return "Form is not modified.  Form parent may be modified in staging Task.";
                }
                else
                {
                    string noTasksMsg = "Check destination object was created. ";

                    if (toolkitObjectType == ToolkitObjectType.KenticoObject)
                    {
                        noTasksMsg += "Check valid source object: page type alias, class display name, relationship column names";
                    }
                    else if (toolkitObjectType == ToolkitObjectType.KenticoCustomTableItem)
                    {
                        noTasksMsg += "Check valid source object: class display name";
                    }
                    else if (toolkitObjectType == ToolkitObjectType.DigitalAsset)
                    {
                        noTasksMsg += "Check valid source object";
                    }

                    // Toolkit types other than the three above get only the generic "Check
                    // destination object was created." hint.
                    strInfo += string.Format("<Task list is empty. Data: Object Id / Non-creative class: {0}, Id: {1}. {2}>", objectType, objectId, noTasksMsg);
                }
                
            }
            else
            {
                // Tasks run in list order and their messages are concatenated, so a task that
                // succeeds adds nothing; each task is cast directly to StagingTaskInfo.
                foreach (ISynchronizationTask task in tasksList)
                {
                    StagingTaskInfo sti = (StagingTaskInfo)task;
                    strInfo += RunStagingTask(stagingServerId, toolkitObjectType, sti);
                }
            }
            return strInfo;
        }

        private static string RunStagingTask(int stagingServerId, ToolkitObjectType toolkitObjectType, StagingTaskInfo sti)
        {
            string strInfo = string.Empty;
            // A null or empty string from the run counts as success and yields an empty result.
            string errorMessages = VelbeTo.Core.KenticoVersionHelper.SynchronizationHelper.RunSynchronization(sti.TaskID, stagingServerId, false);
            if (!string.IsNullOrEmpty(errorMessages))
            {
                // Known error patterns get a hint appended to the message; only the first matching
                // branch applies.
                if (errorMessages.Contains("Relationship column") && errorMessages.Contains("missing"))
                {
                    errorMessages += string.Format("Make sure the object(s) referenced in the relationship exist on both source and destination.");
                }
                else if (errorMessages.Contains("Object with code name") && errorMessages.Contains("does not exist"))
                {
                    // When the marker appears after the first character, everything from it onward
                    // is cut off, and TrimEnd with an empty array removes trailing whitespace.
                    int index = errorMessages.IndexOf("Responses.Append(<");
                    if (index > 0)
                    {
                        errorMessages = errorMessages.Substring(0, index).TrimEnd(new char[] { });
                    }

                    errorMessages += string.Format("Check object reference values");
                }
                else if (toolkitObjectType == ToolkitObjectType.KenticoCustomTableItem && errorMessages.Contains("form is not defined"))
                {
                    errorMessages += string.Format("Deploy and select CustomTable Form");
                }
                else if (errorMessages.Contains("Page type code name") && errorMessages.Contains("doesn't exists"))
                {
                    errorMessages += string.Format("Page types must be manually pushed and managed via Workspaces.  Select Push Object instead.");
                }

                // Every failure is wrapped with the same marker so callers can join messages from
                // several tasks.
                strInfo = string.Format("<Error modifying the Tasks> {0}", errorMessages);
            }
            return strInfo;
        }

        private static string GetApplicationRootPath()
        {
            // Path.Combine with a single argument returns that path unchanged, so this is the
            // application's root directory.
            return Path.Combine(HttpRuntime.AppDomainAppPath);
        }

        private static string GetApplicationTempDeployPath(string tempFilename)
        {
            // Temporary deploy files are placed in the temp deploy directory under the application
            // root.
            return Path.Combine(HttpRuntime.AppDomainAppPath, AgentConstants.TEMP_DEPLOY_DIRECTORY, tempFilename);
        }

        private static void ImportKenticoObject(HttpContext context, ToolkitRequestArguments args)
        {
            // The import work and its result text come from AgentUtils, and the reply uses the
            // same flags as a deploy.
            string importResult = AgentUtils.ImportKenticoObject(context, args);
            ReturnJsonToClient(context, importResult, args.Profile, true, true);
        }
    }
}
