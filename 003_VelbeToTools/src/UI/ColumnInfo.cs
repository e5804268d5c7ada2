using VelbeTo.Core;
using VelbeTo.Tools.Search;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace VelbeTo.Tools.UI
{
    /// <summary>
    /// One field of a result record as shown in a result grid; Sort orders fields, lower first.
    /// </summary>
    public class ColumnInfo
    {
        #region Vars

        string FName;
        object FValue;
        bool FAllowDifference;
        bool FIsHeader;
        bool FIsVirtual;
        int FSort;

        #endregion

        #region Constructors

        public ColumnInfo()
        {
            
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return FName; }
            set { FName = value; }
        }

        public object Value
        {
            get { return FValue; }
            set { FValue = value; }
        }

        public bool AllowDifference
        {
            get { return FAllowDifference; }
            set { FAllowDifference = value; }
        }

        public bool IsHeader
        {
            get { return FIsHeader; }
            set { FIsHeader = value; }
        }

        public bool IsVirtual
        {
            get { return FIsVirtual; }
            set { FIsVirtual = value; }
        }

        public int Sort
        {
            get { return FSort; }
            set { FSort = value; }
        }

        #endregion
    }

    public static class ColumnInfoProvider
    {
        /// <summary>
        /// Parses record text of the form &lt;name&gt;value&lt;/name&gt; into columns; returns an
        /// empty list unless the text has both "title" and "item_type".
        /// </summary>
        public static List<ColumnInfo> GetColumns(string fulltext, List<string> ColumnsThatCanBeDifferent, List<string> ColumnsEndWithThatCanBeDifferent)
        {
            var cols = new List<ColumnInfo>();
            if (!string.IsNullOrEmpty(fulltext))
            {
                if (fulltext.Contains("title") && fulltext.Contains("item_type"))
                {
                    // Group 1 is the tag name and the back-reference \1 requires the same closing
                    // tag; Singleline lets values span lines. Nested tags are not split apart.
                    var pattern = @"<(\w+)>.*?(.*?)</\1>";
                    var options = RegexOptions.Singleline;
                    foreach (Match m in Regex.Matches(fulltext, pattern, options))
                    {
                        // Always true for this pattern, which has two groups plus the whole match.
                        if (m.Groups.Count == 3)
                        {
                            // Every parsed field gets Sort 1000, so among themselves they keep
                            // their regex order, since OrderBy is stable.
                            cols.Add(new ColumnInfo
                            {
                                Name = m.Groups[1].Value,
                                Value = m.Groups[2].Value,
                                AllowDifference = !Utils.ColumnMustBeIdentical(m.Groups[1].Value, ColumnsThatCanBeDifferent, ColumnsEndWithThatCanBeDifferent),
                                IsHeader = false,
                                Sort = 1000
                            });
                        }
                    }
                }
                else
                {
                    // The object's full text as CompareObjectInfo writes it: one "<b>column</b>: value" line per column.
                    foreach (Match m in Regex.Matches(fulltext, @"<b>([^<]+)</b>: (.*?)\r?$", RegexOptions.Multiline))
                    {
                        cols.Add(new ColumnInfo
                        {
                            Name = m.Groups[1].Value,
                            Value = m.Groups[2].Value,
                            AllowDifference = !Utils.ColumnMustBeIdentical(m.Groups[1].Value, ColumnsThatCanBeDifferent, ColumnsEndWithThatCanBeDifferent),
                            IsHeader = false,
                            Sort = 1000
                        });
                    }
                }
            }
            return cols;

        }

        public static string GetFormattedOutput(List<ColumnInfo> cols)
        {
            var formattedOutput = new StringBuilder(1000);
            // The common name prefix of non-header columns is removed from the labels; for
            // "doc_title" and "doc_type", with prefix "doc_", the labels become "title" and
            // "type".
            var prefix = Utils.FindCommonPrefix(cols.Where(e => !e.IsHeader).Select(e => e.Name).ToList());
            // Headers come first, then non-empty values, then by Sort; a null Value throws here.
            foreach (var col in cols.OrderByDescending(e => e.IsHeader ? 1 : 0).ThenBy(e => e.Value.ToString().Length == 0 ? 1 : 0).ThenBy(e => e.Sort))
            {
                var isvirtual = col.Value.ToString().Contains(ToolkitConstants.BS_COLUMN_VIRTUAL) ? @" virtual" : string.Empty;
                var isheadercss = col.IsHeader ? @" db" : string.Empty;
                var val = col.Value.ToString();
                if (col.Name == SearchHelper.USERURL || col.Name == SearchHelper.REL_PUBLISHED_DATES_TO)
                {
                    // Only values starting with "/" become links; the text is HTML-encoded, both
                    // in the href and in the visible link.
                    if (val.StartsWith("/"))
                    {
                        val = string.Format(@"<a href=""{0}"" target=""_blank"">{0}</a>", HttpUtility.HtmlEncode(val));
                    }
                    else
                    {
                        val = ToolkitHelper.CleanStringForHtmlOuput(val);
                    }
                }
                else
                {
                    val = ToolkitHelper.CleanStringForHtmlOuput(val);
                }
                // Replace removes the prefix wherever it appears in the name, not only at the
                // start.
                formattedOutput.AppendFormat(ToolkitConstants.BS_COLUMNS_OUT_FORMAT, col.Name, prefix != string.Empty ? col.Name.Replace(prefix, string.Empty) : col.Name, val, isvirtual, isheadercss);
            }
            return formattedOutput.ToString();
        }

        public static string GetFormattedOutputForSearch(Core.CompareProfile profile, List<ColumnInfo> cols)
        {
            var formattedOutput = new StringBuilder(1000);
            var prefix = Utils.FindCommonPrefix(cols.Where(e=>!e.IsHeader).Select(e=>e.Name).ToList());
            foreach (var col in cols.OrderByDescending(e => e.IsHeader ? 1 : 0).ThenBy(e => e.Value.ToString().Length == 0 ? 1 : 0).ThenBy(e => e.Sort))
            {                
                var isvirtual = col.Value.ToString().Contains(ToolkitConstants.BS_COLUMN_VIRTUAL) ? @" virtual" : string.Empty;
                var isheadercss = col.IsHeader ? @" db" : string.Empty;
                var val = ToolkitHelper.CleanStringForHtmlOuput(col.Value.ToString());
                // Highlighting runs after cleaning, so the markup it adds is left unescaped.
                val = SearchHelper.HighlightSearchResults(val, profile.SearchTerms, false);
                // Unlike GetFormattedOutput, the full name is used as the label and no prefix is
                // removed.
                formattedOutput.AppendFormat(ToolkitConstants.BS_COLUMNS_OUT_FORMAT, col.Name, col.Name, val, isvirtual, isheadercss);
            }
            return formattedOutput.ToString();
        }
    }
}
