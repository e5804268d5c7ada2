/*
 * Restricts the process-wide TLS setting to versions 1.1 and 1.2 for connections opened
 * afterwards.
 */
using System.Net;

namespace VelbeTo.Core.Utilities
{
    public static class SecurityProtocolUtility
    {
        public static void SetSecurityProtocol()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }
    }
}
