using CMS.Helpers;

namespace VelbeTo.Core
{
    // Do not change names, as those are the keys of a content-type in the database
    public enum ErrorCode
    {
        /// <summary>
        /// The numeric values are stored too, so existing numbers must not be reassigned.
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
        AgentMustBeUpdated = 11
    }
}
