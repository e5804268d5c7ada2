// Stand-in for Kentico CMS (CMS.DocumentEngine, CMS.CustomTables): pages are "cms.document" objects of the
// store (one row per page and culture, with its ClassName), custom-table rows are objects of the table's
// class. Where conditions in T-SQL form are evaluated in memory through DataTable.Select.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using CMS.DataEngine;

namespace CMS.DataEngine
{
    internal static class WhereCondition
    {
        /// <summary>The objects whose values satisfy the where condition (T-SQL comparisons, IN, LIKE, AND, OR).</summary>
        public static List<T> Filter<T>(IEnumerable<T> items, string where) where T : BaseInfo
        {
            var list = items.ToList();
            if (string.IsNullOrWhiteSpace(where)) return list;
            var table = new DataTable();
            table.Columns.Add("__index", typeof(int));
            for (int i = 0; i < list.Count; i++)
            {
                foreach (string column in list[i].ColumnNames)
                {
                    if (!table.Columns.Contains(column)) table.Columns.Add(column, list[i].GetValue(column)?.GetType() ?? typeof(string));
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                DataRow row = table.NewRow();
                row["__index"] = i;
                foreach (string column in list[i].ColumnNames)
                {
                    object value = list[i].GetValue(column);
                    try { row[column] = value ?? DBNull.Value; } catch (ArgumentException) { row[column] = Convert.ToString(value); }
                }
                table.Rows.Add(row);
            }
            string expression = Regex.Replace(where, @"\bN'", "'");
            return table.Select(expression).Select(r => list[(int)r["__index"]]).ToList();
        }
    }
}

namespace CMS.DocumentEngine
{
    public enum NodePermissionsEnum { Read = 0, Modify = 1, Create = 2, Delete = 3, Destroy = 4, ExploreTree = 5, ModifyPermissions = 6 }

    /// <summary>One page in one culture.</summary>
    public partial class TreeNode : BaseInfo
    {
        public const string OBJECT_TYPE = "cms.document";
        public static ObjectTypeInfo TYPEINFO = new ObjectTypeInfo(OBJECT_TYPE, "CMS.Document", "DocumentID", "NodeAliasPath", "DocumentName", "DocumentGUID", "DocumentModifiedWhen", "NodeSiteID");

        public TreeNode() : base(TYPEINFO) { }

        /// <summary>A page's type is its page type: "cms.document." and the class name.</summary>
        public override ObjectTypeInfo TypeInfo
        {
            get
            {
                string className = ClassName;
                if (string.IsNullOrEmpty(className)) return TYPEINFO;
                return new ObjectTypeInfo(OBJECT_TYPE + "." + className.ToLowerInvariant(), className, "DocumentID", "NodeAliasPath", "DocumentName", "DocumentGUID", "DocumentModifiedWhen", "NodeSiteID");
            }
        }

        public string ClassName => GetStringValue(nameof(ClassName), string.Empty);
        public int NodeID => GetIntegerValue(nameof(NodeID), 0);
        public int DocumentID => GetIntegerValue(nameof(DocumentID), 0);
        public Guid NodeGUID => GetGuidValue(nameof(NodeGUID), Guid.Empty);
        public string NodeAliasPath => GetStringValue(nameof(NodeAliasPath), string.Empty);
        public string DocumentName => GetStringValue(nameof(DocumentName), string.Empty);
        public string DocumentCulture => GetStringValue(nameof(DocumentCulture), string.Empty);
        public string DocumentUrlPath => GetStringValue(nameof(DocumentUrlPath), string.Empty);
        public bool IsLink => GetIntegerValue("NodeLinkedNodeID", 0) > 0;
        public DocumentCustomDataContainer DocumentCustomData => new DocumentCustomDataContainer(this);
    }

    /// <summary>The page's custom data, kept in its DocumentCustomData column as "key=value" lines.</summary>
    public partial class DocumentCustomDataContainer
    {
        private readonly TreeNode node;
        public DocumentCustomDataContainer(TreeNode node) { this.node = node; }

        private Dictionary<string, string> Read() =>
            (node.GetStringValue("DocumentCustomData", string.Empty)).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);

        public bool ContainsColumn(string key) => Read().ContainsKey(key);

        public object this[string key]
        {
            get => Read().TryGetValue(key, out string v) ? v : null;
            set
            {
                var data = Read();
                data[key] = Convert.ToString(value);
                node.SetValue("DocumentCustomData", string.Join("\n", data.Select(p => p.Key + "=" + p.Value)));
            }
        }
    }

    public partial class MultiDocumentQuery : IEnumerable<TreeNode>
    {
        private readonly List<string> classNames = new List<string>();
        private readonly List<string> wheres = new List<string>();
        private int? id;
        private string culture;

        /// <summary>
        /// The parameters action is never run in this stub, so conditions given for one page type
        /// are dropped, unlike Kentico, which applies them to that type's part of the query.
        /// </summary>
        public MultiDocumentQuery Type(string className, Action<MultiDocumentQuery> parameters = null) { classNames.Add(className); return this; }
        public MultiDocumentQuery Types(params string[] names) { classNames.AddRange(names); return this; }
        public MultiDocumentQuery WithCoupledColumns() => this;
        public MultiDocumentQuery WithID(int documentId) { id = documentId; return this; }
        public MultiDocumentQuery Culture(string cultureCode) { culture = cultureCode; return this; }
        /// <summary>
        /// The site name is ignored in this stub, so pages of every site come back, unlike Kentico,
        /// which limits the query to that site.
        /// </summary>
        public MultiDocumentQuery OnSite(string siteName) => this;
        public MultiDocumentQuery Where(string where) { if (!string.IsNullOrWhiteSpace(where)) wheres.Add(where); return this; }
        public MultiDocumentQuery WhereEquals(string column, object value) => Where(column + " = '" + Convert.ToString(value)?.Replace("'", "''") + "'");
        /// <summary>
        /// The alias path is only compared for equality here, so "/Articles/%" matches no page,
        /// unlike Kentico, where a trailing "/%" selects the pages below that path.
        /// </summary>
        public MultiDocumentQuery Path(string aliasPath) => WhereEquals("NodeAliasPath", aliasPath);

        public IEnumerator<TreeNode> GetEnumerator()
        {
            IEnumerable<TreeNode> pages = InfoStore.All(TreeNode.OBJECT_TYPE).OfType<TreeNode>();
            if (classNames.Count > 0) pages = pages.Where(p => classNames.Any(c => string.Equals(c, p.ClassName, StringComparison.OrdinalIgnoreCase)));
            if (id.HasValue) pages = pages.Where(p => p.DocumentID == id.Value);
            if (culture != null) pages = pages.Where(p => string.Equals(p.DocumentCulture, culture, StringComparison.OrdinalIgnoreCase));
            foreach (string where in wheres) pages = WhereCondition.Filter(pages, where);
            return pages.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class TreeProvider
    {
        public TreeNode SelectSingleDocument(int documentId) => DocumentHelper.GetDocuments().WithID(documentId).FirstOrDefault();
    }

    public static partial class DocumentHelper
    {
        public static MultiDocumentQuery GetDocuments() => new MultiDocumentQuery();
        public static MultiDocumentQuery GetDocuments(string className) => new MultiDocumentQuery().Type(className);
        public static void UpdateDocument(TreeNode node) => InfoStore.Set(node);
    }

    public static partial class DocumentURLProvider
    {
        public static string GetUrl(string aliasPath) => "~" + aliasPath;
        public static string GetUrl(string aliasPath, string urlPath) => "~" + (string.IsNullOrEmpty(urlPath) ? aliasPath : urlPath);
    }
}

namespace CMS.CustomTables
{
    /// <summary>A row of a custom table: an object of the table's class.</summary>
    public partial class CustomTableItem : BaseInfo
    {
        public CustomTableItem(string className) : base(InfoStore.GetType(InfoStore.ResolveObjectType(className))
            ?? new ObjectTypeInfo("customtableitem." + className.ToLowerInvariant(), className, "ItemID", null, null, "ItemGUID", "ItemModifiedWhen")) { }
    }

    public static partial class CustomTableItemProvider
    {
        private static IEnumerable<BaseInfo> Rows(string className) => InfoStore.All(InfoStore.ResolveObjectType(className));

        public static DataSet GetItems(string className, string where, string orderBy, int topN, string columns)
        {
            var rows = WhereCondition.Filter(Rows(className), where);
            // Only the first column named in orderBy is used, and it always sorts ascending:
            // "ItemOrder DESC" still sorts ascending here, unlike Kentico, which hands the whole
            // ORDER BY clause to SQL.
            if (!string.IsNullOrEmpty(orderBy)) rows = rows.OrderBy(r => r.GetValue(orderBy.Split(' ')[0]) as IComparable).ToList();
            if (topN > 0) rows = rows.Take(topN).ToList();
            var table = new DataTable(className);
            string[] wanted = string.IsNullOrEmpty(columns) ? null : columns.Split(',').Select(c => c.Trim()).ToArray();
            foreach (BaseInfo row in rows)
            {
                DataRow dataRow = row.ToDataRow(table);
                table.Rows.Add(dataRow);
            }
            if (wanted != null)
            {
                foreach (DataColumn extra in table.Columns.Cast<DataColumn>().Where(c => !wanted.Contains(c.ColumnName, StringComparer.OrdinalIgnoreCase)).ToList()) table.Columns.Remove(extra);
                foreach (string w in wanted.Reverse()) if (table.Columns.Contains(w)) table.Columns[w].SetOrdinal(0);
            }
            var ds = new DataSet();
            ds.Tables.Add(table);
            return ds;
        }

        public static CustomTableItem GetItem(int itemId, string className)
        {
            BaseInfo row = Rows(className).FirstOrDefault(r => r.GetIntegerValue("ItemID", 0) == itemId);
            if (row == null) return null;
            var item = new CustomTableItem(className);
            foreach (string column in row.ColumnNames) item.SetValue(column, row.GetValue(column));
            return item;
        }
    }
}
