namespace VelbeTo.Core.Enums
{
    /// <summary>
    /// Maps subscription statuses to default subscriptionMap values in the API response
    /// </summary>
    public enum SubscriptionStatusEnum
    {
        Free = 1,
        Inactive = -1,
        TrialActive = 100,
        TrialAvailable = -101,
        TrialExpired = -100,
        SubscriptionActive = 1000,
        SubscriptionExpired =-1000
    }
}
