namespace VelbeTo.Core.Enums
{
    /// <summary>
    /// Helpers methods for the files contained in the Enums folder
    /// </summary>
    public static class EnumsHelper
    {
        /// <summary>
        /// Gets the type of the toolkit object.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public static ToolkitObjectType GetToolkitObjectType(string type)
        {
            // Matching is case-insensitive. A null type throws here.
            type = type.ToLower();

            if (type == "otherfile" || type == StageForCompare.CMSFILE.ToLower())
            {
                return ToolkitObjectType.File;
            }

            // These short type codes all map to database objects, and they must match exactly.
            if (type == "f" || type == "tf" || type == "tr")
            {
                return ToolkitObjectType.DatabaseObject;
            }

            // The prefix match also catches subtypes that extend this name.
            if (type.StartsWith("cms.document"))
            {
                return ToolkitObjectType.KenticoPage;
            }

            if (type.StartsWith("customtableitem"))
            {
                return ToolkitObjectType.KenticoCustomTableItem;
            }

            // Anything that is not recognized is treated as a general Kentico object.
            return ToolkitObjectType.KenticoObject;
        }
    }
}
