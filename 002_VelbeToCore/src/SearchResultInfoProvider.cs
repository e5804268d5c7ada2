/*
 * Runs a free-text search over the objects a compare profile selects and scores each hit.
 * GetSearchResultsResponse wraps the list built by GetResults, which fetches the compared objects
 * and hands each one's serialized text to AddToResults. AddToResults chooses the match mode (whole
 * phrase, single term, or every term somewhere), asks GetResultIfFound for a weighted result with
 * a cleaned excerpt, and then stamps the object's identity onto it. Results come back in object
 * order, not sorted by weight. AddFileNamesToList is a separate recursive file lister.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

using CMS.Base;
using CMS.DocumentEngine;
using CMS.Helpers;

namespace VelbeTo.Core
{
    public static class SearchResultInfoProvider
    {
        /// <summary>
        /// The response keeps its default ErrorInfo and leaves KenticoVersion and Version unset.
        /// </summary>
        public static RequestResponseSearch GetSearchResultsResponse(CompareProfile Profile)
        {
            return new RequestResponseSearch(GetResults(Profile));
        }

        /// <summary>
        /// Checks every compared object once; a hit carries the object's type and ID, which the details
        /// dialog asks the agent for.
        /// </summary>
        private static List<SearchResultInfo> GetResults(CompareProfile Profile)
        {
            List<SearchResultInfo> results = new List<SearchResultInfo>();

            List<CompareObjectInfo> objectList = CompareObjectInfoProvider.GetCompareObjects(Profile, true).CompareList;
            objectList.ForEach(rowItem =>
            {
                AddToResults(ref results, Profile.SearchTerms, rowItem.Type, rowItem.TimeStamp, rowItem.Name, rowItem.Display, rowItem.FullText, rowItem.FullName, rowItem.Id);
            });

            return results;
        }

        /// <summary>
        /// Adds at most one result per object. The whole phrase (terms joined by single spaces) is
        /// tried first; failing that, the first term must occur or the object is dropped. With one
        /// term that hit counts as exact; with several, every term must occur somewhere, in any
        /// order, for an "(And)" hit. Matching ignores case under the current culture. Example:
        /// terms {"home","page"} on the text "Page for home" miss the phrase, find both words, and
        /// give an "(And)" result.
        /// </summary>
        private static void AddToResults(ref List<SearchResultInfo> results, string[] terms, string objectType, DateTime timestamp, string fieldName, string filedDisplayName, string serializedObject, string fullname, string objectId)
        {
            // Objects without serialized text cannot match, so they are skipped before any search.
            if (String.IsNullOrWhiteSpace(serializedObject))
            {
                return;
            }

            SearchResultInfo result = null;
            bool found = false;
            string searchTerms = terms.Join(" ");

            int startIndex = serializedObject.IndexOf(searchTerms, 0, StringComparison.CurrentCultureIgnoreCase);
            if (startIndex >= 0)
            {
                result = GetResultIfFound("(Exact)", fieldName, filedDisplayName, serializedObject, startIndex, terms);
            }
            else
            {
                startIndex = serializedObject.IndexOf(terms[0], 0, StringComparison.CurrentCultureIgnoreCase);
                if (startIndex >= 0)
                {
                    found = true;
                    if (terms.Length > 1)
                    {
                        // The excerpt of an "(And)" hit is anchored at the first term's position,
                        // kept here because the loop below reuses startIndex.
                        int startIndex2 = serializedObject.IndexOf(terms[0], 0, StringComparison.CurrentCultureIgnoreCase);
                        if (startIndex2 >= 0)
                        {
                            found = true;
                            // Any term absent from the text clears found, so a single miss rejects
                            // the object.
                            foreach (string term in terms)
                            {
                                startIndex = serializedObject.IndexOf(term, 0, StringComparison.CurrentCultureIgnoreCase);
                                if (startIndex < 0)
                                {
                                    found = false;
                                }
                            }
                            if (found)
                            {
                                result = GetResultIfFound("(And)", fieldName, filedDisplayName, serializedObject, startIndex2, terms);
                            }
                        }
                    }
                    else
                    {
                        result = GetResultIfFound("(Exact)", fieldName, filedDisplayName, serializedObject, startIndex, terms);
                    }
                }
                else
                {
                    return;
                }
            }

            if (result != null)
            {
                // These overwrite the Type and Name that GetResultIfFound set, so the stored Type
                // is the object type and Name is the field name.
                result.ID = objectId;
                result.Type = objectType;
                result.Name = fieldName;
                // FullName falls back to the display name when the object has none.
                result.FullName = (fullname != null ? fullname : filedDisplayName);
                result.Display = filedDisplayName;
                result.TimeStamp = timestamp;
                results.Add(result);
            }
        }

        /// <summary>
        /// Builds the scored hit. The excerpt starts 10 characters before the match, clamped to 0,
        /// and runs for up to 200 characters, clamped to the end of the text; a match at 5 in a
        /// 150-character text gives characters 0 to 149. Terms are regex-escaped so characters such
        /// as '.' match literally.
        /// </summary>
        private static SearchResultInfo GetResultIfFound(string typeFoundText, string fieldName, string fullname, string serializedObject, int startIndex, string[] terms)
        {
            int newStart = startIndex - 10;
            if (newStart < 0)
            {
                newStart = 0;
            }
            int addSize = 200;
            if (serializedObject.Length - newStart < addSize)
            {
                addSize = serializedObject.Length - newStart;
            }

            string searchTerm = Regex.Escape(terms[0]);
            string searchTerms = Regex.Escape(terms.Join(" "));
            // count is the number of first-term occurrences; it multiplies the final weight, so
            // repeated mentions rank higher.
            int count = Regex.Matches(serializedObject, searchTerm, RegexOptions.IgnoreCase).Count;

            // Exact hits start at 10000, plus 100 per phrase occurrence and 300 per occurrence
            // enclosed by « on both sides. "(And)" hits start at 100, plus 150 per enclosed first
            // term. Example: one term "news" found 3 times, once as «news«, in an object with
            // typeWeight 10 scores (10000 + 300 + 300) × 10 × 3 = 318000.
            int resultWeight = 0;
            if (typeFoundText == "(Exact)")
            {
                resultWeight = 10000 + (Regex.Matches(serializedObject, searchTerms, RegexOptions.IgnoreCase).Count * 100) + (Regex.Matches(serializedObject, "«" + searchTerms + "«", RegexOptions.IgnoreCase).Count * 300);
            }
            else
            {
                resultWeight = 100 + (Regex.Matches(serializedObject, "«" + searchTerm + "«", RegexOptions.IgnoreCase).Count * 150);
            }

            // With several terms, the spaced phrase adds 10000 per occurrence (30000 when
            // enclosed), and the terms run together without spaces add 1000 (3000 when enclosed).
            // Phrase-like matches therefore outrank scattered ones by a wide margin.
            if (terms.Length > 1)
            {
                resultWeight += (Regex.Matches(serializedObject, searchTerms, RegexOptions.IgnoreCase).Count * 10000) + (Regex.Matches(serializedObject, "«" + searchTerms + "«", RegexOptions.IgnoreCase).Count * 30000);

                string allSearchTerms = Regex.Escape(terms.Join(""));
                resultWeight += (Regex.Matches(serializedObject, allSearchTerms, RegexOptions.IgnoreCase).Count * 1000) + (Regex.Matches(serializedObject, "«" + allSearchTerms + "«", RegexOptions.IgnoreCase).Count * 3000);
            }

            int typeWeight = 10;
            // Custom-field hits (.CUST) are ranked lower, and file paths, GUIDs and foreign keys lower
            // still. fieldName is an object's code name, so objects keep the weight 10.
            if (fieldName == ".CUST") // Custom Field
            {
                typeWeight = 9;
                if (fullname.EndsWithAny(StringComparison.OrdinalIgnoreCase, new string[] { ".ToolkitFilepath" }))
                {
                    typeWeight = 5;
                }
                else if (fullname.EndsWithAny(StringComparison.OrdinalIgnoreCase, new string[] { "guid", "foreignkey" }))
                {
                    typeWeight = 3;
                }
            }

            // typeWeight scales the score by a factor from 3 to 10 before the occurrence count
            // multiplies it.
            resultWeight = resultWeight * typeWeight * count;
            return new SearchResultInfo()
            {
                Type = fieldName,
                ResultWeight = resultWeight,
                Name = fullname,
                Count = count,
                Context = CleanString(serializedObject.Substring(newStart, addSize))
            };
        }

        /// <summary>
        /// Appends every file under sourceDir to allFiles depth-first, with a directory's own files
        /// before those of its subdirectories. Subdirectories that are reparse points, such as
        /// symbolic links and junctions, are not entered, so the walk does not follow links out of
        /// the tree or round in a loop. File system errors such as denied access propagate to the
        /// caller.
        /// </summary>
        public static void AddFileNamesToList(string sourceDir, List<string> allFiles)
        {
            foreach (string fileName in Directory.GetFiles(sourceDir))
            {
                allFiles.Add(fileName);
            }

            //Process the list of subdirectories
            foreach (string subDir in Directory.GetDirectories(sourceDir))
            {
                if ((File.GetAttributes(subDir) & FileAttributes.ReparsePoint) != FileAttributes.ReparsePoint)
                {
                    AddFileNamesToList(subDir, allFiles);
                }
            }
        }

        /// <summary>
        /// The excerpt as plain text: it is cut from the object's marked-up text, so its tags (and a tag cut off at
        /// either end) are dropped and its entities decoded.
        /// </summary>
        private static string CleanString(string s)
        {
            s = System.Web.HttpUtility.HtmlDecode(Regex.Replace(s, "^[^<]*>|<[^>]*>?", string.Empty));
            // Line breaks and non-breaking-space entities become spaces so the excerpt reads as
            // one line, and then the ends are trimmed.
            return s.Replace('\n', ' ').Replace('\r', ' ').Replace("&nbsp;", " ").Replace("Â", " ").Replace("Â", " ").Replace("Â", " ").Replace("Â", " ").Replace("Â", " ").Trim();
        }
    }
}
