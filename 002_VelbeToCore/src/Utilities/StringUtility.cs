namespace VelbeTo.Core.Utilities
{
    /// <summary>
    /// Builds simple English counted phrases for messages.
    /// </summary>
    public static class StringUtility
    {
        /// <summary>
        /// Returns a string based on the singular, with (x) included if the count is not 1. End would be the last part of a string
        /// i.e. Pluralize
        /// </summary>
        /// <param name="singular"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static string Pluralize(string singular, int count)
        {
            return Pluralize(singular, count, null);
        }

        /// <summary>
        /// Returns a string based on the singular, with (x) included if the count is not 1. End would be the last part of a string
        /// i.e. Pluralize of a custom plural value
        /// </summary>
        /// <param name="singular"></param>
        /// <param name="count"></param>        
        /// <param name="plural"></param>
        /// <param name="includeCount"></param>
        /// <returns></returns>
        public static string Pluralize(string singular, int count, string plural = null, bool includeCount = true)
        {
            var text = singular;
            if (count != 1)
            {
                text = plural == null ? MakePlural(singular) : plural;
            }
            if (includeCount)
            {
                return string.Format("({0}) {1}", count, text);
            }
            return text;
        }

        /// <summary>
        /// Keeps the logic simple and inextensible.
        /// i.e. Merchant becomes merchants, Item becomes Items
        /// </summary>
        /// <param name="singular"></param>
        /// <returns></returns>
        private static string MakePlural(string singular)
        {
            // Checks are case-sensitive and lowercase only. Every trailing "y" becomes "ies", so
            // "Key" becomes "Keies". A null singular throws.
            if (singular.EndsWith("y"))
            {
                return singular.Substring(0, singular.Length - 1) + "ies";
            }

            if (singular.EndsWith("s") || singular.EndsWith("x") || singular.EndsWith("ch"))
            {
                return singular + "es";
            }

            return singular + "s";
        }
    }
}
