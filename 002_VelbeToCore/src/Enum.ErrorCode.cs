/*
 * Defines numbered error codes from 0 to 27, covering HTTP failures, encryption keys,
 * connectivity, agent and module versions, and remote site problems. Each value is explicit, so
 * every code keeps its number.
 */
using CMS.Helpers;

namespace VelbeTo.Core
{
    // Do not change names, as those are the keys of a content-type in the database
    public enum ErrorCode
    {
        /// <summary>
        /// Zero is the default of any unassigned ErrorCode field, so such a field reads as NULL.
        /// </summary>
        NULL = 0,
        Unspecified = 1,
        Error404 = 2,
        Error500 = 3,
        EncryptionKeyEmpty = 4,
        EncryptionKeyWrong = 5,
        BadUri = 6,
        ConnectionFailure = 7,
        NameResolutionFailure = 8,
        OperationHasTimedOut = 9,
        AgentShouldBeUpdated = 10,
        AgentMustBeUpdated = 11,
        Exception = 12,
        NotInstalled = 13,
        NotUpToDate = 14,
        VersionOutOfSync = 15,
        NotSupportedOnSite = 16,
        LocalAgent = 17,
        LocalService = 18,
        CustomModuleErrorOnRemote = 19,
        CustomError = 20,
        RemoteSiteDoesNotExist = 21,
        NetworkError = 22,
        RemoteDatabaseConnectionError = 23,
        RemoteSiteIncorrectProtocol = 24,
        InvalidURLFormat = 25,
        CryptoGlobal = 26,
        CryptoSite = 27
    }
}
