/*
 * Kinds of logon, whose numbers are cast to int and passed to LogonUser.
 */
namespace SimpleImpersonation
{
    public enum LogonType
    {
        Interactive = 2, Network = 3, Batch = 4, Service = 5, Unlock = 7, NetworkCleartext = 8, NewCredentials = 9
    }
}
