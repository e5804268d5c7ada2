/*
 * Builds comparison records for database objects and site files. Each record's text is normalized
 * by the options of a CompareProfile, so the same object in two places yields the same Hash and
 * Size. Database records come from reader rows with ObjectType, Name, FullName, ParentName,
 * LastModified and Code columns. File records come from files under the application root. Each
 * CreateInstance builds the record first, then returns null when
 * CompareObjectInfoProvider.AbortInstanceCreationIfNeeded rejects it by its FullText.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using CMS.Base;
using CMS.DataEngine;
using CMS.Helpers;
using CMS.CustomTables;
using CMS.DocumentEngine;
using System.Security.Cryptography;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Drawing;
using System.Data;

namespace VelbeTo.Core
{
	/// <summary>
	/// Character codes that serve as the bounds of the two control ranges HasBinaryContent tests.
	/// </summary>
	public static class Chars
	{
		public static char NUL = (char)0;
		public static char BS = (char)8;
		public static char CR = (char)13;
		public static char SUB = (char)26;
	}

    /// <summary>
    /// A value, display text and category triple; the comparer below looks only at Value.
    /// </summary>
    public class ChosenListItem
    {
        public string Value { get; set; }

        public string DisplayText { get; set; }

        public string Category { get; set; }
    }

    /// <summary>
    /// Items count as equal by Value alone, using ordinal, case-sensitive string comparison, so
    /// DisplayText and Category are ignored and LINQ Distinct keeps the first item of each Value.
    /// </summary>
    public class ChosenListItemComparer : IEqualityComparer<ChosenListItem>
    {
        public bool Equals(ChosenListItem x, ChosenListItem y)
        {
            //Check whether the compared objects reference the same data.
            if (Object.ReferenceEquals(x, y))
            {
                return true;
            }

            //Check whether any of the compared objects is null.
            if (x == null || y == null)
            {
                return false;
            }

            //Check whether the ChosenListItem' properties are equal.
            return string.Equals(x.Value, y.Value);
        }

        /// <summary>
        /// Agrees with Equals: equal Values give equal hashes, and a null Value hashes to 0,
        /// matching two null Values counting as equal.
        /// </summary>
        public int GetHashCode(ChosenListItem obj)
        {
            //Get hash code for the Value property if it is not null.
            if (obj.Value != null)
            {
                return obj.Value.GetHashCode();
            }

            return 0;
        }
    }

    /// <summary>
    /// A comparison record for one database object, filled from a row of the query that
    /// CompareObjectInfoProvider builds for the object name.
    /// </summary>
    public class CompareObjectDatabaseInfo : CompareObjectInfo
    {
        #region " --| Private Members |-- "

        /// <summary>
        /// Holds the "&lt;pre&gt;"-wrapped normalized code while Init measures and hashes it; it is
        /// emptied afterwards unless full text was requested.
        /// </summary>
        private string _fulltext;

        #endregion

        #region " --| Constructors |-- "

        public CompareObjectDatabaseInfo() { }

        public CompareObjectDatabaseInfo(string objectName, CompareProfile profile, bool loadFullText = false)
        {
			// Each row read calls Init again, so with several rows the last row's values remain,
			// and with no rows every property keeps its default.
			using (IDataReader rdr = ConnectionHelper.ExecuteReader(CompareObjectInfoProvider.GetSqlCallForDatabaseObjects(objectName), null, QueryTypeEnum.SQLQuery, CommandBehavior.Default))
			{
				while (rdr.Read())
				{
					Init(rdr, profile, loadFullText);
				}
			}
        }

        public CompareObjectDatabaseInfo(IDataReader rdr, CompareProfile profile, bool loadFullText = false)
        {
            Init(rdr, profile, loadFullText);
        }

        #endregion

        #region " --| Private Methods |-- "

        private string GetString()
        {
            return _fulltext;
        }

        private void SetString(string value)
        {
            _fulltext = value;
        }

        #endregion

        #region " --| Public Methods |-- "

        /// <summary>
        /// The abort check is given FullText, which Init sets only when loadFullText is true, so
        /// without it the check sees FullText as this class leaves it.
        /// </summary>
        public static CompareObjectDatabaseInfo CreateInstance(string objectName, CompareProfile profile, bool loadFullText = false)
        {
            var output = new CompareObjectDatabaseInfo(objectName, profile, loadFullText);
            if (CompareObjectInfoProvider.AbortInstanceCreationIfNeeded(profile, output.FullText))
            {
                return null;
            }
            return output;
        }

        public static CompareObjectDatabaseInfo CreateInstance(IDataReader rdr, CompareProfile profile, bool loadFullText = false)
        {
            var output = new CompareObjectDatabaseInfo(rdr, profile, loadFullText);
            if (CompareObjectInfoProvider.AbortInstanceCreationIfNeeded(profile, output.FullText))
            {
                return null;
            }
            return output;
        }

        /// <summary>
        /// Maps one reader row onto the record. Id equals FullName here, so KCID and TypeAndId hold
        /// the same text: Type "P" and FullName "dbo.GetUsers" give "P:dbo.GetUsers" in both.
        /// </summary>
        public void Init(IDataReader rdr, CompareProfile profile, bool loadFullText = false, string[] words = null)
        {
            Type = rdr["ObjectType"].ToString();
            Display = rdr["Name"].ToString();
            FullName = rdr["FullName"].ToString();
            Id = FullName;
            ParentName = rdr["ParentName"].ToString();
            KCID = string.Format("{0}:{1}", Type, FullName);
            TypeAndId = string.Format("{0}:{1}", Type, Id);

            DateTime dt;
            // A LastModified that is DBNull or unparsable leaves TimeStamp at DateTime.MinValue
            // instead of failing the row.
            if (DateTime.TryParse(rdr["LastModified"].ToString(), out dt))
            {
                TimeStamp = dt;
            }
            else
            {
                TimeStamp = DateTime.MinValue;
            }

            // The normalizing steps run in a fixed order: newline standardizing, whitespace
            // trimming, the CREATE rewrite, then removal of every literal, case-sensitive "[dbo]."
            // prefix.
            string ss = rdr["Code"].ToString();
            if (profile.IgnoreNewLineDifferences)
            {
                ss = Utils.StandardizeNewLines(ss);
            }
            if (profile.TrimValues)
            {
                ss = Utils.TrimAllWhitespace(ss);
            }
            if (profile.IgnoreDatabaseCreateDiffs)
            {
                // The lookahead skips text already followed by OR, so "CREATE PROCEDURE" becomes
                // "CREATE OR ALTER PROCEDURE" while "CREATE OR ALTER" stays as it is; both sides are
                // rewritten alike, so the hashes line up.
                ss = Regex.Replace(ss, @"CREATE\s+(?!OR)", "CREATE OR ALTER ", RegexOptions.IgnoreCase);
            }
            if (profile.IgnoreDatabaseDboSchema)
            {
                ss = ss.Replace("[dbo].", "");
            }
            // The hash input and Size include the 11 characters of the pre tags, so 100 characters
            // of code give Size 111; this text is not HTML-encoded, unlike FullText.
            SetString("<pre>" + ss + "</pre>");
            if (loadFullText)
            {
                FullText = "<pre>" + HttpUtility.HtmlEncode(ss) + "</pre>";
            }
            Size = GetString().Length;
            // Hash is set only when no words array is given; the constructors of this class never
            // pass one.
            if (words == null)
            {
                Hash = CryptoHelper.GenerateHash(GetString());
            }
            // Drops the stored code once Size and Hash are taken, so records built without full
            // text keep no copy of it.
            if (!loadFullText)
            {
                SetString(string.Empty);
            }
        }

        #endregion
    }

    /// <summary>
    /// A comparison record for one file on disk, keyed by its path relative to the application
    /// root.
    /// </summary>
    public class CompareObjectFileInfo : CompareObjectInfo
    {
        #region " --| Private Members |-- "

        /// <summary>
        /// Holds the "&lt;pre&gt;"-wrapped normalized text, stored only for the Compare module;
        /// Size and Hash come from it there, and it is cleared unless full text was requested.
        /// </summary>
        private string _unfilteredtext;

        #endregion

        #region " --| Constructors |-- "

        public CompareObjectFileInfo() { }

        public CompareObjectFileInfo(FileInfo fileInfo, CompareProfile profile, bool loadFullText = false, string[] words = null)
        {
            Init(fileInfo, profile, loadFullText, words);
        }

        /// <summary>
        /// Resolves the path against the application root; if the file is missing, Init is skipped
        /// and every property stays at its default.
        /// </summary>
        public CompareObjectFileInfo(string partialFilePath, CompareProfile profile, bool loadFullText = false, string[] words = null)
        {
            var appPath = Path.Combine(HttpRuntime.AppDomainAppPath, partialFilePath);
            if (File.Exists(appPath))
            {
                var fileInfo = new FileInfo(appPath);
                Init(fileInfo, profile, loadFullText, words);
            }
        }

        #endregion

        #region " --| Private Methods |-- "

        private string GetString()
        {
            return _unfilteredtext;
        }

        private void SetString(string value)
        {
            _unfilteredtext = value;
        }

        #endregion

        #region " --| Public Methods |-- "

        public static CompareObjectFileInfo CreateInstance(FileInfo fileInfo, CompareProfile profile, bool loadFullText = false, string[] words = null)
        {
            var output = new CompareObjectFileInfo(fileInfo, profile, loadFullText, words);
            if (CompareObjectInfoProvider.AbortInstanceCreationIfNeeded(profile, output.FullText))
            {
                return null;
            }
            return output;
        }

        /// <summary>
        /// Fills the record from the file, and when asked, builds an HTML FullText page with the
        /// content and file facts; any exception replaces that page with a fallback page.
        /// </summary>
        private void Init(FileInfo fileInfo, CompareProfile profile, bool loadFullText = false, string[] words = null)
        {
            try
            {
                Type = "File";
                Display = fileInfo.Name;
                // With an application root of C:\site\ and a file C:\site\App_Data\Log.txt,
                // FullName becomes "App_Data\Log.txt" and ParentName "App_Data\".
                FullName = fileInfo.FullName.Replace(HttpRuntime.AppDomainAppPath, string.Empty);
                Id = FullName;
                ParentName = FullName.Replace(Display, string.Empty);
                TimeStamp = fileInfo.LastWriteTime;
                // Both keys are lowercased so paths differing only in case give the same key, e.g.
                // "File:App_Data\Log.txt" becomes "file:app_data\log.txt".
                KCID = string.Format("{0}:{1}", Type, Id).ToLower();
                TypeAndId = string.Format("{0}:{1}", Type, Id).ToLower();

                // OpenText reads the whole file as UTF-8 text into memory before any normalizing.
                using (var streamReader = fileInfo.OpenText())
                {
                    string ss = streamReader.ReadToEnd();
                    if (profile.IgnoreNewLineDifferences)
                    {
                        ss = Utils.StandardizeNewLines(ss);
                    }
                    if (profile.TrimValues)
                    {
                        ss = Utils.TrimAllWhitespace(ss);
                    }
                    // The substring test is case-sensitive, so stripping happens only when the
                    // profile asks and the text contains exactly "connectionStrings".
                    if (ss.Contains("connectionStrings") && profile.IgnoreConnectionStringInWebConfig)
                    {
                        ss = Utils.StripConnectionStringFromWebConfig(ss);
                    }

					// Outside the Compare module the unfiltered text is never stored, so Size
					// later comes from FullText and no Hash is set.
					if (profile.RequestFrom == CompareProfile.ToolkitModule.Compare)
                    {
                        SetString(string.Format("<pre>{0}</pre>", ss));
                    }

                    if (loadFullText)
                    {
                        string extractType = "Text";
                        
						if (profile.RequestFrom == CompareProfile.ToolkitModule.Compare)
                        {
                            var knownExtensions_Images = new[] { ".ico", ".gif", ".jpg", ".png" };
                            var knownExtensions_Document = new[] { ".pdf" };
                            var knownExtensions_NoLink = new[] { ".css", ".js", ".config" };
                            // The link stays "#" for .css, .js and .config files.
                            string linkOut = "#";
                            if (!fileInfo.Name.EndsWithAny(StringComparison.OrdinalIgnoreCase, knownExtensions_NoLink))
                            {
                                // The link joins the current request's scheme, host and port with
                                // the root-relative path, backslashes turned to slashes, inside a
                                // popUpWindow script call. It needs a current HttpContext; without
                                // one the catch below builds FullText.
                                var curRequest = HttpContext.Current.Request;
                                var siteUri = new UriBuilder(curRequest.Url.Scheme, curRequest.Url.Host, curRequest.Url.Port);
                                linkOut = fileInfo.FullName.Replace(HttpRuntime.AppDomainAppPath, string.Empty).Replace('\\', '/');
                                linkOut = "javascript:popUpWindow('" + HttpUtility.JavaScriptStringEncode(siteUri + linkOut) + "','" + HttpUtility.JavaScriptStringEncode(linkOut) + "',600, 500,'no','yes');";
                            }
                            // The checks are tried in order: Base64 when the profile asks, then
                            // image extensions as a data URL, then non-PDF files with binary
                            // control characters reduced to a hash; otherwise the normalized text
                            // is shown.
                            if (profile.ReturnBase64EncodedText)
                            {
                                extractType = "Base64";
                                //NOTE - this is memory intensive for large files.
                                ss = Utils.ConvertFileToBase64(fileInfo.FullName);
                            } 
							else if (fileInfo.Name.EndsWithAny(StringComparison.OrdinalIgnoreCase, knownExtensions_Images)) 
							{
								extractType = "Image";
								ss = Utils.GetImageDataUrlFromLocal(fileInfo.FullName);
                            } 
							else if (!fileInfo.Name.EndsWithAny(StringComparison.OrdinalIgnoreCase, knownExtensions_Document) && HasBinaryContent(ss))
                            {
                                //Binary file types are very difficult to get a good comparison on.
                                extractType = "Binary";
                                // Replacing the content with a hash keeps FullText small while two
                                // identical binaries still show the same line.
                                ss = "BinaryFile:" + CryptoHelper.GenerateHash(ss);
                            }
                            // The content and file facts are HTML-encoded into the template; slot
                            // {6} appears twice so the link is both the href and the visible text.
                            FullText = string.Format("<pre>{0}</pre>" +
                                            "<hr /><h4>File Information</h4>" +
                                            "<p>Filename:{1}</p>" +
                                            "<p>Path: {2}</p>" +
                                            "<p>Last Updated:{3}</p>" +
                                            "<p>Size: {4}</p>" +
                                            "<p>Text Extraction Method: {5}</p>" +
                                            "<p>Current File Link: " + 
												"<a href='{6}' target='_blank'>{6}</a>" +
												"<ul><li>If the link is not valid, it may not exist in this environment.</li>" +
												"<li>If clicking the link downloads a file the content-type may not be set correctly on the web server.</li>" +
												"<li>If clicking the link brings you to a new page, the content-type may be incorrect on the web server or there is a slight difference in the file casing between the comparison and the destination system.</li></ul>" +
                                            "</p><br />" +
                                            "<p>-- File Metadata --</p> " +
                                            "<p>Site Name: <a href='#'><!-- Site Name ???? --></a></p>" +
                                            "<p>Owning <a href='#'><!-- ??? --></a></p>",
                                                HttpUtility.HtmlEncode(ss), HttpUtility.HtmlEncode(fileInfo.Name), HttpUtility.HtmlEncode((fileInfo.DirectoryName + @"\").Replace(HttpRuntime.AppDomainAppPath, @"\")), fileInfo.LastWriteTime,
                                                    string.Format(new FileSizeFormatProvider(), "{0:fs}", fileInfo.Length), extractType,
                                                    HttpUtility.HtmlEncode(linkOut));
                        } 
						else
                        {
                            // Outside Compare the extraction method is always Text and no link or
                            // metadata section is added.
                            FullText = string.Format("<pre>{0}</pre>" +
                                            "<hr /><h4>File Information</h4>" +
                                            "<p>Filename:{1}</p>" +
                                            "<p>Path: {2}</p>" +
                                            "<p>Last Updated:{3}</p>" +
												"<p>Size: {4}</p>" +
												"<p>Text Extraction Method: {5}</p>",
                                                HttpUtility.HtmlEncode(ss), HttpUtility.HtmlEncode(fileInfo.Name), HttpUtility.HtmlEncode((fileInfo.DirectoryName + @"\").Replace(HttpRuntime.AppDomainAppPath, @"\")), fileInfo.LastWriteTime,
                                                    string.Format(new FileSizeFormatProvider(), "{0:fs}", fileInfo.Length), extractType);
                        }
                    }
                }
				// In Compare, Size and Hash come from the stored wrapped text, not from FullText,
				// so the Base64, image or hash replacements above never change the Hash.
				if (profile.RequestFrom == CompareProfile.ToolkitModule.Compare)
                {
                    Size = GetString().Length;
                    Hash = CryptoHelper.GenerateHash(GetString());
                } 
				else
                {
                    // FullText is null when loadFullText is false; Size is then 0.
                    Size = FullText?.Length ?? 0;
                }
                if (!loadFullText)
                {
                    SetString(string.Empty);
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading, formatting or building the link lands here. The
                // exception fills slot {0}, which the template does not show, so the page lists
                // only file facts, and Size and Hash keep whatever was set before the failure.
                FullText = string.Format("<pre>File Could Not Be Loaded</pre>" +
                                            "<hr /><h4>File Information</h4>" +
                                            "<p>Filename:{1}</p>" +
                                            "<p>Path: {2}</p>" +
                                            "<p>Last Updated:{3}</p>" +
												"<p>Size: {4}</p>" +
												"<p>Info: 'Text could not be extracted. (There were special characters))'</p>",
												ex, HttpUtility.HtmlEncode(fileInfo.Name), HttpUtility.HtmlEncode((fileInfo.DirectoryName + @"\").Replace(HttpRuntime.AppDomainAppPath, @"\")), fileInfo.LastWriteTime,
													string.Format(new FileSizeFormatProvider(), "{0:fs}", fileInfo.Length));
            }
        }

        public bool HasBinaryContent(string content) {
            return content.Any(c => char.IsControl(c) && (c > Chars.NUL && c < Chars.BS) || (c > Chars.CR && c < Chars.SUB));
        }

        #endregion
    }
}
