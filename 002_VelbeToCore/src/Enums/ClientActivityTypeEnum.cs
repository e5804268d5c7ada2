namespace VelbeTo.Core.Enums
{
    /// <summary>
    /// Maps activity types to values in the activityMap property of activity objects
    /// </summary>
    public enum ClientActivityTypeEnum
    {        
        // Authentication and Activation
        StartTrial = 110,
        StartSubscription = 120,

        SubscriptionsRefreshed = 130,
        GetSubscriptions = 140,

        CheckProductStatus = 150,

        // Installation
        ExtensionInstall = 210,
        ExtensionUninstall = 220,

        // Usage
        Configure = 410,
        Run = 420,
        AddSite = 430,
        UpdateSite = 431,
        DeleteSite = 432
    }
}
