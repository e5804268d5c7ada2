namespace VelbeTo.Core
{
    /// <summary>
    /// Where the agent answers on a site. The Tools client posts to this path under the site's URL.
    /// </summary>
    public static class ToolkitServices
    {
        public const string ToolkitServicesPath = "CMSModules/VelbeTo/Agent.ashx";
    }

    // The actions the Tools client sends and the agent dispatches on. ToolkitRequestArguments
    // lower-cases an action when it is set, and the agent matches them without regard to case.

    public static class AgentActions
    {
        public const string GetVersion = "GetVersion";
        public const string GetKenticoVersion = "GetKenticoVersion";
        public const string GetEncryptionKey = "GetEncryptionKey";
        public const string GetKenticoObjectTypeList = "GetKenticoObjectTypeList";
        public const string GetPageTypeList = "GetPageTypeList";
    }

    public static class ActionNames
    {
        public const string GetObjectDetails = "GetObjectDetails";
        public const string GetParentByTypeAndId = "GetParentByTypeAndId";
        public const string LightDeployment_GetStagingInfo = "LightDeployment_GetStagingInfo";
        public const string LightDeployment_CheckForStagingServer = "LightDeployment_CheckForStagingServer";
    }

    public static class MethodNames
    {
        public const string GetKenticoObjects = "GetKenticoObjects";
        public const string DeployKenticoObject = "DeployKenticoObject";
        public const string DeployFileObject = "DeployFileObject";
        public const string DeployDatabaseObject = "DeployDatabaseObject";
        public const string ImportRemotePackage = "ImportRemotePackage";
    }

    public static class TOOLKIT_ACTIONS
    {
        public const string CONFIG_MODE_OFF = "ConfigModeOff";
        public const string STAGING_MODE_ON = "StagingModeOn";
    }

    public static class Actions
    {
        public const string WebFarm_State_UpdateState = "WebFarm_State_UpdateState";
        public const string SchedulerTask_State_UpdateState = "SchedulerTask_State_UpdateState";
        public const string Auth_SXAUser_Auth = "Auth_SXAUser_Auth";
    }

    /// <summary>The compare client sends the member's name as its action.</summary>
    public enum TkCompareActions
    {
        /// <summary>An object with its parent and children, by type and code name.</summary>
        search
    }

    public static class ToolkitObjectHelper
    {
        /// <summary>The keyword search of a site's objects.</summary>
        public const string ToolkitAction_Search = "SearchObjects";
    }
}
