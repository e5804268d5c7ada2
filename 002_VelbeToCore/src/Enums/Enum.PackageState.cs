using CMS.Helpers;

namespace VelbeTo.Core.Enums
{
    // Do not change names, as those are the keys of a content-type in the database
    public enum ToolkitDependencyAction
    {
        /// <summary>
        /// Numbering starts at 1, so a default value of 0 matches no member.
        /// </summary>
        Undecided = 1,
        PushSelf = 2,
        PushParent = 3,
        /// <summary>
        /// The dependency cannot be fixed (file is missing or a kentico object has no type), so the package should be skipped
        /// </summary>
        Skipped = 4,
        Failed = 5,
        AttemptAndFail = 6,
        FailWithMessage = 7,
        Ignore = 8,
        SkipDependencyCheck = 9,
        Warning = 10
    }
}
