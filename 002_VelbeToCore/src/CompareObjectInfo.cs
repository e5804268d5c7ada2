using CMS;
using CMS.CustomTables;
using CMS.DataEngine;
using CMS.DocumentEngine;
using CMS.FormEngine;
using CMS.Helpers;
using CMS.Membership;
using CMS.PortalEngine;
using CMS.SiteProvider;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using VelbeTo.Core.Utilities;
using static VelbeTo.Core.KenticoVersionHelper;

namespace VelbeTo.Core
{
    /// <summary>
    /// Stores metadata and translation data about an object in Kentico.
    /// </summary>
    public class CompareObjectInfo
    {
        #region "Constructors"

        /// <summary>
        /// Constructs a new instance of the CompareObjectInfo class.
        /// </summary>
        public CompareObjectInfo() { }

        /// <summary>
        /// Constructs a new instance of the CompareObjectInfo class.
        /// </summary>
        public CompareObjectInfo(dynamic objectInfo, CompareProfile profile, List<ObjectCodeLookupInfo> codeList, bool loadFullText = false, string codeFieldName = "", bool loadMustBeIdenticalText = false)
        {
            this._bizObject = objectInfo;

            // extract object fields from object
            if ( objectInfo != null )
            {
                string objectType = objectInfo.Generalized.TypeInfo.ObjectType;

                // The ID is parsed for both users and ACLs, but only users are reloaded. The full
                // user info brings the security fields into the compared columns.
                if ( objectType == PredefinedObjectType.USER || objectType == "acl" )
                {
                    int userId = 0;

                    if ( int.TryParse(this.GetColumnValue(objectInfo.Generalized.TypeInfo.IDColumn).ToString(), out userId) )
                    {
                        if ( objectType == PredefinedObjectType.USER )
                        {
                            // get user object with security fields
                            this._bizObject = objectInfo = UserInfoProvider.GetFullUserInfo(userId);
                        }
                    }
                }
            }

            if ( objectInfo != null )
            {
                this._generalizedObject = objectInfo.Generalized;

                this.Type = this._generalizedObject.TypeInfo.ObjectType;
                this.Id = this.GetColumnStringValue(this._generalizedObject.TypeInfo.IDColumn, string.Empty).ToString();

                string siteCodeName = string.Empty;

                // "Transactional" counts as no site column here, the same as an empty name. The
                // getters below return their default for it.
                if ( !String.IsNullOrEmpty(this._generalizedObject.TypeInfo.SiteIDColumn) && this._generalizedObject.TypeInfo.SiteIDColumn != "Transactional")
                {
                    siteCodeName = this.GetColumnStringValue(this._generalizedObject.TypeInfo.SiteIDColumn, string.Empty).ToString();

                    if ( siteCodeName != string.Empty)
                    {

                        // adjust if custom logic by site was used
                        bool skipped = false;
                        // The site code name goes through the code list so that site-specific
                        // names map to the value shared across environments before KCID is built.
                        siteCodeName = Utils.SetReplacements(codeList, this.Type, "SITECODENAME", siteCodeName, out skipped);
                    }
                }

                // check to see if the object is a member of a site or not
                // global objects like users, and macromappings do not have a sitecodename
                if (!String.IsNullOrEmpty(codeFieldName) )
                {
                    if (codeFieldName.Contains("|"))
                    {
                        // combined column
                        this.Name = codeFieldName;

                        // replace core values first
                        bool coreReplace = false;

                        // When the object has no ID value, Id is rebuilt from the combined field
                        // names. For example, "A|B" becomes "A_B", and each field name is then
                        // replaced by its lower-cased value in the loop below.
                        if (this.Id == string.Empty)
                        {
                            coreReplace = true;
                            this.Id = codeFieldName.Replace("|", "_");
                        }

                        foreach (string fieldName in codeFieldName.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            // A field whose name ends in SITECODENAME falls back to the enum name
                            // as its default, so an unreadable site field still leaves a
                            // recognisable token instead of an empty one.
                            string fieldDefault = fieldName.EndsWith("SITECODENAME") ? ObjectCodeLookupInfo.CodeFieldEnum.SITECODENAME.ToString() : string.Empty;
                            string rawFieldValue = this.GetColumnStringValue(fieldName, fieldDefault).ToString();

                            if (coreReplace)
                            {
                                this.Id = this.Id.Replace(fieldName, rawFieldValue);
                            }

                            bool skipUnusedBool = false;

                            // Each field name is replaced in Name by its value after the code-list
                            // replacements. This masks values that belong to one environment, such
                            // as site code names.
                            this.Name = this.Name.Replace(fieldName, 
                                Utils.SetReplacements(
                                    codeList,
                                    this.Type,
                                    fieldName,
                                    rawFieldValue,
                                    out skipUnusedBool
                                )
                            );
                        }
                        
                        // replace final delineation
                        this.Name = this.Name.Replace("|", ".");

                        // replace remaining illegal characters
                        this.Name = Regex.Replace(this.Name, @"[^A-Za-z0-9_\.]", string.Empty);
                        // Every "__" is removed after the other cleanup, so a part that came out
                        // empty does not leave a double-underscore gap in the key.
                        this.Name = Regex.Replace(this.Name, @"__", string.Empty);

                        // set fullname to name as well
                        this.FullName = this.Name;
                    } else
                    {
                        // fetch custom field for code name
                        this.Name = this.GetColumnValue(codeFieldName).ToString();

                        // get full object name if it exists
                        this.FullName = this._generalizedObject.ObjectFullName ?? this.Name;
                    }
                } else
                {
                    // set code name based on the object's code name or guid column (if one exists - usually only in StringKeyTable objects)
                    if (!string.IsNullOrEmpty(this._generalizedObject.TypeInfo.CodeNameColumn) && this._generalizedObject.TypeInfo.CodeNameColumn != "Transactional")
                    {
                        this.Name = this.GetColumnValue(this._generalizedObject.TypeInfo.CodeNameColumn).ToString();
                    }
                    else if (!string.IsNullOrEmpty(this._generalizedObject.TypeInfo.GUIDColumn) && this._generalizedObject.TypeInfo.GUIDColumn != "Transactional")
                    {
                        this.Name = this.GetColumnValue(this._generalizedObject.TypeInfo.GUIDColumn).ToString();
                    }

                    // get full object name if it exists
                    this.FullName = this._generalizedObject.ObjectFullName ?? this.Name;
                }

                // get display column value
                this.Display = this.GetColumnValue(this._generalizedObject.DisplayNameColumn).ToString();

                // set as site code name combined with the type and object code name
                this.KCID = string.Format("{0}.{1}.{2}", this.Type, this.FullName, siteCodeName).ToLower();

                // set as type with object id
                this.TypeAndId = string.Format("{0}.{1}", this.Type, this.Id).ToLower();

                // if cloned object, try to get parent name
                try
                {
                    // Access goes through the dynamic binder. Object types that have no
                    // CloneParent member throw here, and the catch below absorbs that.
                    if ( objectInfo.CloneParent != null )
                    {
                        this.ParentName = objectInfo.CloneParent.GetStringValue(objectInfo.CloneParent.TypeInfo.CodeNameColumn, string.Empty);
                    }
                }
                catch(Exception ex)
                { 
                    // fail so slient. not all objects have clone parents
                    // and we are just being extra overzealous here trying to get the value,
                    // so no need to worry about it.
                }
                
                // retrieve timestamp value
                this.TimeStamp = objectInfo.GetDateTimeValue(this._generalizedObject.TypeInfo.TimeStampColumn, DateTime.MinValue);

                // retrieve Guid value if it exists
                if (this._generalizedObject.TypeInfo != null && this._generalizedObject.TypeInfo.GUIDColumn != null)
                {
                    dynamic tempGuid = this.GetColumnStringValue(this._generalizedObject.TypeInfo.GUIDColumn, string.Empty);

                    if (tempGuid != null)
                    {
                        this.Guid = tempGuid.ToString();
                    }
                }
            }

            // run procedure to generate outputs
            this.GenerateDifferenceInfo(profile, codeList, loadFullText, loadMustBeIdenticalText);

            // prevent memory issues on large datasets
            // if the full text is not explicitly being emitted
            if ( !loadFullText )
            {
                // clear out binding object storage
                this._bizObject = string.Empty;
            }
        }

        #endregion

        #region "Properties"

        private dynamic _bizObject = null;
        private GeneralizedInfo _generalizedObject = null;

        /// <summary>
        /// Returns the string value of a field in the underlying BizObject object.
        /// </summary>
        /// <param name="prop">The field name.</param>
        /// <param name="defaultValue">The value returned when the field cannot be read.</param>
        /// <returns>The value retrieved from the BizObject field, or the default value when the field cannot be read.</returns>
        private object GetColumnStringValue(string prop, string defaultValue = "")
        {
            // guard for empty case
            if ( this._bizObject == null || prop == null || prop == "Transactional" )
            {
                // Every unreadable case returns the caller's fallback, so callers can call
                // ToString without a null check.
                return defaultValue;
            }

            return this._bizObject.GetStringValue(prop, defaultValue);
        }

        /// <summary>
        /// Returns the value of a field in the underlying TranslatableObject object.
        /// </summary>
        /// <param name="prop">The field name.</param>
        /// <returns>The value retrieved from the TranslatableObject field. In any error, this value is empty.</returns>
        private object GetColumnValue(string prop)
        {
            // guard for empty case
            if (this._bizObject == null || prop == null || prop == "Transactional")
            {
                return string.Empty;
            }
            else
            {
                dynamic tempVal = this._bizObject.GetValue(prop);

                if (tempVal != null)
                {
                    // Values are always returned as strings, or empty for null, so a DBNull or a
                    // typed value compares by its text form.
                    return tempVal.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets or sets the site code name if applicable + the object code name for a given object (ex: root.subpath.tagname)
        /// </summary>
        public string KCID { get; set; }

        /// <summary>
        /// Gets or sets a combination of the object type, and the object's internal integer id
        /// </summary>
        public string TypeAndId { get; set; }

        /// <summary>
        /// Gets or sets the unique database id of the object.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the type of object.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the code name of the object.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the object's clone parent.
        /// </summary>
        public string ParentName { get; set; }

        /// <summary>
        /// Gets or sets the full code name of the object.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Gets or sets the display column value of the object.
        /// </summary>
        public string Display { get; set; }

        /// <summary>
        /// Gets or sets the guid of the object.
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// Gets or sets the last modified timestamp of the object.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the hash of the object.
        /// </summary>
        public string Hash { get; set; }

        /// <summary>
        /// Gets or sets the byte size of the object.
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Gets or sets the permission text of the object.
        /// </summary>
        private string _permissionText { get; set; }

        /// <summary>
        /// Gets the (optionally) translated list of the object's properties.
        /// </summary>
        public string FullText { get; set; }

        #endregion

        #region "Instantiation"

        /// <summary>
        /// Creates a new instance of the CompareObjectInfo class.
        /// </summary>
        /// <param name="objectInfo">The object to use as the source.</param>
        /// <param name="profile">The CompareProfile object configured with this instance.</param>
        /// <param name="codeList">The list of code lookups used for replacements.</param>
        /// <param name="loadFullText">Boolean value indicating whether or not the object should load full text of the object's properties.</param>
        /// <param name="codeFieldName">The optional field (or pipe-combined fields) used as the code name.</param>
        /// <returns>A new instance of the CompareObjectInfo class.</returns>
        public static CompareObjectInfo CreateInstance(dynamic objectInfo, CompareProfile profile, List<ObjectCodeLookupInfo> codeList, bool loadFullText = false, string codeFieldName = "")
        {
            CompareObjectInfo compareObject = new CompareObjectInfo(objectInfo, profile, codeList, loadFullText, codeFieldName);

            // The profile can reject an object based on its full text. In that case the caller
            // gets null, not an instance.
            if (CompareObjectInfoProvider.AbortInstanceCreationIfNeeded(profile, compareObject.FullText))
            {
                return null;
            }

            return compareObject;
        }

        #endregion

        #region "Protected Methods"

        /// <summary>
        /// Generates the object hash and text content containing the set of properties (in key-value pair format) of the object.
        /// </summary>
        /// <param name="profile">The CompareProfile object configured with this instance.</param>
        /// <param name="codeList">The list of code lookups used for replacements.</param>
        /// <param name="loadFullText">Boolean value indicating whether or not the object should load full text of the object's properties.</param>
        /// <param name="loadMustBeIdenticalText">Boolean value indicating whether or not the text of columns that must be identical should be kept.</param>
        private void GenerateDifferenceInfo(CompareProfile profile, List<ObjectCodeLookupInfo> codeList, bool loadFullText = false, bool loadMustBeIdenticalText = false)
        {
            StringBuilder sbUncloned = new StringBuilder(1024);
            StringBuilder sb = new StringBuilder(1024);

            if (this._generalizedObject != null && this._generalizedObject.ColumnNames != null)
            {
                // build list to determine if specific columns should ignore differences
                List<string> ignoreContent = new List<string>();
                List<string> requireIdentical = new List<string>();

                Utils.SetColumnsThatCanBeDifferent(profile, this._generalizedObject.TypeInfo, ref ignoreContent, ref requireIdentical, false);

                // Columns are sorted by name so the hashed text does not depend on the order in
                // which each environment returns its columns.
                foreach ( string columnName in this._generalizedObject.ColumnNames.OrderBy(x => x))
                {
                    // convert to string value
                    dynamic columnValue = this._bizObject.GetValue(columnName);
                    string tempContent = columnValue != null ? columnValue.ToString() : string.Empty;

                    // update content with site-specific defaults
                    tempContent = this.SetDefaultColumnValues(columnName, tempContent);

                    // only process if content exists
                    if (!String.IsNullOrEmpty(tempContent))
                    {
                        bool skipped = false;

                        // replace everything except the id column here
                        if (this._generalizedObject.TypeInfo.IDColumn != columnName)
                        {
                            // replace here
                            tempContent = Utils.SetReplacements(codeList, this.Type, columnName, tempContent, out skipped);
                        }

                        // process additional columns as need to return a standardized value
                        // for  contnet that should not be emitted
                        if ( !skipped )
                        {
                            tempContent = this.ProcessCmsClassColumn(columnName, tempContent);
                            tempContent = this.ProcessCmsScheduledTaskColumn(columnName, tempContent);
                            tempContent = this.ProcessPageTemplateColumn(columnName, tempContent);
                            tempContent = this.ProcessFormDefinitionColumn(columnName, tempContent);
                            tempContent = ProcessGenericColumn(profile, columnName, tempContent);
                        }

                        // create an output version of the column.
                        // the entire stream will skip output if this.FullText is null
                        if (loadFullText)
                        {
                            sb.AppendLine(string.Format("<b>{0}</b>: {1}", columnName, HTMLHelper.HTMLEncode(tempContent)));
                        }

                        // The hash text collects a column only when the request comes from the
                        // compare module or the caller asked for must-be-identical text, and only
                        // if the profile does not allow that column to differ. So ignorable
                        // columns never affect Hash.
                        if ( (profile.RequestFrom == CompareProfile.ToolkitModule.Compare | loadMustBeIdenticalText) && Utils.ColumnMustBeIdentical(columnName, ignoreContent, requireIdentical))
                        {
                            sbUncloned.AppendLine(string.Format("<b>{0}</b>: {1}", columnName, HTMLHelper.HTMLEncode(tempContent)));
                        }
                    }
                    else
                    {
                        // here, output is only desired for comparison so do not process when viewing
                        if (profile.RequestFrom == CompareProfile.ToolkitModule.Compare)
                        {
                            // create an output version of the column.
                            // the entire stream will skip output if this.FullText is null
                            if (loadFullText)
                            {
                                // Empty columns appear in the viewable text only for comparisons,
                                // and never in the hash text.
                                sb.AppendLine(string.Format("<b>{0}</b>: <span style='color: #999;'>object value is blank</span>", columnName));
                            }
                        }
                    }
                }

                // process child objects
                this.AddChildrenToOutput(profile, codeList, loadFullText, sbUncloned, sb);
                
                // FullText is set only when it was asked for. Otherwise it stays null.
                if (loadFullText)
                {
                    // generate full text value
                    this.FullText = "<table>" + sb.ToString() + "</table>";
                }

                // setup final results for output
                if (profile.RequestFrom == CompareProfile.ToolkitModule.Compare)
                {
                    // set hash and other output information using the uncloned results
                    this._permissionText = sbUncloned.ToString();
                    this.Size = this._permissionText.Length;
                    // In a comparison, Hash and Size come only from the must-be-identical text,
                    // not from the display text, so two environments match when those columns and
                    // the ACL child lines match.
                    this.Hash = CryptoHelper.GenerateHash(this._permissionText);

                    return;
                }

                // Must-be-identical mode keeps the text but sets neither Hash nor Size.
                if (loadMustBeIdenticalText)
                {
                    // keep the text of the columns that must be identical
                    this._permissionText = sbUncloned.ToString();

                    return;
                }

                // set size property from the full text, which is null when it was not asked for
                this.Size = this.FullText?.Length ?? 0;
            }
        }

        private void AddChildrenToOutput(CompareProfile profile, List<ObjectCodeLookupInfo> codeList, bool loadFullText, StringBuilder sbUncloned, StringBuilder sb)
        {
            // Only ACL objects have their children added to the output. Every other type is
            // compared on its own columns.
            if ( this.Type != "acl" )
            {
                return;
            }

            // configure ACL related data. not necessary to clone.
            this.ProcessAclChildren(profile, codeList, loadFullText, sbUncloned, sb);
        }
        
        private void ProcessAclChildren(CompareProfile profile, List<ObjectCodeLookupInfo> codeList, bool loadFullText, StringBuilder sbUncloned, StringBuilder sb)
        {
            if (this._generalizedObject.Children != null && this._generalizedObject.Children.Count > 0)
            {
                // there will be several types here but most will be differing acl item types
                foreach (InfoObjectCollection childCollection in this._generalizedObject.Children)
                {
                    // The child type name is lower-cased before the class lookup, and it is also
                    // used as the label on each output line.
                    string modifiedTypeName = ObjectTypeInfoHelper.GetName(childCollection.TypeInfo).ToLower();
                    DataClassInfo classInfo = DataClassInfoProvider.GetDataClassInfo(modifiedTypeName);
                    string itemCodeName = CompareObjectInfoProvider.GetCodeField(modifiedTypeName, classInfo);

                    // clean up some settings here to optimize the set being returned
                    foreach (BaseInfo child in childCollection)
                    {
                        // generate the object to itterate through
                        CompareObjectInfo coiChild = new CompareObjectInfo(child, profile, codeList, loadFullText, itemCodeName, true);

                        // always add the text to the uncloned output as this would include ACL permission types
                        sbUncloned.AppendLine(string.Format("<i>{0}| {1} | -- {2} -- | -- {3} -- </i>", modifiedTypeName, HTMLHelper.HTMLEncode(coiChild.FullName), "Just Shy Of Frightening", coiChild.Hash));
                    
                        // output this ACLItem
                        if (loadFullText)
                        {
                            sb.AppendLine(string.Format("<i>{0}| {1} | {2}</i>", modifiedTypeName, HTMLHelper.HTMLEncode(coiChild.FullName), Utilities.NodePermissionsUtility.ProcessAclItemText(coiChild._permissionText?.Trim())));
                        }
                    }
                }
            }
        }

        private string SetDefaultColumnValues(string columnName, string tempContent)
        {
            // set document pagetitle to blank if null
            if (string.IsNullOrEmpty(tempContent))
            {
                if (columnName == "DocumentPageTitle" || columnName == "ACLGUID")
                {
                    // The trailing space is part of the marker value that is hashed. Changing it
                    // changes every hash that contains a blank page title or ACL GUID.
                    return "-- blank -- ";
                }
            } else
            {
                // A starting alias path of "/" counts as empty, so it matches an ACL with no path
                // and the column is then left out.
                if (columnName == "ACLUSERSTARTINGALIASPATH" && tempContent == "/")
                {
                    tempContent = string.Empty;
                }
            }

            return tempContent;
        }

        /// <summary>
        /// Post processes generic column values based on configured settings.
        /// </summary>
        /// <param name="profile">The CompareProfile object configured with this instance.</param>
        /// <param name="columnName">The database name of the column being processed.</param>
        /// <param name="columnValue">The existing value being processed.</param>
        /// <returns>A string with the post-processed values.</returns>
        private static string ProcessGenericColumn(CompareProfile profile, string columnName, string columnValue)
        {
            // The normalisers run in a fixed order: signature stripping, then newlines, then
            // trimming, and then the XML rules below. The XML string matches depend on the earlier
            // steps.
            if (profile.IgnoreMacroSecuritySignature)
            {
                columnValue = Utils.StripMacroSecuritySignature(columnValue);
            }

            if (profile.IgnoreNewLineDifferences)
            {
                columnValue = Utils.StandardizeNewLines(columnValue);
            }

            if (profile.TrimValues)
            {
                columnValue = Utils.TrimAllWhitespace(columnValue);
            }

            
            // check to see if this value contains an xml payload
            if ( columnValue.Contains("<?xml"))
            {

                if (Utils.ColumnIsXml(columnName))
                {
                    // perform generic wash first
                    columnValue = Utils.CleanUpXml(columnName, columnValue);
                }

                if (profile.IgnoreWebPartPropertyIsMacroAttribute && columnName == "PageTemplateWebParts")
                {
                    columnValue = columnValue.Replace("<WPM ismacro=\"true\">", string.Empty).Replace("<WPM ismacro=\"false\">", string.Empty);
                }

                if (profile.IgnoreRefTypeRequired)
                {
                    columnValue = columnValue.Replace("<reftyperequired>False</reftyperequired>", string.Empty);
                }

                if (profile.IgnoreFieldTypeCustomUserControl)
                {
                    columnValue = columnValue.Replace("<persistent><![CDATA[True]]></persistent>", string.Empty);
                }
            }

            return columnValue;
        }

        /// <summary>
        /// Returns the form definition column value unchanged.
        /// </summary>
        private string ProcessFormDefinitionColumn(string columnName, string columnValue)
        {
            return columnValue;
        }


        /// <summary>
        /// Standardizes CMS_Class class's contact, ClassXmlSchema and ClassFormDefinition fields.
        /// </summary>
        private string ProcessCmsClassColumn(string columnName, string columnValue)
        {
            // as this setting (ClassIsCoupledClass) does not show
            // up in the object layout at this time, we are removing it here
            if ( this.Type != "cms.documenttype" )
            {
                return columnValue;
            }

            try
            {
                // ClassIsCoupledClass is read through the binder. If it is missing or not a
                // boolean, the throw is caught and the value stays unchanged.
                if (!this._bizObject.GetValue("ClassIsCoupledClass"))
                {
                    if (columnName == "ClassContactFieldDependsOn" || columnName == "ClassContactMapping" || columnName == "ClassFormDefinition")
                    {
                        // override column value
                        columnValue = "#_#";
                    }
                }
            }
            catch(Exception ex)
            {
                // fail silently
            }
            

            if (!string.IsNullOrEmpty(columnValue))
            {
                if (columnName == "ClassXmlSchema")
                {
                    // The schema is regenerated from the class definition rather than the stored
                    // text, so differences in formatting alone disappear.
                    columnValue = DataClassInfoProvider.GetDataClassInfo(this._generalizedObject.TypeInfo.ObjectClassName).GetClassXmlSchema();
                }
                else if (columnName == "ClassFormDefinition" && columnValue.StartsWith("<?xml"))
                {
                    // The form definition is round-tripped through FormInfo to standardise its XML
                    // layout.
                    columnValue = new FormInfo(columnValue).GetXmlDefinition();
                }
            }

            return columnValue;
        }

        /// <summary>
        /// Zeroes out CMS_ScheduledTask class's TaskData interval.
        /// </summary>
        private string ProcessCmsScheduledTaskColumn(string columnName, string columnValue)
        {
            if (this.Type != "cms.scheduledtask")
            {
                return columnValue;
            }

            if (columnName == "TaskData")
            {
                // remove data interval
                string[] taskDataArr = (columnValue).Split(';');
                // The second ';' segment of TaskData is replaced by a constant, so tasks that
                // differ only in that segment hash the same. Every occurrence of that text in the
                // value is replaced, not just that one position. A value with no such segment, or
                // an empty one, stays as it is.
                return taskDataArr.Length > 1 && taskDataArr[1] != string.Empty ? columnValue.Replace(taskDataArr[1], "0000000000000") : columnValue;
            }

            return columnValue;
        }

        /// <summary>
        /// Replaces CMS_PageTemplate class's web parts field with the template's zones xml.
        /// </summary>
        private string ProcessPageTemplateColumn(string columnName, string columnValue)
        {
            if (this.Type != "cms.pagetemplate")
            {
                return columnValue;
            }

            if (columnName == "PageTemplateWebParts")
            {
                try
                {

                    // The template is looked up by Name, so this assumes Name holds the template
                    // code name. When the lookup fails, the raw column value is kept.
                    PageTemplateInfo tempInfo = PageTemplateInfoProvider.GetPageTemplateInfo(this.Name);

                    // The zones XML from the template instance replaces the stored web-part XML.
                    return tempInfo.TemplateInstance.GetZonesXML();
                }
                catch(Exception ex)
                {
                    // just fail silently
                }
            }

            return columnValue;
        }

        #endregion

        public string ToHtmlTableRow()
        {
            // Double quotes in the permission text become single quotes before encoding, so the
            // attribute stays inside its quotes.
            return string.Format("<tr type=\"{0}\" name=\"{1}\" display=\"{2}\" guid=\"{3}\" timestamp=\"{4}\" size=\"{5}\" hash=\"{6}\" fulltext=\"{7}\"></tr>", HTMLHelper.HTMLEncode(this.Type), HTMLHelper.HTMLEncode(this.FullName), HTMLHelper.HTMLEncode(this.Display), HTMLHelper.HTMLEncode(this.Guid), this.TimeStamp, this.Size, HTMLHelper.HTMLEncode(this.Hash), HTMLHelper.HTMLEncode(this._permissionText.Replace('"', '\'')));
        }

        public string ToHtmlOutput()
        {
            // This variant always writes an empty fulltext attribute.
            return string.Format("<div type=\"{0}\" name=\"{1}\" display=\"{2}\" guid=\"{3}\" timestamp=\"{4}\" size=\"{5}\" hash=\"{6}\" fulltext=\"\"></div>", HTMLHelper.HTMLEncode(this.Type), HTMLHelper.HTMLEncode(this.FullName), HTMLHelper.HTMLEncode(this.Display), HTMLHelper.HTMLEncode(this.Guid), this.TimeStamp, this.Size, HTMLHelper.HTMLEncode(this.Hash));
        }
    }
}
