using System;

namespace VelbeTo.Core
{
    /// <summary>
    /// Formats file sizes into B, KB, MB and GB. Example format "FS0.00" = "1.35 MB"
    /// </summary>
    public class FileSizeFormatProvider : System.IFormatProvider, System.ICustomFormatter
    {
        #region Statics

        /// <summary>
        /// The kilobyte
        /// </summary>
        private static readonly decimal KB = 1024M;

        /// <summary>
        /// The megabyte
        /// </summary>
        private static readonly decimal MB = 1024 * 1024M;

        /// <summary>
        /// The gigabyte
        /// </summary>
        private static readonly decimal GB = 1024 * 1024 * 1024M;

        #endregion

        /// <summary>
        /// Returns an object that provides formatting services for the specified type.
        /// </summary>
        /// <param name="formatType">An object that specifies the type of format object to return.</param>
        /// <returns>
        /// An instance of the object specified by <paramref name="formatType"/>, if the <see cref="T:System.IFormatProvider"/> implementation can supply that type of object; otherwise, null.
        /// </returns>
        public object GetFormat(Type formatType)
        {
            // Returning itself for ICustomFormatter is what lets string.Format route each item to
            // Format.
            if (formatType == typeof(ICustomFormatter))
            {
                return this;
            }

            return null;
        }

        /// <summary>
        /// Converts the value of a specified object to an equivalent string representation using specified format and culture-specific formatting information.
        /// </summary>
        /// <param name="format">A format string containing formatting specifications.</param>
        /// <param name="arg">An object to format.</param>
        /// <param name="formatProvider">An object that supplies format information about the current instance.</param>
        /// <returns>
        /// The string representation of the value of <paramref name="arg"/>, formatted as specified by <paramref name="format"/> and <paramref name="formatProvider"/>.
        /// </returns>
        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            // Just in case, handle if we're not doing this custom approach
            if (format == null || !format.StartsWith("FS", StringComparison.OrdinalIgnoreCase))
            {
                // Formats without the FS prefix are passed through unchanged, so this provider can
                // be used for general formatting.
                return DefaultFormat(format, arg, formatProvider);
            }

            // Handle string
            if (arg is string)
            {
                return DefaultFormat(format, arg, formatProvider);
            }

            // Handle number
            decimal numericSize;

            try
            {
                // Only InvalidCastException is caught. Convert.ToDecimal can also throw
                // FormatException or OverflowException, and those still propagate.
                numericSize = Convert.ToDecimal(arg);
            }
            catch (InvalidCastException)
            {
                return DefaultFormat(format, arg, formatProvider);
            }

            // Size conversion
            string suffix;
            // The comparisons are strict, so exactly 1024 bytes stays as "1024.00B", while 1025
            // becomes "1.00KB".
            if (numericSize > GB)
            {
                numericSize = numericSize / GB;
                suffix = "GB";
            }
            else if (numericSize > MB)
            {
                numericSize = numericSize / MB;
                suffix = "MB";
            }
            else if (numericSize > KB)
            {
                numericSize = numericSize / KB;
                suffix = "KB";
            }
            else
            {
                suffix = "B";
            }

            // Build the format
            var decimalFormat = format.Substring(2);
            if (string.IsNullOrEmpty(decimalFormat))
            {
                decimalFormat = "0.00";
            }

            // Build final string
            return string.Format("{0:" + decimalFormat + "}{1}", numericSize, suffix);
        }

        /// <summary>
        /// Defaults the format.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="arg">The arg.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <returns></returns>
        private static string DefaultFormat(string format, object arg, IFormatProvider formatProvider)
        {
            IFormattable formattableArg = arg as IFormattable;
            if (formattableArg != null)
            {
                // The FS prefix is not stripped in this fallback, so the custom format string
                // reaches the value's own ToString.
                return formattableArg.ToString(format, formatProvider);
            }

            // A null arg gives an empty string, as string.Format writes for null items.
            return arg?.ToString() ?? string.Empty;
        }
    }
}
