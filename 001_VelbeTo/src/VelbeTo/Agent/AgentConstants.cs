namespace VelbeTo.Agent
{
    /// <summary>
    /// Names and texts the agent's handlers share.
    /// </summary>
    public static class AgentConstants
    {
        /// <summary>The object-type prefix of custom-table rows; the rest is the table's class name.</summary>
        public const string NAMESPACE_KENTICO_CUSTOM_CUSTOMTABLES = "customtableitem.";

        /// <summary>Where uploaded packages and files wait, under the application root.</summary>
        public const string TEMP_DEPLOY_DIRECTORY = "App_Data\\_Staging";

        /// <summary>The text DeployFile returns when the target path is a folder.</summary>
        public const string FILE_TARGET_IS_FOLDER = "The deployment target is a folder";

        /// <summary>The folder under the web root that script deployments go to.</summary>
        public const string CONTINUOUS_INTEGRATION_FOLDER = "App_Data\\CIRepository";

        /// <summary>Page types: Value, DisplayText and Category of each class that is a page type.</summary>
        public const string PageTypeListSql = "SELECT ClassName AS Value, ClassDisplayName AS DisplayText, 'Page types' AS Category FROM CMS_Class WHERE ClassIsDocumentType = 1 ORDER BY ClassDisplayName";

        /// <summary>Object types: Value, DisplayText and Category of each class that is not a page type.</summary>
        public const string ObjectTypeListSql = "SELECT ClassName AS Value, ClassDisplayName AS DisplayText, CASE WHEN ClassIsCustomTable = 1 THEN 'Custom tables' ELSE 'Objects' END AS Category FROM CMS_Class WHERE ClassIsDocumentType = 0 ORDER BY ClassDisplayName";

        // Settings keys of the staging and deployment state that the deployment turns on and restores.
        public const string ConfigModeSettingKey = "CMSStagingConfigMode";
        public const string StagingModeSettingKey = "CMSStagingMode";
        public const string StagingLogChangesSettingKey = "CMSStagingLogChanges";
        public const string StagingLogObjectChangesSettingKey = "CMSStagingLogObjectChanges";
        public const string StagingLogDataChangesSettingKey = "CMSStagingLogDataChanges";
        public const string StagingServiceEnabledSettingKey = "CMSStagingServiceEnabled";
        public const string StagingServiceUsernameSettingKey = "CMSStagingServiceUsername";
        public const string StagingServicePasswordSettingKey = "CMSStagingServicePassword";
        public const string StagingServerColorSettingKey = "CMSStagingServiceServerColor";
        public const string WebFarmEnabledSettingKey = "CMSWebFarmEnabled";

        /// <summary>The staging service of a site, under its URL.</summary>
        public const string StagingServicePath = "CMSPages/Staging/SyncServer.ashx";
    }
}
