using System;
using System.Text.RegularExpressions;

namespace VelbeTo.Core.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// The pattern is case-sensitive and has no uppercase range, so text containing capital
        /// letters returns false. Throws on null.
        /// </summary>
        public static bool IsBase64(this string s)
        {
            s = s.Trim();
            return (s.Length % 4 == 0) && Regex.IsMatch(s, @"^[a-z0-9\+/]*={0,3}$", RegexOptions.None);
        }
    }
}
