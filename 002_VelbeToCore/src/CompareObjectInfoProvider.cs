/*
 * Gathers everything one site can compare against another and wraps each item as a
 * CompareObjectInfo or one of its file or database subclasses. The sources are pages, custom table
 * rows, business objects of every data class, files under the application root and user-defined
 * SQL Server objects. GetCompareObjects drives the full scan. It builds the code lookup list once
 * through GetIdCodeLookup and merges the fixed list from GetListOfExcludedObjectType with the
 * profile's exclusion flags. It then visits each source in turn, adds results to one list and
 * records a SkippedItemInfo with a reason for each source or class it leaves out. The single-item
 * and parent/child methods reuse the same lookup list and CreateInstance path. The lookup lists
 * are the only shared state, held in a cache keyed by type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using VelbeTo;
using VelbeTo.Core;
using VelbeTo.Core.Enums;
using VelbeTo.Core.Utilities;

using CMS;
using CMS.Base;
using CMS.CustomTables;
using CMS.DataEngine;
using CMS.DocumentEngine;
using CMS.FormEngine;
using CMS.Helpers;
using CMS.Membership;
using CMS.Modules;
using CMS.PortalEngine;
using CMS.SiteProvider;
using CMS.EventLog;
using System.Reflection;
using System.Data;
using CMS.LicenseProvider;
using CMS.Synchronization;


namespace VelbeTo.Core
{
    #region "Compare Object Provider Methods"

    public static class CompareObjectInfoProvider
    {
        #region "Get CompareObjectInfo Methods"

        /// <summary>
        /// Resolves a type string and id to one compare item. File and database types are built
        /// straight from the id and never touch the lookup cache. Page types query the document by
        /// numeric id, and int.Parse throws for a non-numeric id. Every other type is fetched
        /// through BaseInfoUtility.GetInfoById. A page type whose document is not found also falls
        /// through to that generic fetch.
        /// </summary>
        public static CompareObjectInfo GetCompareObject(string type, string id, CompareProfile profile)
        {
            // Lowercasing happens before the enum lookup, the cache key and the ".aspx" removal,
            // so the suffix is matched in any input casing.
            type = type.ToLower();

            ToolkitObjectType toType = EnumsHelper.GetToolkitObjectType(type);

            switch (toType)
            {
                case ToolkitObjectType.File:
                    return new CompareObjectFileInfo(id, profile, true);
                case ToolkitObjectType.DatabaseObject:
                    return new CompareObjectDatabaseInfo(id, profile, true);
            }

            // This point is reached only for types that are neither files nor database objects.
            // The lookup list is filtered to this type, plus the entries that GetIdCodeLookup adds
            // for every type.
            List<ObjectCodeLookupInfo> IdCodeList;
            GetIdCodeLookup(out IdCodeList, type);

            switch (toType)
            {
                case ToolkitObjectType.KenticoPage:
                    // The suffix is stripped to get the page type name, so "x.aspx" queries type
                    // "x". WithCoupledColumns loads the type-specific fields as well as the shared
                    // document columns.
                    TreeNode page = DocumentHelper.GetDocuments()
                                        .Type(type.Replace(".aspx", string.Empty), null)
                                        .WithCoupledColumns()
                                        .WithID(int.Parse(id))
                                        .FirstOrDefault();

                    if (page != null)
                    {
                        return new CompareObjectInfo(page, profile, IdCodeList, true, string.Empty, false);
                    }
			        // With no matching page the switch exits here and the generic info lookup
			        // below runs instead.
			        break;
            }

            BaseInfo foundInfo = BaseInfoUtility.GetInfoById(type, id);
            return new CompareObjectInfo(foundInfo, profile, IdCodeList, true, string.Empty, false);
        }

        #endregion

        #region "Get CompareObjectInfo Methods"

        /// <summary>
        /// Scans with a default CompareProfile, and without full text because the two-argument
        /// overload defaults loadFullText to false.
        /// </summary>
        public static RequestResponseCompareList GetCompareObjects()
        {
            return GetCompareObjects(new CompareProfile());
        }


        #endregion

        /// <summary>
        /// Returns the ObjectCodeLookupInfo entries for one type, or every entry when type is
        /// empty. Each distinct type string gets its own cache key, so "" and "cms.role" are cached
        /// apart. For "CMS.Role" the list holds the cms.role entry plus all the unconditional
        /// entries added from cms.form onward.
        /// </summary>
        private static void GetIdCodeLookup(out List<ObjectCodeLookupInfo> returnList, string type = "")
        {
            // An out parameter must be assigned before it can be passed by ref to the
            // CachedSection constructor below.
            returnList = null;

            if (type != string.Empty)
            {
                // The type is lowercased before the checks below.
                type = type.ToLower();
            }

            // The cache key ends with the lowercased type, so one cache entry is kept per
            // requested type.
            CachedSection<List<ObjectCodeLookupInfo>> cachedItemList = new CachedSection<List<ObjectCodeLookupInfo>>(ref returnList, 30, true, ToolkitConstants.CachedViewCodeList + type, null);

            try
            {
                // LoadData is true only when the cache has to be filled. Otherwise Data already
                // holds the list and the build block is skipped.
                if (cachedItemList.LoadData)
                {
                    returnList = new List<ObjectCodeLookupInfo>();

                    if (type == string.Empty || type == "cms.aspx")
                        returnList.Add(new ObjectCodeLookupInfo("aspx", "GUID", false));

                    if (type == string.Empty || type == "kenticopage")
                        returnList.Add(new ObjectCodeLookupInfo("KenticoPage", "GUID", true, "KenticoPage"));

                    // Both spellings, "documentculture" and "document-culture", add the same pair
                    // of entries, one keyed on the culture type and one on KenticoPage.
                    if (type == string.Empty || type == "documentculture" || type == "document-culture")
                    {
                        returnList.Add(new ObjectCodeLookupInfo("documentculture", "DocumentName", false));
                        returnList.Add(new ObjectCodeLookupInfo("KenticoPage", "DocumentName", true, "document-culture"));
                    }

                    if (type == string.Empty || type == "cms.role")
                        returnList.Add(new ObjectCodeLookupInfo("cms.role", "RoleDisplayName", false));

                    if (type == string.Empty || type == "cms.user")
                        returnList.Add(new ObjectCodeLookupInfo("cms.user", "UserName", false));

                    if (type == string.Empty || type == "cms.resource")
                        returnList.Add(new ObjectCodeLookupInfo("cms.resource", "ResourceGUID", false));

                    if (type == string.Empty || type == "cms.webpartcategory")
                        returnList.Add(new ObjectCodeLookupInfo("cms.webpartcategory", "CategoryDisplayName", false));

                    if (type == string.Empty || type == "cms.class")
                        returnList.Add(new ObjectCodeLookupInfo("cms.class", "cms.cla", "ClassName", "ClassDisplayName", false));

                    if (type == string.Empty || type == "cms.transformation")
                        returnList.Add(new ObjectCodeLookupInfo("cms.transformation", "cms.tra", "ClassName", "TransformationFullName", false));

                    if (type == string.Empty || type == "cms.layout")
                        returnList.Add(new ObjectCodeLookupInfo("cms.layout", "LayoutCodeName", false));

                    if (type == string.Empty || type == "cms.report")
                        returnList.Add(new ObjectCodeLookupInfo("cms.report", "cms.rep", "cms.report", "reportdisplayname", true, "cms.report"));

                    // This check is a prefix match, unlike the exact comparisons above, so any
                    // type beginning with "cms.templatedevicelayout" gets this entry.
                    if (type == string.Empty || type.StartsWith("cms.templatedevicelayout"))
                        returnList.Add(new ObjectCodeLookupInfo("cms.templatedevicelayout", "cms.tel", "cms.templatedevicelayout", "LayoutDeviceName", false));

                    // Entries from here on are added whatever the type argument is, so every
                    // filtered list still contains them.
                    returnList.Add(new ObjectCodeLookupInfo("cms.form", "FormName", false));
                    returnList.Add(new ObjectCodeLookupInfo("xml", "XmlGUID", false));

                    ObjectCodeLookupInfo tmpImageFormat = new ObjectCodeLookupInfo("VelbeTo.imageformat", "ImageFormatGUID", true, string.Empty);
                    // The image format entry loads its values from SQL while the list is built, so
                    // this query runs only when the cache is being filled.
                    tmpImageFormat.LoadIdCodeListFromSql();
                    tmpImageFormat.MannuallyOverrideSingleRecord("aspx");
                    returnList.Add(tmpImageFormat);

                    returnList.Add(new ObjectCodeLookupInfo("velbeto.comparefilter", "comparefilterguid", true, string.Empty));
                    returnList.Add(new ObjectCodeLookupInfo("velbeto.comparepassthrough", "comparepassthroughguid", true, string.Empty));

                    returnList.Add(new ObjectCodeLookupInfo("velbeto.dataquerycolumns", "dataqueryguid", true, string.Empty));
                    returnList.Add(new ObjectCodeLookupInfo("velbeto.dataqueryparameters", "dataqueryguid", true, string.Empty));

                    returnList.Add(new ObjectCodeLookupInfo("velbeto.sitequeue", "sitequeueguid", true, string.Empty));
                    returnList.Add(new ObjectCodeLookupInfo("velbeto.contentimport", "contentimportguid", true, string.Empty));
                    returnList.Add(new ObjectCodeLookupInfo("velbeto.deleteobjects", "deleteobjectsguid", true, string.Empty));
                    returnList.Add(new ObjectCodeLookupInfo("intxml", "IntXmlGUID", true, string.Empty));
                    returnList.Add(new ObjectCodeLookupInfo("velbeto.dataquery", "dataqueryname", true, string.Empty));
                    returnList.Add(new ObjectCodeLookupInfo("velbeto.archiveconfig", "archiveconfigguid", true, string.Empty));
                    returnList.Add(new ObjectCodeLookupInfo("velbeto.siteprofile", "siteprofileguid", true, string.Empty));
                    returnList.Add(new ObjectCodeLookupInfo("velbeto.compareprofile", "compareprofileguid", true, string.Empty));

                    // Storing the list in the cache lets later calls with the same key skip the
                    // rebuild and the SQL load above.
                    cachedItemList.Data = returnList;
                }

                // Both paths end by reading from the cache, so the caller gets the cached instance
                // whether it was just built or already present.
                returnList = cachedItemList.Data;
            }
            finally
            {
                // Dispose runs in finally, so the cached section is released even when building
                // the list throws.
                cachedItemList.Dispose();
            }
        }
        /// <summary>
        /// Quotes each value after GetSafeQueryString, joins the values with commas and puts them
        /// into codeField, then ANDs the result onto sql. For ["a","b"] and "Name IN ({0})" it adds
        /// "Name IN ('a','b')". A null or empty list returns sql unchanged.
        /// </summary>
        private static string BuildInnerSql(string sql, List<string> FilterList, string codeField)
        {
            if (FilterList != null && FilterList.Count > 0)
            {
                string sqlFix = string.Join(",", FilterList.Select(x => '\'' + SqlHelper.GetSafeQueryString(x) + '\'').ToArray());
                sql = SqlHelper.AddWhereCondition(sql, string.Format(codeField, sqlFix), "AND");
            }
            return sql;
        }

        /// <summary>
        /// Formats each value through itemFormat and joins the results with the given operator. For
        /// include list ["/a","/b"] the page call produces "(NodeAliasPath = N'/a' OR NodeAliasPath
        /// = N'/b')". An exclude list produces a chain of "&lt;&gt;" tests joined by AND, and each
        /// call's result is ANDed onto the existing sql.
        /// </summary>
        private static string BuildInnerSql(string sql, List<string> FilterList, string codeField, string itemFormat, string joinOperator)
        {
            if (FilterList != null && FilterList.Count > 0)
            {
                string sqlFix = string.Join(" " + joinOperator + " ", FilterList.Select(x => string.Format(itemFormat, SqlHelper.GetSafeQueryString(x))).ToArray());

                sql = SqlHelper.AddWhereCondition(sql, string.Format(codeField, sqlFix), "AND");
            }
            return sql;
        }

        /// <summary>
        /// Picks the column that identifies records of a class. The hard-coded names are checked
        /// first, then the class's code name column, then its GUID column. ClassName comparisons
        /// are exact, so callers pass lowercase names. ObjectType is dereferenced only when no
        /// special case matches.
        /// </summary>
        public static string GetCodeField(string ClassName, DataClassInfo ObjectType)
        {

            #region "Filter out special-case tables"

            if (ClassName == "cms.siteprogress") { return "SiteProgressID"; }
            if (ClassName == "documentculture") { return "DocumentName"; }
            if (ClassName == "cms.document") { return "DocumentName"; }
            if (ClassName == "cms.tree") { return "NodeAlias"; }
            if (ClassName == "cms.transformation") { return "TransformationFullName"; }
            if (ClassName == "cms.layout") { return "LayoutDisplayName"; }
            if (ClassName == "cms.templatedevicelayout") { return "LayoutDeviceName"; }
            if (ClassName == "cms.widgetcategory") { return "CategoryDisplayName"; }
            if (ClassName == "cms.usersite") { return "CategoryDisplayName"; }
            if (ClassName == "cms.rolepermission") { return "RoleID"; }
            if (ClassName == "cms.userdashboardapplication") { return "StartingPath"; }
            if (ClassName == "cms.widget") { return "WidgetDisplayName"; }
            if (ClassName == "cms.report") { return "ReportName"; }
            if (ClassName == "om.contact") { return "ContactLastName"; }
            if (ClassName == "om.account") { return "AccountName"; }
            if (ClassName == "om.newsletterlinkoftracking") { return "LinkGuid"; }
            if (ClassName == "cms.settingskey") { return "KeyName"; }
            if (ClassName == "cms.permission") { return "PermissionName"; }
            if (ClassName == "cms.acl") { return "ACLID"; }
            if (ClassName == "cms.globalrolepermission") { return "RoleID"; }
            if (ClassName == "cms.userrole") { return "RoleID"; }
            if (ClassName == "cms.roleresourcepermission") { return "PermissionID"; }
            if (ClassName == "om.daystickycontact") { return "ContactID"; }
            if (ClassName == "cms.user") { return "UserName"; }
            if (ClassName == "cms.avatar") { return "AvatarGUID"; }
            #endregion

            // A stored value of "Not_available" is treated the same as an empty setting, so the
            // code moves on to the GUID column.
            if (!string.IsNullOrEmpty(ObjectType.ClassCodeGenerationSettingsInfo.CodeNameColumn) && ObjectType.ClassCodeGenerationSettingsInfo.CodeNameColumn != "Not_available")
            {
                return ObjectType.ClassCodeGenerationSettingsInfo.CodeNameColumn;
            }

            if (!string.IsNullOrEmpty(ObjectType.ClassCodeGenerationSettingsInfo.GuidColumn) && ObjectType.ClassCodeGenerationSettingsInfo.GuidColumn != "Not_available")
            {
                return ObjectType.ClassCodeGenerationSettingsInfo.GuidColumn;
            }

            // This sentinel tells GetCompareObjects to skip the class with a missing-field reason.
            return "Not_available";
        }

        #region "Get Parent / Child Compare Object Methods"

        /// <summary>
        /// Returns null when the object is not found, has no parent, or CreateInstance declines the
        /// parent. The lookup list is requested unfiltered because the parent's type can differ
        /// from the child's.
        /// </summary>
        public static CompareObjectInfo GetParentObject(string type, string id, CompareProfile profile)
        {
            BaseInfo foundInfo = BaseInfoUtility.GetInfoById(type, id);

            if (foundInfo == null || foundInfo.Parent == null)
            {
                return null;
            }

            List<ObjectCodeLookupInfo> IdCodeList;
            GetIdCodeLookup(out IdCodeList, string.Empty);

            CompareObjectInfo compareObject = CompareObjectInfo.CreateInstance(foundInfo.Parent, profile, IdCodeList, false, string.Empty);
            if (compareObject == null)
            {
                return null;
            }

            return compareObject;
        }


        /// <summary>
        /// Looks the object up by code name and returns an empty list when it is not found. An
        /// object with a parent adds only itself. An object without a parent adds itself first and
        /// then passes through EvaluateParentObject, which adds its children, so the object always
        /// comes before its children in the result.
        /// </summary>
        public static RequestResponseCompareList GetParentAndChildObjects(string type, string objectCodeName, CompareProfile profile)
        {
            RequestResponseCompareList returnList = new RequestResponseCompareList();

            BaseInfo foundInfo = BaseInfoUtility.GetInfoByName(type, objectCodeName);
            if (foundInfo == null)
            {
                return returnList;
            }

            List<ObjectCodeLookupInfo> IdCodeList;
            GetIdCodeLookup(out IdCodeList, string.Empty);

            if (foundInfo.Parent != null)
            {
                EvaluateChildObject(foundInfo, returnList.CompareList, profile, IdCodeList);
            }
            else
            {
                EvaluateChildObject(foundInfo, returnList.CompareList, profile, IdCodeList);
                EvaluateParentObject(foundInfo, returnList.CompareList, profile, IdCodeList);
            }



            return returnList;
        }

        /// <summary>
        /// Wraps one info without full text and drops it when CreateInstance returns null.
        /// </summary>
        private static void EvaluateChildObject(BaseInfo childInfo, List<CompareObjectInfo> returnList, CompareProfile profile, List<ObjectCodeLookupInfo> IdCodeList)
        {
            CompareObjectInfo compareObject = CompareObjectInfo.CreateInstance(childInfo, profile, IdCodeList, false, string.Empty);
            if (compareObject != null)
            {
                returnList.Add(compareObject);
            }
        }

        /// <summary>
        /// Adds every child of every child collection except those whose lowercased class name is
        /// in the fixed exclude list. The optional items are not requested here. A null parent,
        /// null Children or empty Children adds nothing.
        /// </summary>
        private static void EvaluateParentObject(BaseInfo parentInfo, List<CompareObjectInfo> returnList, CompareProfile profile, List<ObjectCodeLookupInfo> IdCodeList)
        {
            string[] excludeList = GetListOfExcludedObjectType(false, profile);


                if (parentInfo != null && parentInfo.Children != null && parentInfo.Children.Count > 0)
                {
                    foreach (InfoObjectCollection items in parentInfo.Children)
                    {
                        // ToList materializes each collection before the loop walks it.
                        foreach (BaseInfo child in items.ToList())
                        {
                            if (!excludeList.Contains(child.TypeInfo.ObjectClassName.ToLower()))
                            {
                                EvaluateChildObject(child, returnList, profile, IdCodeList);
                            }
                        }
                    }
                }
        }

        #endregion



        #region "Get All CompareObjectInfo"
        /// <summary>
        /// Runs the sources in a fixed order: pages, custom tables, business objects, files, then
        /// database objects. The result list and the skipped list grow together and are returned as
        /// one response. Under ExcludeListed or IncludeAll with ExcludeObjectsVelbeTo set, the call
        /// also changes the caller's profile by turning on the keyword filter and appending to
        /// KeywordExcludeList.
        /// </summary>
        public static RequestResponseCompareList GetCompareObjects(CompareProfile profile, bool loadFullText = false)
        {
            List<SkippedItemInfo> skippedItems = new List<SkippedItemInfo>();
            List<ObjectCodeLookupInfo> IdCodeList;
            List<CompareObjectInfo> returnList = new List<CompareObjectInfo>();
            // Requesting with an empty type gives one list holding every lookup entry, which is
            // shared by all CreateInstance calls in this scan.
            GetIdCodeLookup(out IdCodeList, string.Empty);
            // This fixed list is checked for every class and resource before any profile filter is
            // applied.
            string[] excludeList = GetListOfExcludedObjectType(false, profile);
            List<string> filterList = new List<string>();
            // Collects type names from the profile's boolean flags. A type added by two flags,
            // such as cms.usersettings, appears twice, which does no harm because the list is only
            // used with Contains.
            List<string> excludeTopLevelList = new List<string>();
            if (profile.ExcludeObjectsDocumentAliases == true)
            {
                excludeTopLevelList.Add("cms.documentalias");
            }
            if (profile.ExcludeObjectsACLs == true)
            {
                excludeTopLevelList.Add("cms.acl");
            }
            if (profile.ExcludeObjectsUsers == true)
            {
                excludeTopLevelList.Add("cms.user");
                excludeTopLevelList.Add("cms.usersettings");
                excludeTopLevelList.Add("cms.userculture");
            }
            if (profile.ExcludeObjectsRoles == true)
            {
                excludeTopLevelList.Add("cms.roleresourcepermission");
                // cms.userrole is excluded only when both roles and users are excluded.
                if (profile.ExcludeObjectsUsers == true)
                {
                    excludeTopLevelList.Add("cms.userrole");
                }
            }
            if (profile.ExcludeObjectsVelbeTo == true)
            {
                excludeTopLevelList.Add("velbeto.comparepassthrough");
                excludeTopLevelList.Add("velbeto.comparefilter");
                excludeTopLevelList.Add("velbeto.siteprofileagentstatus");
                excludeTopLevelList.Add("velbeto.agentsitestatus");
            }
            if (profile.ExcludeObjectsSiteAssociations == true)
            {
                excludeTopLevelList.Add("cms.permissiontable");
                excludeTopLevelList.Add("cms.roleeditableform");
                excludeTopLevelList.Add("cms.resourcetranslation");
                excludeTopLevelList.Add("cms.settingscategory");
                excludeTopLevelList.Add("cms.dataquerycolumn");
                excludeTopLevelList.Add("cms.widgetrole");
                excludeTopLevelList.Add("cms.deviceprofilelayout");
                excludeTopLevelList.Add("cms.userdashboardapplication");
                excludeTopLevelList.Add("cms.bannedip");
                excludeTopLevelList.Add("cms.usersettings");
                excludeTopLevelList.Add("cms.globalrolepermission");
            }


            // Every option copies the top-level excludes into filterList, so the types the profile
            // asked to exclude are skipped under IncludeOnlyListed too.
            if ((profile.ObjectFilterOption == CompareProfile.FilterOptions.ExcludeListed) || (profile.ObjectFilterOption == CompareProfile.FilterOptions.IncludeAll))
            {
                filterList.AddRange(excludeTopLevelList);
                // Keywords are appended on every call, so calling again with the same profile
                // object repeats the entries in KeywordExcludeList.
                if (profile.ExcludeObjectsVelbeTo == true)
                {
                    profile.UseKeywordFilter = true;
                    profile.KeywordExcludeList.Add("agentsitestatus");
                    profile.KeywordExcludeList.Add("siteprofileagentstatus");
                    profile.KeywordExcludeList.Add("comparepassthrough");
                    profile.KeywordExcludeList.Add("comparefilter");
                }
            }
            else if (profile.ObjectFilterOption == CompareProfile.FilterOptions.IncludeOnlyListed)
            {
                // IncludeOnlyListed copies the same top-level excludes but adds no keywords.
                // ExcludeAll adds nothing here because the business object section is skipped
                // entirely under that option.
                filterList.AddRange(excludeTopLevelList);
            }

            #region "Pages"
            if (profile.SearchPages == true)
            {
                string sqlPages = "";
                // sqlPages starts empty and gains a clause only for a non-empty include list, a
                // non-empty exclude list, or a set level limit.
                sqlPages = BuildInnerSql(sqlPages, profile.PageNodeAliasPathIncludeList, "({0})", "NodeAliasPath = N'{0}'", "OR");
                sqlPages = BuildInnerSql(sqlPages, profile.PageNodeAliasPathExcludeList, "({0})", "NodeAliasPath <> N'{0}'", "AND");

                // -1 means no depth limit. A value of 2 adds "NodeLevel <= 2" to the page filter.
                if (profile.PageMaximumNodeLevel != -1)
                {
                    sqlPages = SqlHelper.AddWhereCondition(sqlPages, string.Format("NodeLevel <= {0}", profile.PageMaximumNodeLevel), "AND");
                }

                // Only classes flagged as page types or menu item types are queried for pages.
                IQueryable<DataClassInfo> iqClasses = DataClassInfoProvider.GetClasses().Where(cp => (cp.ClassIsDocumentType == true || cp.ClassIsMenuItemType == true));

                // The include list takes precedence, and the exclude list is used only when it is
                // empty. Class names are lowercased before the test, so both lists must hold
                // lowercase names.
                if ((profile.PageTypeIncludeList != null) && (profile.PageTypeIncludeList.Count > 0))
                {
                    iqClasses = iqClasses.Where(cp => profile.PageTypeIncludeList.Contains(cp.ClassName.ToLower()));
                }
                else if ((profile.PageTypeExcludeList != null) && (profile.PageTypeExcludeList.Count > 0))
                {
                    iqClasses = iqClasses.Where(cp => !profile.PageTypeExcludeList.Contains(cp.ClassName.ToLower()));
                }

                foreach (DataClassInfo classFound in iqClasses)
                {
                    try
                    {
                        // One query runs per page class, with the same where fragment applied to
                        // each.
                        MultiDocumentQuery query = DocumentHelper.GetDocuments()
                            .Type(classFound.ClassName, null)
                            .WithCoupledColumns()
                            .Where(sqlPages);

                        foreach (TreeNode treeNode in query)
                        {
                            CompareObjectInfo compareObject = CompareObjectInfo.CreateInstance(treeNode, profile, IdCodeList, loadFullText, "NodeAliasPath");
                            if (compareObject != null)
                            {
                                returnList.Add(compareObject);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in one class is recorded as skipped, with line breaks turned
                        // into <br/>, and the loop continues with the next class.
                        skippedItems.Add(new SkippedItemInfo(classFound.ClassName, string.Format("Total Fail: Error encountered querying pages for {0}\r\nError:\r\n{1}", classFound.ClassName, ex.ToString().Replace("\r\n", "<br/>"))));
                    }
                }
            }
            else
            {
                skippedItems.Add(new SkippedItemInfo("Page Search", "Disabled via profile.SearchPages setting"));
            }
            #endregion

            // Pages are compared by the page section only: the business object loop skips them.
            filterList.Add("cms.document");

            #region "VelbeTo.CustomModuleData"
            if (profile.SearchCustomTableData == true)
            {
                IQueryable<DataClassInfo> iqClasses = DataClassInfoProvider.GetClasses().Where(cp => cp.ClassIsCustomTable == true);

                foreach (DataClassInfo classFound in iqClasses)
                {
                    try
                    {
                        // At most 100 rows per custom table are compared, because of the limit
                        // passed to GetContent.
                        List<CustomTableItem> typedResult = GetContent(classFound.ClassName, 100);
                        foreach (CustomTableItem dataItem in typedResult)
                        {
                            CompareObjectInfo compareObject = CompareObjectInfo.CreateInstance(dataItem, profile, IdCodeList, loadFullText, string.Empty);
                            if (compareObject != null)
                            {
                                returnList.Add(compareObject);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        skippedItems.Add(new SkippedItemInfo(classFound.ClassName, string.Format("Total Fail: Error encountered querying custom table/module data for {0}\r\nError:\r\n{1}", classFound.ClassName, ex.ToString().Replace("\r\n", "<br/>"))));
                    }
                }
            }
            else
            {
                skippedItems.Add(new SkippedItemInfo("Custom Table Search", "Disabled via profile.SearchCustomTableData setting"));
            }
            #endregion

            // Only ExcludeAll turns off the business object scan. Every other option runs it.
            bool doObjectQuery = true;

            if (profile.ObjectFilterOption == CompareProfile.FilterOptions.ExcludeAll)
            {
                doObjectQuery = false;
            }

            #region "Generic Business Objects w/ Table Data Source"
            if (doObjectQuery)
            {
                ObjectQuery<DataClassInfo> classes = DataClassInfoProvider.GetClasses();
                if (classes != null)
                {
                    // Classes are materialized and then ordered with non-main types first, because
                    // false sorts before true, then by resource ID and then by class name. This
                    // gives a repeatable order in the output.
                    foreach (DataClassInfo objectType in classes.ToList().OrderBy(x => x.TypeInfo.IsMainObject).ThenBy(y => y.ClassResourceID).ThenBy(z => z.ClassName))
                    {
                        string currentSkipReason = string.Empty;
                        string currentObjectType = objectType.ClassName.ToLower();
                        // The resource ID is read through the type info's resource column and
                        // falls back to 0 when it is missing. An ID of 0 bypasses the resource
                        // checks.
                        int DataClassResourceID = objectType.GetValue(objectType.TypeInfo.ResourceIDColumn).ToInteger(0);

                        string DataClassResourceName = String.Empty;

                        #region "Check ClassResourceName, ClassResourceID is available for install"

                        if (DataClassResourceID > 0)
                        {
                            // The resource is looked up only when the ID is positive. A positive
                            // ID with no matching resource leaves the name empty, and the class is
                            // skipped below as not installed.
                            DataClassResourceName = ResourceInfoProvider.GetResourceInfo(DataClassResourceID)?.ResourceName.ToLower() ?? string.Empty;

                            if ((DataClassResourceID > 0) && excludeList.Contains(DataClassResourceName))
                            {
                                currentSkipReason = string.Format("Excluded list prevented installation requested because it is tied to resource {0}", DataClassResourceName);
                            }
                            // Availability is checked only when the resource was not already
                            // excluded, so each class gets at most one resource-based reason.
                            if (currentSkipReason == string.Empty && (!ResourceInfoProvider.IsResourceAvailable(DataClassResourceID)))
                            {
                                currentSkipReason = string.Format("{0} is not installed on this site", DataClassResourceName);
                            }
                        }

                        #endregion

                        #region "Check ObjectType Is In The Filter List"

                        if (currentSkipReason == string.Empty)
                        {
                            // Each type passes through the filters in order: the fixed exclude
                            // list, then filterList, then the profile's own list. Under
                            // IncludeAll only the first two apply.
                            if (excludeList.Contains(currentObjectType)) //run default first - quick lookup in a list / no other checks
                            {
                                currentSkipReason = "Type was forced to be excluded. It is a psuedo/system type.";
                            }
                            else if (filterList.Contains(currentObjectType))
                            {
                                currentSkipReason = "Does not match filter list.";
                            }
                            else if (profile.ObjectFilterOption != CompareProfile.FilterOptions.IncludeAll)
                            {
                                // Under ExcludeListed a listed class is skipped. Under
                                // IncludeOnlyListed an unlisted class is skipped. The other
                                // combinations keep the class.
                                if (profile.IsThisClassNameInTheList(currentObjectType))
                                {
                                    if (profile.ObjectFilterOption == CompareProfile.FilterOptions.ExcludeListed)
                                    {
                                        currentSkipReason = "Located in exclude filter list";
                                    }
                                }
                                else
                                {
                                    if (profile.ObjectFilterOption == CompareProfile.FilterOptions.IncludeOnlyListed)
                                    {
                                        currentSkipReason = "Located in include only filter list";
                                    }
                                }
                            }
                        }

                        #endregion

                        #region "Figure out Code or GUID lookup field"

                        string currentCodeField = string.Empty;
                        if (currentSkipReason == string.Empty)
                        {
                            // This runs only for classes that passed every filter. A class with no
                            // usable code or GUID column is skipped with the reason below.
                            currentCodeField = GetCodeField(currentObjectType, objectType);
                            if (currentCodeField == "Not_available")
                            {
                                currentSkipReason = "Missing GUID or CodeNameColumn field.";
                            }
                        }

                        #endregion

                        #region "Send Generic Object To List"

                        if (currentSkipReason == string.Empty)
                        {
                            string DataClassClassName = objectType.ClassName;
                            ObjectQuery query = new ObjectQuery(DataClassClassName);

                            try
                            {
                                // AllowLicenseRedirect is switched off only inside this using
                                // block, around the probes and the row loop.
                                using (CMS.Base.CMSActionContext queryContext = new CMS.Base.CMSActionContext())
                                {
                                    queryContext.AllowLicenseRedirect = false;

                                    //This section is necessary to skip some Kentico objects do not support a query using the ClassName aka Table 
                                    //Example:  aut_baseclass cannot do a tablequery against the base classname (expects specific one such as aut_subclassA)

                                    if (query != null)
                                    {
                                        try
                                        {
                                            // This probe finds empty classes cheaply. The continue
                                            // leaves the using block and moves on to the next
                                            // class. If the probe itself throws, processing goes
                                            // on to the ClassName check.
                                            if (query.FirstOrDefault() == null)
                                            {
                                                skippedItems.Add(new SkippedItemInfo(currentObjectType, "No records found to compare."));
                                                continue;
                                            }
                                        }
                                        catch (Exception queryFail)
                                        {
                                        }

                                        try
                                        {
                                            // The comparison ignores case, so only a genuinely
                                            // different class name causes the skip.
                                            if (query.ClassName.ToLower() != DataClassClassName.ToLower())
                                            {
                                                skippedItems.Add(new SkippedItemInfo(currentObjectType, string.Format("Skipped: Query does not provide an exact ClassName that was targeted: {0} vs {1}", DataClassClassName, query.ClassName)));
                                                continue;
                                            }
                                        }
                                        catch (Exception queryFail)
                                        {
                                        }


                                        // Each row is turned into its typed info object and
                                        // wrapped. Rows for which CreateInstance returns null are
                                        // left out.
                                        query.ForEachRow(dr =>
                                        {
                                            BaseInfo Info = ObjectTypeManager.ApplyObjectFromDataRow(dr);
                                            CompareObjectInfo compareObject = CompareObjectInfo.CreateInstance(Info, profile, IdCodeList, loadFullText, string.Empty);
                                            if (compareObject != null)
                                            {
                                                returnList.Add(compareObject);
                                            }
                                        });
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception whose text mentions the API boundary is reported as
                                // an empty class rather than as a failure.
                                if (ex.ToString().Contains("reached API boundary"))
                                {
                                    skippedItems.Add(new SkippedItemInfo(currentObjectType, "No records found to compare."));
                                }
                                else
                                {
                                    // Other failures are recorded with the resource name and the
                                    // full exception text, with line breaks turned into <br/>.
                                    skippedItems.Add(new SkippedItemInfo(currentObjectType, string.Format("Total Fail: Error encountered in query for {0}. Install Module: {1}\r\nError:\r\n{2}", currentObjectType, DataClassResourceName, ex.ToString().Replace("\r\n", "<br/>"))));
                                }
                            }
                        }
                        else
                        {
                            skippedItems.Add(new SkippedItemInfo(currentObjectType, currentSkipReason));
                        }
                        #endregion
                    }
                }
            }
            else
            {
                skippedItems.Add(new SkippedItemInfo("Generic Business Objects", "Disabled via profile.ObjectFilterOption setting"));
            }
            #endregion

            #region "File System: Recursive directory search, return top-level directory file checksum for new or changed data"

            if (profile.SearchFileSystem == true)
            {
                DirectoryInfo rootDirectory = new DirectoryInfo(HttpRuntime.AppDomainAppPath);
                // The file scan starts at the application root. returnList is passed by ref, and
                // the matching files are added to it.
                WriteListRecursive(ref returnList, rootDirectory, "file", profile, loadFullText);
            }
            else
            {
                skippedItems.Add(new SkippedItemInfo("Filesystem Search", "Disabled via profile.SearchFileSystem setting"));
            }
            #endregion

            #region "Database object: Recursive directory search"

            if (profile.SearchDatabaseObjects == true)
            {
                // Runs the unfiltered object query. Each row becomes one database compare item,
                // and null results are dropped. The using block disposes the reader after the last
                // row.
                using (IDataReader db = ConnectionHelper.ExecuteReader(GetSqlCallForDatabaseObjects(), null, QueryTypeEnum.SQLQuery, CommandBehavior.Default))
                {
                    while (db.Read())
                    {
                        CompareObjectDatabaseInfo compareDatabaseObj = CompareObjectDatabaseInfo.CreateInstance(db, profile, loadFullText);

                        if (compareDatabaseObj != null)
                        {
                            returnList.Add(compareDatabaseObj);
                        }
                    }
                }
            }
            else
            {
                skippedItems.Add(new SkippedItemInfo("Database Objects", "Disabled via profile.SearchDatabaseObjects setting"));
            }
            #endregion

            return new RequestResponseCompareList(returnList, skippedItems);
        }

        /// <summary>
        /// Makes two passes. It first reads only the ItemID of up to limit rows, with no where or
        /// order clause, and then loads each full item by that id, which costs one more query per
        /// row. An unknown class or an empty result gives an empty list.
        /// </summary>
        private static List<CustomTableItem> GetContent(string className, int limit)
        {
            List<CustomTableItem> returnList = new List<CustomTableItem>();

            DataClassInfo existingDataClassInfo = DataClassInfoProvider.GetDataClassInfo(className);

            if (existingDataClassInfo != null)
            {
                string selectedColumns = "ItemID";
                string whereConditionString = null;
                string orderByString = null;
                DataSet ds = CustomTableItemProvider.GetItems(className, whereConditionString, orderByString, limit, selectedColumns);

                if (DataHelper.DataSourceIsEmpty(ds) == false)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        // The first column is the ItemID because it is the only column selected. A
                        // value that cannot be converted becomes 0.
                        returnList.Add(CustomTableItemProvider.GetItem(ValidationHelper.GetInteger(row[0], 0), className));
                    }
                }
            }

            return returnList;
        }

        /// <summary>
        /// One Directory.GetFiles call with AllDirectories collects every file below the root, so
        /// the method does not call itself. Each remaining file is then tested against the
        /// profile's folder lists using a lowercased path relative to the application root.
        /// </summary>
        private static void WriteListRecursive(ref List<CompareObjectInfo> returnList, DirectoryInfo rootDirectory, string path, CompareProfile profile, bool loadFullText)
        {
            string[] filesList = GetListOfFilesToExcludeViaCheck(Directory.GetFiles(rootDirectory.FullName, "*", SearchOption.AllDirectories));

            #region "Setup our flags"

            // With no folder lists at all, every file is included and the per-file checks are
            // skipped.
            bool noFolderFilters = (profile.FolderList.Count == 0 && profile.FolderExcludeList.Count == 0) ? true : false;

            bool includeByDefault = noFolderFilters;
            // With only an exclude list, files start as included and are removed on a match. With
            // an include list, files start as excluded and must match it to be kept.
            if ((profile.FolderList.Count == 0) && (profile.FolderExcludeList.Count > 0))
            {
                includeByDefault = true;
            }
            #endregion

            //Evaluate each file
            foreach (string fileFound in filesList)
            {
                bool includeThisArtifact = includeByDefault;

                #region "Check user defined include folder list"
                if (!noFolderFilters)
                {
                    //Layer-1 check: Compare against user defined Include list
                    string tmpFileLower = fileFound.Replace(HttpRuntime.AppDomainAppPath, string.Empty).ToLower();
                    if (profile.FolderList.Count > 0)
                    {
                        // Matching is by substring, so list entries must be lowercase. For
                        // FolderList ["app_code"] and FolderExcludeList ["app_code\\old"], the
                        // file "App_Code\Old\x.cs" becomes "app_code\old\x.cs". It matches the
                        // include list and is set to true, then matches the exclude list and ends
                        // up false.
                        if (profile.FolderList.Count(z => tmpFileLower.Contains(z)) > 0)
                        {
                            includeThisArtifact = true;
                        }
                    }

                    //Layer-2 check: Compare against user defined Exclude list
                    if (profile.FolderExcludeList.Count > 0)
                    {
                        // The exclude check runs after the include check, so an exclude match wins
                        // over an include match.
                        if (profile.FolderExcludeList.Count(z => tmpFileLower.Contains(z)) > 0)
                        {
                            includeThisArtifact = false;
                        }
                    }
                }
                #endregion

                if (includeThisArtifact)
                {
                    CompareObjectFileInfo compareFileObj = CompareObjectFileInfo.CreateInstance(new FileInfo(fileFound), profile, loadFullText);
                    if (compareFileObj != null)
                    {
                        returnList.Add(compareFileObj);
                    }
                }
            }
        }


        /// <summary>
        /// Removes version control, temporary and cache flag files, plus anything under a devsync
        /// folder, before the folder filters run. Each pattern is compared against the lowercased
        /// path, and the folder patterns use backslash separators.
        /// </summary>
        private static string[] GetListOfFilesToExcludeViaCheck(string[] filesList)
        {
            List<string> tmpList = new List<string>(filesList);

            tmpList.RemoveAll(z => z.ToLower().EndsWith(".svn-base"));
            tmpList.RemoveAll(z => z.ToLower().EndsWith(".tmp"));
            tmpList.RemoveAll(z => z.ToLower().EndsWith(".cachedirtyflag"));
            tmpList.RemoveAll(z => z.ToLower().Contains(@"\.svn\"));
            tmpList.RemoveAll(z => z.ToLower().Contains(@"\devsync\"));
            tmpList.RemoveAll(z => z.ToLower().EndsWith("-culture.xml") && z.ToLower().Contains("cmsdata\\devsync"));

            return tmpList.ToArray();
        }
        #endregion

        /// <summary>
        /// Returns true to tell a caller to skip building an item. It does so only for Search
        /// requests, when the text is blank or does not contain the first search term, compared
        /// case-insensitively in the current culture. Every other request type gets false. A Search
        /// request needs at least one entry in SearchTerms.
        /// </summary>
        public static bool AbortInstanceCreationIfNeeded(CompareProfile profile, string FullText)
        {
            if (profile.RequestFrom == CompareProfile.ToolkitModule.Search)
            {
                if (string.IsNullOrWhiteSpace(FullText))
                {
                    return true;
                }
                if (FullText.IndexOf(profile.SearchTerms[0], 0, StringComparison.CurrentCultureIgnoreCase) < 0)
                {
                    return true;
                }
            }

            return false;
        }

        #region "GetListOfExcludedObjectType"
        /// <summary>
        /// Returns the type and resource names that are never compared. All are lowercase because
        /// callers compare lowercased names. IncludeOptionalItems appends further names, some of
        /// which are already in the base list, and the duplicates are harmless for Contains.
        /// </summary>
        public static string[] GetListOfExcludedObjectType(bool IncludeOptionalItems = false, CompareProfile profile = null)
        {
            var tmpList = new List<string> { 
                "cms.integrationsynclog"
                , "cms.eventlog"
                , "cms.query"
                , "cms.querydata"
                , "cms.hit"
                , "cms.hitcount"
                , "cms.permission"
                , "cms.pagetemplatescope"
                , "cms.smtpserveruser"
                , "cms.pagetemplate"
                , "cms.rolepermission"
                , "cms.globalrolepermission"
                , "cms.roleresource"
                , "cms.roleuielement"
                , "cms.usersite"
                , "cms.acl"
                , "cms.userpasswordhistory"
                , "cms.userinvitation"
                , "cms.userdashboardapplication"
                , "cms.emailqueue"
                , "cms.emailqueueuser"
                , "cms.searchtaskalias"
                , "cms.searchtask"
                , "cms.licenseusage"
                , "om.monthhiddencontact"
                , "om.monthstickycontact"
                , "om.hourhiddencontact"
                , "om.hourstickycontact"
                , "om.daystickycontact"
                , "om.weekstickycontact"
                , "om.dayhiddencontact"
                , "om.weekhiddencontact"
                , "om.contactgrouprecalculationqueue"
                , "om.contactgroupmember"
                , "om.newsletterissuelinkoftracking"
                , "om.newsletterissuelinkofclicked"
                , "om.contactactivity"
                , "om.contactsubscriptionhistory"  
                , "cms.documentalias"  
                , "cms.personalizationvariant" 
                , "cms.urlredirection"
                , "cms.versionhistory"  
                , "cms.workflowhistory"  
                , "cms.bannedip"  
                , "cms.nodealias"  
                , "velbeto.archiveconfig"  
                , "velbeto.comparefilter"
                , "velbeto.comparepassthrough"
                , "velbeto.deleteobjecthistory"  
                , "velbeto.versionhistoryinfo"  
                , "velbeto.workflowhistoryinfo"  
                , "velbeto.siteprofileagentstatus"
                , "velbeto.agentsitestatus"
                , "om.newsletterissueactiveuser"
                , "integration.license"
                , "integration.licensetransaction"
                , "integrationsystemevent"
                , "cms.accessapplication"
                , "cms.accessattempt"
                , "cms.cachedquery"
                , "cms.cachedquerydependency"
                , "cms.cachedquerytable"
                , "cms.commentreadconfirmation"
                , "cms.eventlogproperty"
                , "cms.exportcss"
                , "cms.globaldocumentversion"
                , "cms.grouppersona"
                , "cms.nodehitcount"
                , "cms.scoretrack"
                , "cms.scoretrackerror"
                , "cms.sitedomainalias"
                , "cms.siteprofilesignin"
                , "cms.siterolepersona"
                , "cms.smscountrymessagestatistics"
                , "cms.smscountrymessagestatus"
                , "cms.synchronizationerror"
                , "cms.synchronizationserver"
                , "cms.synchronizationtask"
                , "cms.systemtext"
                , "cms.userinfo"
                , "cms.userloginwebpart"
                , "cms.usernotification"
                , "cms.useroptinapproval"
                , "cms.useroptinaffiliate"
                , "cms.userpersona"
                , "cms.userrecentitemswebpart"
                , "cms.usersendactivationemail"
                , "cms.useroptinoffer"
                , "cms.userroleteam"
                , "cms.userteam"
                , "cms.webfarmtask"
                , "cms.webfarmserver"
                , "cms.webfarmservertask"
                , "cms.objectversionhistory"
                , "cms.objectsettings"
                , "cms.exporthistory"
                , "cms.exporttask"
                , "cms.emailattachment"
                , "cms.emailuser"
                , "staging.synchronization"
            };

            if (IncludeOptionalItems)
            {
                #region "Add Toolkit Items"
                tmpList.Add("velbeto.comparepassthrough");
                tmpList.Add("velbeto.comparefilter");
                tmpList.Add("velbeto.siteprofileagentstatus");
                tmpList.Add("velbeto.agentsitestatus");

                //Section: Added for Deployment
                tmpList.Add("cms.documentalias");
                tmpList.Add("cms.acl");
                #endregion
            }
            return tmpList.ToArray();
        }
        #endregion

        #region "GetSqlCallForDatabaseObjects"
        public static string GetSqlCallForDatabaseObjects(string objectName = null)
        {
            string specifiedObject = string.Empty;
            string appendToWhereClause = string.Empty;

            // Only null skips the name filter. An empty string still adds it, comparing
            // OBJECT_NAME to ''.
            if (objectName != null)
            {
                // Single quotes are doubled so the name stays inside the SQL literal. "my'proc"
                // becomes "OBJECT_NAME([o].[object_id]) = 'my''proc' AND ".
                specifiedObject = string.Format(@"OBJECT_NAME([o].[object_id]) = '{0}' AND ", objectName.Replace("'", "''"));
                appendToWhereClause = ") AND ([o].[parent_object_id] = 0 OR [o].[parent_object_id] IN (SELECT [object_id] FROM [sys].[objects] WHERE [is_ms_shipped] = 0)";
            }


            // Builds the query for user-defined database objects, skipping shipped system objects.
            // With no name it lists every object whose type is in the fixed list. With a name, {0}
            // keeps only the object of that name, and {1}, after closing the bracket, keeps it only
            // when it has no parent or a parent that is not shipped. The joins to sysobjects and
            // syscomments mean objects without a syscomments row are not returned.
            string sqlCall = string.Format(@"
               SELECT rocheck, [o].[name], [o].[type], [o].[parent_object_id], [parents].[type] AS [parenttype], DATALENGTH(comp_data) AS [comp_data]
               FROM [sys].[objects] AS [o]
               INNER JOIN [sys].[sysobjects] AS [so] ON [so].[id] = [o].[object_id]
               INNER JOIN [dbo].[syscomments] AS [sc] ON [sc].[id] = [so].[id]
               LEFT JOIN [sys].[objects] AS [parents] ON [parents].[object_id] = [o].[parent_object_id]
               WHERE [o].[is_ms_shipped] = 0 AND (
                   {0}
                  [o].[type] IN ('P', 'FN', 'TF', 'IF', 'U', 'TR', 'V', 'SO', 'AF', 'S')
                  {1}
               )

                "
                , specifiedObject //optional for single result querying
                , appendToWhereClause //optional for single result querying
              );

            return sqlCall;
        }
        #endregion
    }
    #endregion
}
