using CMS.Helpers;

namespace VelbeTo.Core.Enums
{
    // Do not change names, as those are the keys of a content-type in the database
    // Do not remove or change old key values ever, as there is already existing content in the database that need those entries!
    public enum ToolkitAction
    {
        Add = 1,
        Update = 2,
        /// <summary>
        /// The gap after 2 is intentional; existing stored values must keep their numbers.
        /// </summary>
        Delete = 10,
        File = 11,
        Ignore = 13
    }
}
