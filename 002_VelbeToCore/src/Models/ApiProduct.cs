/*
 * Subscription state for one product: enabled flag, status, owned quantity, and optional trial-end
 * and renewal dates, each paired with a day count.
 */
using System;

namespace VelbeTo.Core.Models
{
    public class ApiProduct
    {
        public string Code { get; set; }
        public bool IsEnabled { get; set; }
        public string StatusCode { get; set; }
        public long OwnedQty { get; set; }
        public DateTime? TrialEndDate { get; set; }
        public int TrialDaysLeft { get; set; }
        public DateTime? NextRenewalDate { get; set; }
        public int RenewalDaysLeft { get; set; }
    }
}
