/*
 * Helpers for a tool that compares CMS objects between snapshots, plus general SQL, file, image,
 * URL and JSON utilities. The column-rule path runs SetColumnsThatCanBeDifferent, which fills an
 * exact-name list and an ends-with list. ColumnMustBeIdentical then uses those two lists to decide
 * whether a column difference counts. XML column values go through CleanUpXml, which sorts nodes
 * and attributes per column, before comparison or before ConvertXmlIntoProperties splits custom
 * table item data into key/value properties. The only shared state is three static arrays of
 * column names that select which columns are treated as XML, sorted or converted; SQL helpers
 * report failure as a returned message rather than an exception.
 */
using CMS.EventLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml.Linq;
using CMS.Base;
using CMS.CustomTables;
using CMS.DataEngine;
using CMS.DocumentEngine;
using CMS.FormEngine;
using CMS.Helpers;
using CMS.Membership;
using CMS.LicenseProvider;
using CMS.PortalEngine;

namespace VelbeTo.Core
{
    /// <summary>
    /// Stateless apart from the three column-name arrays below; every member is static, and
    /// ToDataSet is an extension method on IList&lt;T&gt;.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Columns whose values ColumnIsXml reports as XML; this set is wider than the sorting and
        /// conversion sets below.
        /// </summary>
        static string[] ColumnsNamesTableXML = new string[] {
            DataSnapshot.CUSTOMTABLE_ITEMDATA, DataSnapshot.CLASS_FORMDEFINITION, DataSnapshot.CLASS_LAYOUT, DataSnapshot.CLASS_LAYOUT_UPDATED,
            DataSnapshot.CLASS_PAGETEMPLATE_LAYOUT, DataSnapshot.CLASS_PAGETEMPLATE_CSS, DataSnapshot.CLASS_TRANSFORM_ASCX,
            DataSnapshot.CLASS_WEBPART_PROPERTIES, DataSnapshot.CLASS_PAGETEMPLATE_WEBPARTS
        };

        /// <summary>
        /// Gate for SortXmlNodes: columns not listed here keep their node order untouched.
        /// </summary>
        static string[] ColumnsNamesTableXMLForSorting = new string[] {
            DataSnapshot.CUSTOMTABLE_ITEMDATA, DataSnapshot.CLASS_FORMDEFINITION, DataSnapshot.CLASS_LAYOUT, DataSnapshot.CLASS_TRANSFORM_ASCX,
            DataSnapshot.CLASS_PAGETEMPLATE_LAYOUT, DataSnapshot.CLASS_PAGETEMPLATE_CSS
        };

        /// <summary>
        /// Columns ColumnXmlShouldBeConvertedToProperties accepts; only custom table item data is
        /// split into per-value properties.
        /// </summary>
        static string[] ColumnsNamesConvertedToProperties = new string[] {
            DataSnapshot.CUSTOMTABLE_ITEMDATA
        };

        /// <summary>
        /// Runs the SQL against the CMS connection and maps each row to a ChosenListItem; the query
        /// must return columns named Value and DisplayText, and a column named Category is read
        /// only when the result has more than two columns.
        /// </summary>
        public static List<ChosenListItem> GetListOfChosenListItem(string sql)
        {
            List<ChosenListItem> lst = new List<ChosenListItem>();
            using (SqlConnection conn = new SqlConnection(CMS.DataEngine.ConnectionHelper.ConnectionString))
            {
                conn.Open();
                using (SqlCommand com = new SqlCommand(sql, conn))
                {
                    using (SqlDataReader reader = com.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            ChosenListItem item = new ChosenListItem();
                            // Values are lower-cased, so callers must compare against lower-case
                            // values; display text keeps its case.
                            item.Value = reader["Value"].ToString().ToLower();
                            item.DisplayText = reader["DisplayText"].ToString();
                            if (reader.FieldCount > 2)
                            {
                                item.Category = reader["Category"].ToString();
                            }
                            lst.Add(item);
                        }
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// Returns an empty string on success or the exception message on any failure, so callers
        /// must check the text rather than catch.
        /// </summary>
        public static string ExecuteNonQuery(string sql)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(CMS.DataEngine.ConnectionHelper.ConnectionString))
                {
                    // The GO check comes before conn.Open because ExecuteBatchNonQuery opens the
                    // connection itself, and opening an already open connection throws; for
                    // example "CREATE ...\nGO\nINSERT ..." takes the batch path.
                    if (Regex.IsMatch(sql, BatchSeparatorPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    {
                        return ExecuteBatchNonQuery(sql, conn);
                    }

                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            } catch (Exception e)
            {
                return e.Message;
            }
            return string.Empty;
        }

        /// <summary>
        /// Multiline makes ^ and $ match per line, so only a line holding GO alone (with optional
        /// surrounding whitespace, any case) separates batches; GO inside other text does not.
        /// </summary>
        private const string BatchSeparatorPattern = @"^\s*GO\s*$";

        /// <summary>
        /// Runs each GO-separated batch on one command and the connection the caller supplies
        /// unopened; the first failing batch stops the rest, and its message is returned.
        /// </summary>
        private static string ExecuteBatchNonQuery(string sql, SqlConnection conn)
        {
            using (SqlCommand cmd = new SqlCommand(string.Empty, conn))
            {
                conn.Open();
                try
                {
                    // GO stands alone on its line (any line ending); each batch between two GO lines
                    // is run on its own.
                    foreach (string batch in Regex.Split(sql, BatchSeparatorPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    {
                        // Blank pieces, such as the text after a trailing GO, are skipped instead
                        // of being sent as empty commands.
                        if (!string.IsNullOrWhiteSpace(batch))
                        {
                            cmd.CommandText = batch;
                            cmd.ExecuteNonQuery();
                        }
                    }

                } catch (Exception e)
                {
                    return e.Message;
                } finally
                {
                    // Closes the connection whether the batches succeed or not; the using blocks
                    // in ExecuteNonQuery dispose it afterwards.
                    conn.Close();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Entry point by object type name: fills colsThatCanBeDiff with exact column names and
        /// colsThatCanBeDiffEndsWith with name suffixes, both meant for ColumnMustBeIdentical;
        /// resetLists starts both lists empty instead of adding to what the caller passed.
        /// </summary>
        public static void SetColumnsThatCanBeDifferent(CompareProfile profile, string objectType, ref List<string> colsThatCanBeDiff, ref List<string> colsThatCanBeDiffEndsWith, bool resetLists = false)
        {
            if (resetLists)
            {
                colsThatCanBeDiff = new List<string>();
                colsThatCanBeDiffEndsWith = new List<string>();
            }

            // These four kinds return with the lists as passed (or freshly emptied when resetLists
            // is set), so they get neither the default suffix list nor profile exclusions.
            if (objectType == StageForCompare.OB_WEBPARTS || objectType == StageForCompare.CMSFILE || objectType == StageForCompare.OB_METEFILES || objectType == StageForCompare.OB_WIDGETS)
            {
                return; // nothing special to process for these objects; they're straight forward without xml
            }

            // For a document type this adds the page type's own fields and rewrites objectType to
            // the generic document type, so the query below describes documents in general.
            SetColumnsThatcanBeDifferentForDocuments(profile, ref objectType, ref colsThatCanBeDiff, ref colsThatCanBeDiffEndsWith);

            // The query is built only to reach its TypeInfo; if reading the type info throws, the
            // overload still runs with null and then adds only the default suffix list.
            ObjectQuery oq = new ObjectQuery(objectType, true);
            if (oq != null)
            {
                try
                {
                    ObjectTypeInfo oti = oq.TypeInfo;
                    if (oti != null)
                    {
                        SetColumnsThatCanBeDifferent(profile, oti, ref colsThatCanBeDiff, ref colsThatCanBeDiffEndsWith);
                    }
                } catch (Exception)
                {
                    ObjectTypeInfo oti = null;
                    SetColumnsThatCanBeDifferent(profile, oti, ref colsThatCanBeDiff, ref colsThatCanBeDiffEndsWith);
                }
            }
        }

        /// <summary>
        /// Handles object types carrying the DataSnapshot.COM_DOCUMENT prefix: strips it, adds
        /// every field of that page type's class, recurses with the bare name and leaves objectType
        /// set to the generic document type.
        /// </summary>
        private static void SetColumnsThatcanBeDifferentForDocuments(CompareProfile profile, ref string objectType, ref List<string> colsThatCanBeDiff, ref List<string> colsThatCanBeDiffEndsWith)
        {
            if (objectType.StartsWith(DataSnapshot.COM_DOCUMENT))
            {
                // Replace removes every occurrence of the prefix, so the recursive call below no
                // longer starts with it and cannot re-enter this branch.
                string origObjectType = objectType.Replace(DataSnapshot.COM_DOCUMENT, string.Empty);
                LoadColumnsThatCanBeDifferentBasedOnObjectTypeName(origObjectType, ref colsThatCanBeDiff);
                // A failure while collecting the bare type's columns is logged with the list
                // counts and not rethrown, so the document comparison continues with whatever was
                // gathered.
                try
                {
                    SetColumnsThatCanBeDifferent(profile, origObjectType, ref colsThatCanBeDiff, ref colsThatCanBeDiffEndsWith);
                } catch (Exception e)
                {
                    LogException("SetColumnsThatCanBeDifferent", e, string.Format("Processing '{0}', colsThatCanBeDiff.Count is {1}, colsThatCanBeDiffEndsWith.Count is {2} and Sourcetype is {3}; therefore if you were expecting this to work please," +
                        " try converting this document type object {0} to a system table and resolve the resulting errors, then convert it back to a document object type.", origObjectType, colsThatCanBeDiff.Count, colsThatCanBeDiffEndsWith.Count, objectType));
                }
                objectType = ObjectType.CMS_DOCUMENT;
            }
        }

        /// <summary>
        /// Builds the column rules from type metadata, caching the per-type exact-name list; the
        /// exact list comes back lower-cased and deduplicated, while the suffix list is lower-cased
        /// at the end of every call.
        /// </summary>
        public static void SetColumnsThatCanBeDifferent(CompareProfile profile, ObjectTypeInfo objectTypeInfo, ref List<string> colsThatCanBeDiff, ref List<string> colsThatCanBeDiffEndsWith, bool resetLists = false)
        {
            if (resetLists)
            {
                colsThatCanBeDiff = new List<string>();
                colsThatCanBeDiffEndsWith = new List<string>();
            }
            // With null type info, the cache and profile sections are skipped and only the default
            // suffixes are added.
            string objType = string.Empty; // nothing set for CMSFile, TASKSFILE, METAFILE..
            if (objectTypeInfo != null)
            {
                // Lower-cased so it matches the object type constants below and the object type
                // part of profile pairs, which is also lower-cased.
                objType = objectTypeInfo.ObjectType.ToLower();
                // Kept before the cached section replaces colsThatCanBeDiff, so the caller's own
                // entries can be merged back after a cache hit.
                List<string> passedIn = colsThatCanBeDiff;
                // The key is built from the object type, and the list is cached for 30 minutes; a
                // hit skips the whole build below.
                using (var ch = new CachedSection<List<string>>(ref colsThatCanBeDiff, 30, true, null, "SetColumnsThatCanBeDifferent|" + objectTypeInfo.ObjectType))
                {
                    if (ch.LoadData) // aka UPDATE CACHE
                    {
                        // Both lists are rebuilt from scratch on a cache miss, so nothing the
                        // caller passed in enters the cache.
                        colsThatCanBeDiff = new List<string>();
                        colsThatCanBeDiffEndsWith = new List<string>();

                        // objType is already lower-cased here, so only a type whose lower-case
                        // form starts with the document prefix is treated as a page type.
                        SetColumnsThatcanBeDifferentForDocuments(profile, ref objType, ref colsThatCanBeDiff, ref colsThatCanBeDiffEndsWith);

                        LoadColumnsThatCanBeDifferentBasedOnObjectTypeName(objType, ref colsThatCanBeDiff);

                        // add the child dependency list to the list to compare
                        if (objectTypeInfo.ChildDependencyColumns != null)
                        {
                            // Dependency columns arrive as one semicolon-separated string; for
                            // example "ParentID;SiteID" adds two entries.
                            colsThatCanBeDiff.AddRange(objectTypeInfo.ChildDependencyColumns.Split(';'));
                        }
                        if (objectTypeInfo.IDColumn != null)
                        {
                            colsThatCanBeDiff.Add(objectTypeInfo.IDColumn);
                        }

                        if (objectTypeInfo.GUIDColumn != null)
                        {
                            colsThatCanBeDiff.Add(objectTypeInfo.GUIDColumn);
                        }

                        // Key, GUID and last-modified columns always differ between environments,
                        // so they never count as differences.
                        colsThatCanBeDiff.Add( CMS.DataEngine.TypeInfo.COLUMN_NAME_LAST_MODIFIED);
                        colsThatCanBeDiff.Add(DataSnapshot.CLASS_LAYOUT);
                        // Extra per-type columns; objType matches at most one branch, so each type
                        // adds only its own set.
                        if (objType == ObjectType.CMS_QUERY)
                        {
                            colsThatCanBeDiff.Add("QueryIsCustom");
                        }
                        else if (objType == ObjectType.CMS_PAGETEMPLATE)
                        {
                            colsThatCanBeDiff.Add("PageTemplateDevices");
                            colsThatCanBeDiff.Add("PageTemplateLibraries");
                            colsThatCanBeDiff.Add("PageTemplateAlwaysUpdateStylesheet");
                            colsThatCanBeDiff.Add("PageTemplateRequiresInit");
                            colsThatCanBeDiff.Add("PageTemplateInitializationScript");
                        }
                        else if (objType == ObjectType.CMS_WEBPART)
                        {
                            colsThatCanBeDiff.Add("WebPartLayoutCSS");
                        }
                        else if (objType == ObjectType.CMS_WEBPARTLAYOUT)
                        {
                            colsThatCanBeDiff.Add("WebPartLayoutDescription");
                        }
                        else if (objType == ObjectType.CMS_CSSSTYLESHEET)
                        {
                            colsThatCanBeDiff.Add("StylesheetDynamicCode");
                        }
                        else if (objType == ObjectType.CMS_USER)
                        {
                            colsThatCanBeDiff.Add("AccountLockDeadline");
                        }
                        else if (objType == ObjectType.CMS_WEBPARTCONTAINER)
                        {
                            colsThatCanBeDiff.Add("WebPartLayoutCSS");
                            colsThatCanBeDiff.Add("ContainerCSS");
                        }
                        else if (objType == ObjectType.CMS_TRANSFORMATION)
                        {
                            colsThatCanBeDiff.Add("TransformationLastModified");
                            colsThatCanBeDiff.Add("TransformationGUID");
                            colsThatCanBeDiff.Add("TransformationCSS");
                        }
                        else if (objType == ObjectType.CMS_ROLE)
                        {
                            colsThatCanBeDiff.Add("RoleGUID");
                        }
                        else if (objType == ObjectType.CMS_SCIMSERVICERESOURCEMAPPING)
                        {
                            colsThatCanBeDiff.Add("ScimServiceResourceMappingMetadata");
                        }
                        else if (objType == ObjectType.CMS_WEBFARMSERVER)
                        {
                            colsThatCanBeDiff.Add("ServerName");
                        }

                        // Example: ["NodeID", "nodeid", "NodeGUID"] becomes ["nodeid",
                        // "nodeguid"], since grouping on the lower-cased names keeps the first of
                        // each group.
                        ch.Data = colsThatCanBeDiff.ConvertAll(p => p.ToLower()).GroupBy(p => p).Select(p => p.First()).ToList(); // group by removes any duplicates
                    }

                    // colsThatCanBeDiff becomes a copy of the cached list with what the caller passed
                    // in (a page type's own fields), lower-cased; colsThatCanBeDiffEndsWith keeps
                    // what the caller passed in.
                    colsThatCanBeDiff = ch.Data.Union(passedIn.ConvertAll(p => p.ToLower())).ToList();
                }
            }

            // whatever is in this list is assumed to be "forgiveable" in most cases as it's related to dates so comparing dates is not something needed beyond create date possibly
            // date's overrule everything else unless we're talking create date.
            colsThatCanBeDiffEndsWith.AddRange(new string[] { "ModifiedWhen", "LastModified", "ModifiedOn", "LastActivity", "AccessValidTo",
                                    "LastSync", "LastValidated", "KeepPublishedVersionFor", "KeepUnpublishedDraftFor", "LastModifiedValue", "SentWhen", "SentWhenPlain", "SentWhenHTML", 
                                    "KeepRecycleBinFor", "LastModifiedOnAgentStart", "AccountLockDeadline", "AccountLockStatusChanged", "AccountLockedFailedLogin", "LastValidation",
                                    "StagingTaskID", "ScheduleInterval", "PageTemplateLibraries", "LayoutDevicesCss", "ClassIconNameLastModified"
            });

            // Lower-cased because ColumnMustBeIdentical compares suffixes with the lower-cased
            // column name.
            colsThatCanBeDiffEndsWith = colsThatCanBeDiffEndsWith.ConvertAll(p => p.ToLower());

            // Profile exclusions are applied outside the cache, so changing the profile takes
            // effect without waiting for the cached list to expire.
            if (objectTypeInfo != null && profile.UseColumnFilter && profile.ColumnExcludeList != null && profile.ColumnExcludeList.Count > 0) {
                // plain column names without an object type (dupes get filtered later)
                colsThatCanBeDiff.AddRange(profile.ColumnExcludeList.Where(p => !p.Contains(":")).Select(p => p.ToLower()));

                // pull out specific type/column name pairs
                List<string> objectAndColumnPairs = profile.ColumnExcludeList.Where(p => p.Contains(":")).ToList();

                if (objectTypeInfo != null && objectAndColumnPairs != null && objectAndColumnPairs.Count > 0)
                {
                    // Example: "CMS.User:UserPassword" splits into ("cms.user", "UserPassword"),
                    // and the column is added only when objType is "cms.user"; a part after a
                    // second colon is ignored.
                    var tupleList = objectAndColumnPairs.Select(p => p.Split(':')).Select(p => new Tuple<string, string>(p[0].ToLower(), p[1]));
                    if (tupleList != null)
                    {
                        // Columns added from the profile are lower-cased, as ColumnMustBeIdentical
                        // compares them with the lower-cased column name.
                        colsThatCanBeDiff.AddRange(tupleList.Where(p => p.Item1 == objType).Select(p => p.Item2.ToLower()));
                    }
                }
            }
        }

        /// <summary>
        /// Adds the name of every field in the class's form definition to colDiffs; when no class
        /// matches the name, nothing is added.
        /// </summary>
        private static void LoadColumnsThatCanBeDifferentBasedOnObjectTypeName(string objectType, ref List<string> colDiffs)
        {
            DataClassInfo dci = DataClassInfoProvider.GetDataClassInfo(objectType);
            if (dci != null)
            {
                FormInfo fi = new FormInfo(dci.ClassFormDefinition);
                if (fi != null)
                {
                    var columDefs = fi.GetFields(true, true, true, true, true);
                    if (columDefs != null && columDefs.Count > 0)
                    {
                        colDiffs.AddRange(columDefs.Select(p => p.Name));
                    }
                    List<CMS.FormEngine.FormFieldInfo> fieldList = fi.GetFields(true, true, true, false, true);
                }
            }
        }

        /// <summary>
        /// Looks up a code-replacement rule for a column, first one set for this exact object type
        /// and column, then any rule for the column alone; on a match the text is passed through
        /// that rule's GetCodeById and ChangesMade is true.
        /// </summary>
        public static string SetReplacements(List<ObjectCodeLookupInfo> colsThatNeedToBeReplacedWithCodes, string objectType, string col, string text, out bool ChangesMade)
        {
            // look at custom searches first
            var match = colsThatNeedToBeReplacedWithCodes.FirstOrDefault(p => p.ColumnName == col && p.ObjectTypeMatch == objectType);
            if (match == null)
            {
                // last resort, use first match for only column name as a manually specified thing for this object does not exist
                match = colsThatNeedToBeReplacedWithCodes.FirstOrDefault(p => p.ColumnName == col);
            }

            if (match != null)
            {
                // Text is returned unchanged when no rule matches, so ChangesMade is the only way
                // a caller can tell whether a replacement was applied.
                text = match.GetCodeById(text);
                ChangesMade = true;
            }
            else
            {
                ChangesMade = false;
            }
            return text;
        }

        /// <summary>
        /// Returns false when the column is allowed to differ, either by exact lower-case name or
        /// by lower-case suffix; for example "DocumentModifiedWhen" ends with "modifiedwhen" and so
        /// returns false.
        /// </summary>
        public static bool ColumnMustBeIdentical(string column, List<string> FullColumnNamesThatCanBeDifferent, List<string> EndsWithColumnNamesThatCanBeDifferent)
        {
            // Contains is case-sensitive, so this relies on the full-name list already being
            // lower-case, as SetColumnsThatCanBeDifferent leaves it.
            if (FullColumnNamesThatCanBeDifferent.Contains(column.ToLower()))
            {
                return false;
            }

            foreach (string endswithcol in EndsWithColumnNamesThatCanBeDifferent)
            {
                if (column.ToLower().EndsWith(endswithcol))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Convert an XML to Key Value Pair Properties which can be stored on each object to the Key,Value SQL database table
        /// This will isolate the difference at the property/child node level rather than the entire column for an object type.
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <returns></returns>
        public static List<KeyValuePair<string, string>> ConvertXmlIntoProperties(string columnName, string xmlNode, CompareProfile profile)
        {
            // Cleaning first sorts value nodes by language, so the property list comes out in a
            // stable order for equal content.
            xmlNode = CleanUpXml(columnName, xmlNode);
            XDocument document = XDocument.Parse(xmlNode);
            List<KeyValuePair<string, string>> storeProperties = new List<KeyValuePair<string, string>>();
            // Only custom table item data is broken into properties; every other column gets one
            // placeholder property named after it.
            if (columnName == DataSnapshot.CUSTOMTABLE_ITEMDATA)
            {
                // we need to examine the inside contents, which is formatted based on what we want
                IEnumerable<XElement> formInfos = document.Root.Elements("form-info");
                // The attribute objects are joined as text, and the regex below takes each run of
                // characters between double quotes and joins the runs with semicolons.
                string allForms = string.Join(string.Empty, formInfos.Attributes("object-type"));
                storeProperties.Add(FormatXmlIntoKeyValue("FormObjectsThatExistAsFormInfoNodes", ConvertRegexMatchesToString(@"[^""]+", allForms, ";")));
                foreach (XElement formInfo in formInfos)
                {
                    // A form-info without object-type throws a NullReferenceException out of the
                    // method, as do the field reads below, because these reads sit outside any
                    // try.
                    string formObjType = formInfo.Attribute("object-type").Value;
                    int formFieldInfos = formInfo.Elements("form-field-info").Count();
                    // collapse rows into a temp value string which can make a property value
                    IEnumerable<XElement> fields = formInfo.Elements("form-field-info");
                    string allFieldsJoined = string.Empty;
                    foreach (XElement colInfo in fields)
                    {
                        string fieldName = colInfo.Attribute("object-property").Value;
                        string isLookup = colInfo.Attribute("is-lookup").Value;
                        string propertyValue = string.Empty;
                        // Builds one summary line per field; for example is-lookup "false" and
                        // field "Title" with xpath "x" give "false<|>Title<x>".
                        allFieldsJoined += isLookup + "<|>"+ fieldName;
                        IEnumerable<XElement> values = colInfo.Elements("value");

                        try
                        {
                            // When no value's first attribute is "@xpath", SingleOrDefault returns
                            // null, the Value read throws and the catch leaves the xpath part
                            // empty.
                            propertyValue = values.SingleOrDefault(p => p.FirstAttribute.Value == "@xpath").Value.ToString();
                            if (!string.IsNullOrWhiteSpace(propertyValue))
                            {
                                propertyValue = "<" + propertyValue + ">";
                                allFieldsJoined += propertyValue;
                            }
                        } catch (Exception)
                        {
                            propertyValue = string.Empty;
                        }

                        foreach (XElement valueNode in values)
                        {
                            try
                            {
                                // A value without a lang attribute throws here; the inner catch
                                // writes the message to the console and skips only that value.
                                string lang = valueNode.Attribute("lang").Value;
                                string formLanguage = string.Empty;
                                if (valueNode.Attribute("lang-upper") != null)
                                {
                                    formLanguage = valueNode.Attribute("lang-upper").Value;
                                    // Only the exact text "true" adds the "_True" prefix to the
                                    // stored value; any other lang-upper value adds nothing.
                                    if (formLanguage == "true")
                                    {
                                        formLanguage = "_True";
                                    }
                                    else
                                    {
                                        formLanguage = string.Empty;
                                    }
                                }

                                string colValue = valueNode.Value;
                                // Normalizing before the empty check means a value holding only
                                // whitespace or newlines is dropped.
                                if (profile.IgnoreNewLineDifferences)
                                {
                                    colValue = StandardizeNewLines(colValue);
                                }

                                if (profile.TrimValues)
                                {
                                    colValue = TrimAllWhitespace(colValue);
                                }

                                if ((!string.IsNullOrWhiteSpace(colValue)))
                                {
                                    // don't allow empty strings since we don't really want to maintain that as a property to compare... 
                                    string propName = string.Format(DataSnapshot.COLOBJPROPERTYFORMAT, formObjType, fieldName, lang, propertyValue);
                                    storeProperties.Add(FormatXmlIntoKeyValue(propName, string.Format("{0}{1}", formLanguage, colValue)));
                                }
                            } catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                            }
                        }
                        // Each field ends its summary line with CRLF; the final one is removed by
                        // TrimEnd when the list is stored.
                        allFieldsJoined += "\r\n";

                    }

                    // form names (only this form's earlier list is replaced; other forms keep theirs)
                    storeProperties.RemoveAll(p => p.Key == string.Format("{0}." + DataSnapshot.OBJPROPERTYNAMEFORMFIELDS, formObjType));

                    // form names (not value, but rather the values in this form and their object-property names - above values are individual entries but this is simply listing what the object properties are in this form)...
                    storeProperties.Add(FormatXmlIntoKeyValue(string.Format("{0}." + DataSnapshot.OBJPROPERTYNAMEFORMFIELDS, formObjType), allFieldsJoined.TrimEnd()));
                }

                return storeProperties;
            }
            // The value holds only the column name passed through
            // DataSnapshot.XMLPATHSPECIALFORMAT, not any XML content.
            storeProperties.Add(FormatXmlIntoKeyValue("TmpForXmlNotConvertableToProperties", string.Format(DataSnapshot.XMLPATHSPECIALFORMAT, columnName)));

            return storeProperties;
        }

        /// <summary>
        /// Returns every regex match, trimmed of whitespace and surrounding double quotes, joined
        /// with the delimiter; no match yields an empty string.
        /// </summary>
        private static string ConvertRegexMatchesToString(string pattern, string xmlText, string delimiter = "\r\n")
        {
            IEnumerable<string> matches = Regex.Matches(xmlText, pattern).Cast<Match>().Select(p => p.Value.Trim().Trim('\"'));
            return string.Join(delimiter, matches);
        }

        /// <summary>
        /// Never throws: malformed JSON is logged and a default CompareProfile is returned instead.
        /// </summary>
        public static CompareProfile GetCompareProfileFromJson(string Json)
        {
            try
            {
                // The length limit is raised to Int32.MaxValue so a large profile is not rejected
                // for size.
                var ser = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue };
                return ser.Deserialize<CompareProfile>(Json);
            }
            catch (Exception ex)
            {
                LogException("GetCompareProfileFromJson", ex, "Json loading failed, using default compare profile...");
                return new CompareProfile();
            }
        }

        /// <summary>
        /// Writes to the CMS event log under the source "VelbeToCore" with the given code and
        /// optional extra message.
        /// </summary>
        public static void LogException(string code, Exception ex, string additionalMessage = null)
        {
            EventLogProvider.LogException("VelbeToCore", code, ex, 0, additionalMessage, true);
        }

        #region Private Helpers
        /// <summary>
        /// Format a tuple into a key,value pair quickly
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static KeyValuePair<string, string> FormatXmlIntoKeyValue(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }

        /// <summary>
        /// Is a column storing an XML object, this is site specific since the column name might exist with a different type struct
        /// and we don't want to falsely trigger a form XML compare when only one column name out of many might be in the list.
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static bool ColumnIsXml(string columnName)
        {
            // Exact, case-sensitive match against ColumnsNamesTableXML.
            return ColumnsNamesTableXML.Contains(columnName);
        }

        public static bool ColumnXmlShouldBeConvertedToProperties(string columnName)
        {
            // Exact, case-sensitive match against ColumnsNamesConvertedToProperties.
            return ColumnsNamesConvertedToProperties.Contains(columnName);
        }

        /// <summary>
        /// Remove language properties from a column which may throw off the whole XML (and break things)
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string CleanUpXml(string columnName, string text)
        {
            // The placeholder swap lets XDocument.Parse accept the text, since an element name
            // cannot start with "[".
            if (columnName == DataSnapshot.CLASS_FORMDEFINITION) // Custom form fields contain <@xpath>[ALT: field name]</@xpath>, this is a bad column name and will always cause issues
            {
                text = text.Replace("<[ALT: ", "**MACRO_START**");
                text = text.Replace("]</@xpath>", "**MACRO_END**");
            }

            // Parsing and printing through XDocument reformats the text with standard indentation,
            // so two values differing only in node order or layout end up as the same string.
            XDocument doc = XDocument.Parse(text);
            SortXmlNodes(columnName, doc.Root);
            text = doc.ToString();
            // Attribute order is normalized only for these three columns; the others keep the
            // attribute order they were stored with.
            if (columnName == DataSnapshot.CLASS_LAYOUT_UPDATED || columnName == DataSnapshot.CLASS_TRANSFORM_ASCX || columnName == DataSnapshot.CLASS_PAGETEMPLATE_CSS)
            {
                text = SortXmlAttributes(text);
            }

            // Restores the placeholders after sorting so the returned text keeps its original
            // macro markup.
            if (columnName == DataSnapshot.CLASS_FORMDEFINITION) // Custom form fields contain <@xpath>[ALT: field name]</@xpath>, this is a bad column name and will always cause issues
            {
                text = text.Replace("**MACRO_START**", "<[ALT: ");
                text = text.Replace("**MACRO_END**", "]</@xpath>");
            }
            return text;
        }

        /// <summary>
        /// Same node sorting as CleanUpXml, without the macro placeholders or attribute sorting, so
        /// form-definition text with the placeholder markup fails to parse here.
        /// </summary>
        public static string SortXml(string columnName, string text)
        {
            XDocument doc = XDocument.Parse(text);
            SortXmlNodes(columnName, doc.Root);
            return doc.ToString();
        }

        /// <summary>
        /// Removes every attribute from each element and re-adds them sorted by local name, so for
        /// example b="1" a="2" becomes a="2" b="1".
        /// </summary>
        private static string SortXmlAttributes(string columnXml)
        {
            XDocument doc = XDocument.Parse(columnXml);
            foreach (XElement element in doc.Descendants())
            {
                var attributes = element.Attributes().ToList();
                // Detaching first is needed because XElement.Add appends, and adding attributes
                // that still exist on the element would not reorder them.
                attributes.Remove();
                attributes.Sort((x, y) => x.Name.LocalName.CompareTo(y.Name.LocalName));
                element.Add(attributes);
            }
            return doc.ToString();
        }

        /// <summary>
        /// Recursively reorders children for the listed columns; OrderBy is stable, so elements
        /// with equal keys keep their relative order, and elements missing the key attribute cast
        /// to null and sort first.
        /// </summary>
        private static void SortXmlNodes(string columnName, XElement parentElement)
        {
            if (!ColumnsNamesTableXMLForSorting.Contains(columnName))
            {
                return;
            }

            if (columnName == DataSnapshot.CUSTOMTABLE_ITEMDATA && (parentElement.Name == "form-field-info" || parentElement.Name == "FormInfo"))
            {
                // ReplaceNodes keeps only the selected "value" elements, so other child nodes of
                // these elements are dropped from the result.
                parentElement.ReplaceNodes(parentElement.Elements("value").OrderBy(e => (string)e.Attribute("lang")));
            }
            else if (columnName == DataSnapshot.CLASS_LAYOUT && parentElement.Name == "cms-layout")
            {
                // Likewise only layout-widget children remain under cms-layout after this
                // reordering.
                parentElement.ReplaceNodes(parentElement.Elements("layout-widget").OrderBy(e => (string)e.Attribute("lang")));
            }
            else if ((columnName == DataSnapshot.CLASS_TRANSFORM_ASCX || columnName == DataSnapshot.CLASS_PAGETEMPLATE_CSS) && parentElement.Name == "datasources")
            {
                parentElement.ReplaceNodes(parentElement.Elements().OrderBy(e => (string)e.Attribute("id")));
            }
            else if (columnName == DataSnapshot.CLASS_PAGETEMPLATE_LAYOUT && parentElement.Name == "cms-pageLayout")
            {
                parentElement.ReplaceNodes(parentElement.Elements().OrderBy(e => (string)e.Attribute("object-type")));
            }
            else if (columnName == DataSnapshot.CLASS_FORMDEFINITION && parentElement.Name == "system-table")
            {
                parentElement.ReplaceNodes(parentElement.Elements().OrderBy(e => (string)e.Attribute("lang")));
            }
            else if (columnName == DataSnapshot.CLASS_TRANSFORM_ASCX || columnName == DataSnapshot.CLASS_PAGETEMPLATE_CSS)
            {
                if (parentElement.Name == "local-alias" || parentElement.Name == "FormInfo")
                {
                    // Sorts children by element name only; elements with the same name keep their
                    // order.
                    parentElement.ReplaceNodes(parentElement.Elements().OrderBy(e => e.Name.ToString())); // "field" is the parent element but unique to local-alias, so if we order by name, we should have the same element list
                }
            }

            // Recursion runs after the reordering above, so it walks the new children of this
            // element.
            foreach (var tableColumn in parentElement.Elements())
            {
                SortXmlNodes(columnName, tableColumn);
            }
        }

        /// <summary>
        /// Removes leading and trailing whitespace, including CR and LF; inner line breaks stay.
        /// </summary>
        public static string TrimAllWhitespace(string text)
        {
            return text.Trim().TrimEnd(new char[] { '\r', '\n' }).TrimStart(new char[] { '\r', '\n' });
        }

        public static string StandardizeNewLines(string text)
        {
            // Real CR/LF pairs, lone CRs and LFs, escaped "\r\n" text and double-escaped text all
            // become one newline form, so the same content stored with different escaping compares
            // equal.
            text = Regex.Replace(text, @"\r\n|\r|\n", Environment.NewLine);
            // The later patterns turn the text sequences \r\n and \r (escaped once, then escaped
            // twice) into real newlines; an escaped \n on its own is left as text.
            text = Regex.Replace(text, @"\\r\\n|\\r", Environment.NewLine);
            text = Regex.Replace(text, @"\\\\r\\\\n|\\\\r", Environment.NewLine);
            // The last step writes Environment.NewLine back out as CRLF.
            return Regex.Replace(text, Environment.NewLine, "\r\n");
        }

        /// <summary>
        /// Builds a DataSet with one table holding a column per public property of T and a row per
        /// list item; nullable property types become their underlying type and null values become
        /// DBNull.
        /// </summary>
        public static DataSet ToDataSet<T>(this IList<T> list)
        {
            Type elementType = typeof(T);
            DataSet ds = new DataSet();

            DataTable t = new DataTable();
            ds.Tables.Add(t);

            //add a column to table for each public property on T
            foreach (var propInfo in elementType.GetProperties())
            {
                Type ColType = Nullable.GetUnderlyingType(propInfo.PropertyType) ?? propInfo.PropertyType;

                t.Columns.Add(propInfo.Name, ColType);
            }

            //go through each property on T and add each value to the table
            foreach (T item in list)
            {
                DataRow row = t.NewRow();

                foreach (var propInfo in elementType.GetProperties())
                {
                    row[propInfo.Name] = propInfo.GetValue(item, null) ?? DBNull.Value;
                }

                t.Rows.Add(row);
            }

            return ds;
        }

        /// <summary>
        /// The greedy pattern removes everything from the start of the text through the last
        /// matching security-parameter line ending in CRLF; if the marker is present but no line
        /// matches the full pattern, the text comes back unchanged.
        /// </summary>
        public static string StripMacroSecuritySignature(string text)
        {
            string replacementText = string.Empty;
            if (text.Contains("MacroSecurity.AddSecurityParameters"))
            {
                return Regex.Replace(text, @"[\w\W]+MacroSecurity.AddSecurityParameters\(""\);\r\n", replacementText);
            }

            return text;
        }

        /// <summary>
        /// Only text containing "&lt;clear /&gt;" is processed; each brace-wrapped add element or
        /// comment block found has any add element naming one of the listed keys followed by a
        /// quote replaced with "*****", then that block is swapped back into the text.
        /// </summary>
        public static string StripConnectionStringFromWebConfig(string text)
        {
            if (text.Contains("<clear />"))
            {
                string[] replaceList = new string[] { "DBServer", "DBUsername", "DBPassword", "DBName", "DBType", "Provider"};
                RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace;
                foreach (var match in Regex.Matches(text, @"{\s*((<add(.+?)(/>))|<!--(.+?)-->)\s*}", options))
                {
                    string origVal = match.ToString();
                    string val = origVal;
                    foreach (string r in replaceList)
                    {
                        val = Regex.Replace(val, "<[Aa]dd(.+?)"+r+"[\"].+?/>",  "*****", options);
                    }
                    text = text.Replace(origVal, val);
                }
                return text;
            }
            return text;
        }

        /// <summary>
        /// For a list of objects, find the common prefix between the first two and two of the last object names 
        /// We don't want to search the entire list because that might take too long... remember our goal is to find the common prefix of strings with at least four characters
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static string FindCommonPrefix(List<string> list)
        {
            // Needs at least five entries and a shared prefix of four or more characters;
            // otherwise the result is empty.
            if (list != null && list.Count >= 5)
            {
                string prefix = string.Empty;
                var objTypeShortest = list.OrderBy(p => p.Length).First();

                int lastLine = list.Count - 1;
                // Checks the first entry against the second and the third- and second-to-last
                // entries, up to the shortest entry's length; for example five names starting
                // "cms." and differing next give "cms.".
                for (int i = 0; i < objTypeShortest.Length; i++)
                {
                    if (list[0][i] != list[1][i] || list[0][i] != list[lastLine-2][i] || list[0][i] != list[lastLine-1][i])
                    {
                        break;
                    }
                    else
                    {
                        prefix += list[0][i];
                    }
                }

                if (prefix.Length >= 4)
                {
                    return prefix;
                }
            }

            return string.Empty;
        }

        public static string GetTemporaryDeployFolderName()
        {
            // The current local time in the culture's default format, with slashes, colons and
            // spaces turned into hyphens so it can serve as a folder name.
            return DateTime.Now.ToString().Replace('/','-').Replace(':', '-').Replace(' ', '-');
        }

        public static string GetTemporaryDeployPartialPath(string tempFolder = "")
        {
            if (string.IsNullOrEmpty(tempFolder))
            {
                tempFolder = GetTemporaryDeployFolderName();
            }
            // Gives an app-relative path under App_Data/_Staging; a new time-based folder name is
            // used when none is passed.
            return Path.Combine("~/App_Data/_Staging/", tempFolder);
        }

        public static string GetImageDataUrlFromLocal(string localPath)
        {
            ImageFormat fmt = null;
            // The extension becomes the MIME subtype: "jpg" is re-encoded as PNG with subtype png,
            // "jpe" and "jpeg" as JPEG, and any other extension keeps its name with the image
            // saved in its own raw format.
            string mime = Path.GetExtension(localPath).Replace(".", string.Empty).ToLower();
            switch(mime) {
                case "jpg":
                    mime = "png";
                    fmt = ImageFormat.Png;
                    break;
                case "jpe":
                case "jpeg":
                    mime = "jpeg";
                    fmt = ImageFormat.Jpeg;
                    break;
            }
            
            return "data:image/" + mime + ";base64," + ConvertLocalImageToBase64(localPath, fmt);
        }

        public static string ConvertFileToBase64(string filepath)
        {
            return Convert.ToBase64String(File.ReadAllBytes(filepath));
        }

        /// <summary>
        /// Decodes the base64 text and writes it to filepath, creating the folder if needed;
        /// returns an empty string on success or a message otherwise.
        /// </summary>
        public static string ConvertBase64ToFile(string base64, string filepath)
        {
            string destinationFolder = string.Empty;

            try
            {
                byte[] contents = Convert.FromBase64String(base64);

                destinationFolder = Path.GetDirectoryName(filepath);
                if (!Directory.Exists(destinationFolder))
                {
                    Directory.CreateDirectory(destinationFolder);
                }
                File.WriteAllBytes(filepath, contents);
            }
            catch (Exception ex)
            {
                // If decoding fails, destinationFolder is still empty, so the message names no
                // folder.
                return "Exception.  Cannot write to folder " + destinationFolder + "\r\n" + ex.Message;
            }
            return string.Empty;
        }

        /// <summary>
        /// Loads the image, saves it into memory in the given format (or its own format when none
        /// is given) and returns the bytes as base64; the using block releases the file that
        /// Image.FromFile holds open.
        /// </summary>
        private static string ConvertLocalImageToBase64(string imagePath, ImageFormat fmt = null)
        {
            using (Image image = Image.FromFile(imagePath))
            {
                using(MemoryStream m = new MemoryStream())
                {
                    if (fmt == null)
                    {
                        fmt = image.RawFormat;
                    }
                    image.Save(m, fmt);
                    return Convert.ToBase64String(m.ToArray());
                }
            }
        }

        /// <summary>
        /// Keeps the aspect ratio with the smaller of the two ratios; for example 800x600 into
        /// 400x400 uses 0.5 and gives 400x300, and a smaller image is enlarged.
        /// </summary>
        public static Image ScaleImage(Image image, int maxWidth, int maxHeight)
        {
            var ratioX = (double)maxWidth / image.Width;
            var ratioY = (double)maxHeight / image.Height;
            var ratio = Math.Min(ratioX, ratioY);

            var newWidth = (int)(image.Width * ratio);
            var newHeight = (int)(image.Height * ratio);

            var newImage = new Bitmap(newWidth, newHeight);

            using (var graphics = Graphics.FromImage(newImage))
            {
                graphics.DrawImage(image, 0, 0, newWidth, newHeight);
            }
            return newImage;
        }

        private static string ConvertImageURLToBase64(string url)
        {
            StringBuilder _sb = new StringBuilder();
            Byte[] _byte = GetImageFromWeb(url);
            _sb.Append(Convert.ToBase64String(_byte, 0, _byte.Length));
            return _sb.ToString();
        }

        /// <summary>
        /// Downloads exactly the response's ContentLength bytes; any exception, including an
        /// unknown length of -1 that ReadBytes rejects, makes the result null.
        /// </summary>
        private static byte[] GetImageFromWeb(string URL)
        {
            Stream stream = null;
            byte[] buf;
            try
            {
                WebProxy myProxy = new WebProxy();
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(URL);
                HttpWebResponse response = (HttpWebResponse)req.GetResponse();
                stream = response.GetResponseStream();

                using (BinaryReader br = new BinaryReader(stream))
                {
                    int len = (int)(response.ContentLength);
                    buf = br.ReadBytes(len);
                    br.Close();
                }

                stream.Close();
                response.Close();
            }
            catch (Exception)
            {
                buf = null;
            }

            return (buf);
        }

        /// <summary>
        /// Turns an array of dictionaries into an ExpandoObject with one dynamic member per "Key",
        /// holding the matching "Value".
        /// </summary>
        public static object DynamicJsonToExpando(object[] objects)
        {
            dynamic expando = new ExpandoObject();
            IDictionary<string, object> eoColl = expando as IDictionary<string, object>;
            foreach (var obj in objects) {
                Dictionary<string, object> cur = obj as Dictionary<string, object>;

                // Each object must be a dictionary with "Key" and "Value" entries, as the serializer
                // writes them; a duplicate key overwrites the earlier value.
                eoColl[cur["Key"].ToString()] = cur["Value"];
            }
            return expando;
        }
        #endregion

        public static string GetRootApplicationUrl(HttpContext context)
        {
            // Reads the current request's URL to build the result.
            HttpRequest req = context.Request;
            // The absolute URI without its path: the scheme, host, port and any query string.
            return req.Url.GetLeftPart(UriPartial.Authority) + req.Url.Query;
        }

        public static string GetRootApplicationFolderPath(HttpContext context)
        {
            // Maps the application's virtual root to its physical folder on the server.
            return context.Server.MapPath("~/");
        }

        public static string UrlCleanupForComparison(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }
            url = Regex.Replace(url, @"www[.]?([a-zA-Z0-9-]+)\.(com|net|gov|org|edu)[/]?(?![a-z])", string.Empty);
            return url.Trim().ToLower().Replace("http://", string.Empty).Replace("https://", string.Empty).TrimStart(new char[] { 'w' }).TrimStart(new char[] { '.' }).TrimEnd(new char[] { '/' });
        }

        /// <summary>
        /// Joins two strings with the delimiter only when both are non-empty; for example " a " and
        /// "" with trimming give "a".
        /// </summary>
        public static string ConcatWithDelimiter(string stringOne, string stringTwo, string delimiter, bool trimValues = true)
        {
            if (trimValues)
            {
                stringOne = stringOne.Trim();
                stringTwo = stringTwo.Trim();
            }

            if (string.IsNullOrEmpty(stringOne) && string.IsNullOrEmpty(stringTwo))
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(stringOne) == false && string.IsNullOrEmpty(stringTwo) == false)
            {
                return stringOne + delimiter + stringTwo;
            }
            else if (string.IsNullOrEmpty(stringOne) == false)
            {
                return stringOne;
            }
            return stringTwo;
        }

        /// <summary>
        /// Copies all folders and files below one folder into another, overwriting files with the same name.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static bool CopyDirectory(string from, string to)
        {
            try
            {
                foreach (string dirPath in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                {
                    // Replace swaps every occurrence of the source path in the name, which maps
                    // each subfolder to its place under the target.
                    CMS.IO.Directory.CreateDirectory(dirPath.Replace(from, to));
                }

                //Copy all the files & Replaces any files with the same name
                foreach (string newPath in Directory.GetFiles(from, "*.*", SearchOption.AllDirectories))
                {
                    // The third argument true overwrites existing files.
                    CMS.IO.File.Copy(newPath, newPath.Replace(from, to), true);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public static bool IsJson(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
            {
                return false;
            }
            // Only a JSON object or array that parses counts.
            data = data.Trim();
            // A quick shape check avoids calling the parser on plain text; for example "42"
            // returns false here.
            if (!(data.StartsWith("{") && data.EndsWith("}")) && !(data.StartsWith("[") && data.EndsWith("]")))
            {
                return false;
            }
            try
            {
                // Invalid JSON shows up as an ArgumentException and returns false; other exception
                // types are not caught here.
                new System.Web.Script.Serialization.JavaScriptSerializer { MaxJsonLength = int.MaxValue }.DeserializeObject(data);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
