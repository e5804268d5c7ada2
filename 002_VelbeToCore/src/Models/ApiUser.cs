/*
 * Account record with identifiers and credentials; both Guid ids start as Guid.Empty until they
 * are assigned.
 */
using System;

namespace VelbeTo.Core.Models
{
    public class ApiUser
    {
        public Guid UserId { get; set; } = Guid.Empty;
        public string Username { get; set; }
        public string SerialNumber { get; set; }
        public string Token { get; set; }
        public Guid ClientId { get; set; } = Guid.Empty;

    }
}
