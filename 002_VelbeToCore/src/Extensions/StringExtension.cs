using System;
using System.Text.RegularExpressions;

namespace VelbeTo.Core.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// True for text made of Base64 characters with a length that is a multiple of 4. Throws on null.
        /// </summary>
        public static bool IsBase64(this string s)
        {
            s = s.Trim();
            return (s.Length % 4 == 0) && Regex.IsMatch(s, @"^[A-Za-z0-9\+/]*={0,3}$", RegexOptions.None);
        }
    }
}
