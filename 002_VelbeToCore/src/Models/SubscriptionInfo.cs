/*
 * Result of a subscription check: authentication flag, product details and any captured exception.
 */
using System;

namespace VelbeTo.Core.Models
{
    public class SubscriptionInfo
    {
        public bool IsAuthenticated { get; set; } = false;
        public ApiProduct Product { get; set; }
        public Exception Exception { get; set; }
    }
}
