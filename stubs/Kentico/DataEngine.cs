// Stand-in for Kentico CMS (CMS.DataEngine): info objects kept in an in-memory store per object type,
// filled from the site's JSON data file (see InfoStore). Written from the module's calls, not from Kentico.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace CMS.DataEngine
{
    public enum SynchronizationTypeEnum { None = 0, LogSynchronization = 1, TouchParent = 2 }

    public enum QueryTypeEnum { SQLQuery = 0, StoredProcedure = 1 }

    /// <summary>Marks a property that is a column of the object's table.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DatabaseFieldAttribute : Attribute { }

    /// <summary>Describes one object type: its columns and relations.</summary>
    [Serializable]
    public partial class ObjectTypeInfo
    {
        public ObjectTypeInfo() { }

        /// <summary>
        /// providerType and binaryColumn are dropped, whereas Kentico's type info keeps its
        /// provider type and binary column; the other arguments go to the shorter constructor in
        /// its order.
        /// </summary>
        public ObjectTypeInfo(Type providerType, string objectType, string objectClassName, string idColumn, string timeStampColumn, string guidColumn,
            string codeNameColumn, string displayNameColumn, string binaryColumn, string siteIDColumn, string parentIDColumn, string parentObjectType)
            : this(objectType, objectClassName, idColumn, codeNameColumn, displayNameColumn, guidColumn, timeStampColumn, siteIDColumn, parentIDColumn, parentObjectType) { }

        public string ModuleName { get; set; }
        public bool TouchCacheDependencies { get; set; }

        public ObjectTypeInfo(string objectType, string className, string idColumn, string codeNameColumn, string displayNameColumn,
            string guidColumn = null, string timeStampColumn = null, string siteIDColumn = null, string parentIDColumn = null, string parentObjectType = null)
        {
            ObjectType = objectType; ObjectClassName = className; IDColumn = idColumn; CodeNameColumn = codeNameColumn;
            DisplayNameColumn = displayNameColumn; GUIDColumn = guidColumn; TimeStampColumn = timeStampColumn;
            SiteIDColumn = siteIDColumn; ParentIDColumn = parentIDColumn; ParentObjectType = parentObjectType;
        }

        public string ObjectType { get; set; }
        public string ObjectClassName { get; set; }
        public string IDColumn { get; set; }
        public string CodeNameColumn { get; set; }
        public string DisplayNameColumn { get; set; }
        public string GUIDColumn { get; set; }
        public string TimeStampColumn { get; set; }
        public string SiteIDColumn { get; set; }
        public string ParentIDColumn { get; set; }
        public string ParentObjectType { get; set; }
        public string ResourceIDColumn { get; set; }
        public bool IsMainObject { get; set; } = true;
        public string ChildDependencyColumns { get; set; }
        public SynchronizationTypeEnum LogSynchronization { get; set; } = SynchronizationTypeEnum.LogSynchronization;
        public string Name => ObjectClassName ?? ObjectType;
    }

    /// <summary>Kentico keeps the shared column names here.</summary>
    public static partial class TypeInfo
    {
        public const string COLUMN_NAME_LAST_MODIFIED = "LastModified";
    }

    /// <summary>An info object: a row of values of one object type.</summary>
    [Serializable]
    public partial class BaseInfo : System.Runtime.Serialization.ISerializable
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly ObjectTypeInfo typeInfo;

        public BaseInfo(ObjectTypeInfo typeInfo) { this.typeInfo = typeInfo; }

        public BaseInfo(ObjectTypeInfo typeInfo, DataRow row) : this(typeInfo)
        {
            if (row == null) return;
            foreach (DataColumn column in row.Table.Columns) SetValue(column.ColumnName, row[column] == DBNull.Value ? null : row[column]);
        }

        protected BaseInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context, params ObjectTypeInfo[] typeInfos)
            : this(typeInfos.Length > 0 ? typeInfos[0] : null)
        {
            var stored = (Dictionary<string, object>)info.GetValue("values", typeof(Dictionary<string, object>));
            // A dictionary being deserialized gets its entries only in its own deserialization callback
            stored.OnDeserialization(this);
            foreach (var pair in stored) values[pair.Key] = pair.Value;
        }

        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("values", new Dictionary<string, object>(values));
        }

        /// <summary>Sets the value, or null when it equals the given null value.</summary>
        public bool SetValue(string columnName, object value, object nullValue) => SetValue(columnName, Equals(value, nullValue) ? null : value);

        public virtual ObjectTypeInfo TypeInfo => typeInfo;

        public GeneralizedInfo Generalized => new GeneralizedInfo(this);

        public IEnumerable<string> ColumnNames => values.Keys.ToList();

        public virtual object GetValue(string columnName)
        {
            if (columnName == null) return null;
            return values.TryGetValue(columnName, out object value) ? value : null;
        }

        /// <summary>
        /// Any column name is accepted and stored, and the result is always true; Kentico's info
        /// objects return false for a column they do not have.
        /// </summary>
        public virtual bool SetValue(string columnName, object value)
        {
            values[columnName] = value;
            return true;
        }

        public bool ContainsColumn(string columnName) => values.ContainsKey(columnName);

        public string GetStringValue(string columnName, string defaultValue) => CMS.Helpers.ValidationHelper.GetString(GetValue(columnName), defaultValue);
        public int GetIntegerValue(string columnName, int defaultValue) => CMS.Helpers.ValidationHelper.GetInteger(GetValue(columnName), defaultValue);
        public bool GetBooleanValue(string columnName, bool defaultValue) => CMS.Helpers.ValidationHelper.GetBoolean(GetValue(columnName), defaultValue);
        public DateTime GetDateTimeValue(string columnName, DateTime defaultValue) => CMS.Helpers.ValidationHelper.GetDateTime(GetValue(columnName), defaultValue);
        public Guid GetGuidValue(string columnName, Guid defaultValue) => CMS.Helpers.ValidationHelper.GetGuid(GetValue(columnName), defaultValue);
        public double GetDoubleValue(string columnName, double defaultValue) => CMS.Helpers.ValidationHelper.GetDouble(GetValue(columnName), defaultValue);

        public int ObjectID => GetIntegerValue(TypeInfo.IDColumn, 0);
        public string ObjectCodeName => GetStringValue(TypeInfo.CodeNameColumn, string.Empty);
        public string ObjectDisplayName => GetStringValue(TypeInfo.DisplayNameColumn ?? TypeInfo.CodeNameColumn, string.Empty);

        /// <summary>The object this one belongs to, through the type's parent column.</summary>
        public BaseInfo Parent
        {
            get
            {
                if (string.IsNullOrEmpty(TypeInfo.ParentIDColumn) || string.IsNullOrEmpty(TypeInfo.ParentObjectType)) return null;
                int parentId = GetIntegerValue(TypeInfo.ParentIDColumn, 0);
                return parentId > 0 ? InfoStore.GetById(TypeInfo.ParentObjectType, parentId) : null;
            }
        }

        /// <summary>The objects of other types that name this one as their parent, one collection per type.</summary>
        public InfoObjectCollectionList Children
        {
            get
            {
                var list = new InfoObjectCollectionList();
                foreach (ObjectTypeInfo childType in InfoStore.Types.Where(t => string.Equals(t.ParentObjectType, TypeInfo.ObjectType, StringComparison.OrdinalIgnoreCase)))
                {
                    var items = InfoStore.All(childType.ObjectType).Where(o => o.GetIntegerValue(childType.ParentIDColumn, 0) == ObjectID).ToList();
                    if (items.Count > 0) list.Add(new InfoObjectCollection(childType, items));
                }
                return list;
            }
        }

        /// <summary>Copies the values into a new object of the same type.</summary>
        public BaseInfo CloneValues()
        {
            BaseInfo copy = InfoStore.NewInfo(TypeInfo.ObjectType);
            foreach (var pair in values) copy.values[pair.Key] = pair.Value;
            return copy;
        }

        public DataRow ToDataRow(DataTable table)
        {
            DataRow row = table.NewRow();
            foreach (var pair in values)
            {
                if (!table.Columns.Contains(pair.Key)) table.Columns.Add(pair.Key, typeof(object));
                row[pair.Key] = pair.Value ?? DBNull.Value;
            }
            return row;
        }

        /// <summary>
        /// Insert and Update both end in the same InfoStore.Set here; in Kentico, Insert adds a
        /// database row, which gives the object its new ID, and Update changes an existing row.
        /// </summary>
        protected virtual void SetObject() => InfoStore.Set(this);
        protected virtual void DeleteObject() => InfoStore.Delete(this);
        public virtual void Insert() => SetObject();
        public virtual void Update() => SetObject();
        public virtual void Delete() => DeleteObject();
    }

    /// <summary>The type-independent view of an info object.</summary>
    public partial class GeneralizedInfo
    {
        private readonly BaseInfo info;
        public GeneralizedInfo(BaseInfo info) { this.info = info; }
        public ObjectTypeInfo TypeInfo => info.TypeInfo;
        public IEnumerable<string> ColumnNames => info.ColumnNames;
        public string DisplayNameColumn => info.TypeInfo.DisplayNameColumn;
        /// <summary>
        /// Always null here; in Kentico it returns the object's full name.
        /// </summary>
        public string ObjectFullName => null;
        public InfoObjectCollectionList Children => info.Children;
        public int ObjectID => info.ObjectID;
        public int ObjectSiteID => info.TypeInfo.SiteIDColumn == null ? 0 : info.GetIntegerValue(info.TypeInfo.SiteIDColumn, 0);
        public string ObjectCodeName => info.ObjectCodeName;
        public object GetValue(string columnName) => info.GetValue(columnName);
        public bool SetValue(string columnName, object value) => info.SetValue(columnName, value);
    }

    public partial class InfoObjectCollection : IEnumerable<BaseInfo>
    {
        private readonly List<BaseInfo> items;
        public InfoObjectCollection(ObjectTypeInfo typeInfo, List<BaseInfo> items) { TypeInfo = typeInfo; this.items = items; }
        public ObjectTypeInfo TypeInfo { get; }
        public int Count => items.Count;
        public IEnumerator<BaseInfo> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class InfoObjectCollectionList : List<InfoObjectCollection> { }

    /// <summary>A typed info object.</summary>
    public abstract partial class AbstractInfo<TInfo> : BaseInfo where TInfo : AbstractInfo<TInfo>
    {
        protected AbstractInfo(ObjectTypeInfo typeInfo) : base(typeInfo) { }
        protected AbstractInfo(ObjectTypeInfo typeInfo, DataRow row) : base(typeInfo, row) { }
        protected AbstractInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context, params ObjectTypeInfo[] typeInfos)
            : base(info, context, typeInfos) { }
    }

    /// <summary>A query over the store: filters applied in memory, in order.</summary>
    public partial class ObjectQuery<TInfo> : IQueryable<TInfo> where TInfo : BaseInfo
    {
        protected readonly List<Func<TInfo, bool>> filters = new List<Func<TInfo, bool>>();
        protected int topN;
        protected string orderBy;

        public ObjectQuery() : this(null) { }

        public ObjectQuery(string objectType)
        {
            ObjectTypeName = objectType;
        }

        public string ObjectTypeName { get; protected set; }

        public ObjectTypeInfo TypeInfo => InfoStore.GetType(ObjectTypeName);

        public string ClassName => TypeInfo?.ObjectClassName ?? ObjectTypeName;

        public ObjectQuery<TInfo> WhereEquals(string columnName, object value)
        {
            // Compared in memory rather than in a SQL condition as Kentico does: values match when
            // their string forms are equal, or when the column holds a bool and the value read as
            // a bool equals it, so WhereEquals on a bool column with "true" matches true.
            filters.Add(o => Equals(CMS.Helpers.ValidationHelper.GetString(o.GetValue(columnName), null), CMS.Helpers.ValidationHelper.GetString(value, null))
                || (o.GetValue(columnName) is bool b && CMS.Helpers.ValidationHelper.GetBoolean(value, !b) == b));
            return this;
        }

        public ObjectQuery<TInfo> WhereTrue(string columnName) { filters.Add(o => o.GetBooleanValue(columnName, false)); return this; }

        public ObjectQuery<TInfo> WhereIn(string columnName, IEnumerable<int> ids)
        {
            var set = new HashSet<int>(ids);
            filters.Add(o => set.Contains(o.GetIntegerValue(columnName, 0)));
            return this;
        }

        public ObjectQuery<TInfo> TopN(int count) { topN = count; return this; }

        public ObjectQuery<TInfo> OrderBy(string column) { orderBy = column; return this; }

        /// <summary>
        /// Ignores the columns: every value of each object is kept, where Kentico would select only
        /// the named columns from the database.
        /// </summary>
        public ObjectQuery<TInfo> Columns(params string[] columns) => this;

        protected virtual IEnumerable<TInfo> Source() => InfoStore.All(ObjectTypeName).OfType<TInfo>();

        public List<TInfo> Items()
        {
            IEnumerable<TInfo> result = Source().Where(o => filters.All(f => f(o)));
            if (!string.IsNullOrEmpty(orderBy)) result = result.OrderBy(o => o.GetValue(orderBy) as IComparable);
            if (topN > 0) result = result.Take(topN);
            return result.ToList();
        }

        /// <summary>Calls the action for each resulting object as a data row of its type.</summary>
        public void ForEachRow(Action<DataRow> action)
        {
            var table = new DataTable(ObjectTypeName);
            foreach (TInfo info in Items())
            {
                action(info.ToDataRow(table));
            }
        }

        public DataSet Result
        {
            get
            {
                var table = new DataTable(ObjectTypeName);
                foreach (TInfo info in Items()) table.Rows.Add(info.ToDataRow(table));
                var ds = new DataSet();
                ds.Tables.Add(table);
                return ds;
            }
        }

        public int Count => Items().Count;

        public IEnumerator<TInfo> GetEnumerator() => Items().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        private IQueryable<TInfo> Queryable => Items().AsQueryable();
        public Type ElementType => typeof(TInfo);
        public Expression Expression => Queryable.Expression;
        public IQueryProvider Provider => Queryable.Provider;
    }

    /// <summary>
    /// A query over an object type given by its object type or by a class name that is one. A page type's or a
    /// custom table's class name is no object type: its query has no type and finds nothing.
    /// </summary>
    public partial class ObjectQuery : ObjectQuery<BaseInfo>
    {
        public ObjectQuery(string objectTypeOrClassName, bool checkObjectType = true)
            : base(InfoStore.GetType(objectTypeOrClassName)?.ObjectType ?? objectTypeOrClassName) { }
    }

    public static partial class ObjectTypeManager
    {
        /// <summary>Builds the info object of the row's type (the table name) with the row's values.</summary>
        public static BaseInfo ApplyObjectFromDataRow(DataRow row)
        {
            BaseInfo info = InfoStore.NewInfo(row.Table.TableName);
            foreach (DataColumn column in row.Table.Columns)
            {
                info.SetValue(column.ColumnName, row[column] == DBNull.Value ? null : row[column]);
            }
            return info;
        }
    }

    public partial class BaseAbstractInfoProvider
    {
        /// <summary>
        /// exceptionIfObjTypeNotFound is ignored, so an unknown type gives whatever
        /// InfoStore.GetById gives, instead of the exception Kentico throws when the flag is true.
        /// </summary>
        public static BaseInfo GetInfoById(string objectType, int id, bool exceptionIfObjTypeNotFound = false)
        {
            return InfoStore.GetById(InfoStore.ResolveObjectType(objectType), id);
        }

        public static BaseInfo GetInfoByName(string objectType, string name, bool exceptionIfObjTypeNotFound = false)
        {
            return InfoStore.GetByName(InfoStore.ResolveObjectType(objectType), name);
        }
    }

    /// <summary>Provider of one info type: reads and writes the store. Static members reach it through ProviderObject.</summary>
    public abstract partial class AbstractInfoProvider<TInfo, TProvider> : BaseAbstractInfoProvider
        where TInfo : AbstractInfo<TInfo>
        where TProvider : AbstractInfoProvider<TInfo, TProvider>, new()
    {
        private static TProvider providerObject;

        protected AbstractInfoProvider() { }
        /// <summary>
        /// The type info and settings are ignored; the provider's type comes from InfoStore.TypeOf
        /// on TInfo instead of the type info Kentico's provider is given.
        /// </summary>
        protected AbstractInfoProvider(ObjectTypeInfo typeInfo, object settings = null) { }

        public static TProvider ProviderObject => providerObject ?? (providerObject = new TProvider());

        private static ObjectTypeInfo TypeInfo => InfoStore.TypeOf(typeof(TInfo));

        public virtual ObjectQuery<TInfo> GetObjectQuery(bool checkLicense = true) => new ObjectQuery<TInfo>(TypeInfo.ObjectType);
        public virtual TInfo GetInfoById(int id, bool useHashtable = true) => InfoStore.GetById(TypeInfo.ObjectType, id) as TInfo;
        public virtual TInfo GetInfoByCodeName(string codeName, bool useHashtable = true) => InfoStore.GetByName(TypeInfo.ObjectType, codeName) as TInfo;
        public virtual TInfo GetInfoByGuid(Guid guid, bool useHashtable = true) =>
            InfoStore.All(TypeInfo.ObjectType).FirstOrDefault(o => o.GetGuidValue(TypeInfo.GUIDColumn, Guid.Empty) == guid) as TInfo;
        public virtual void SetInfo(TInfo info) => InfoStore.Set(info);
        public virtual void DeleteInfo(TInfo info) => InfoStore.Delete(info);
    }

    public static partial class SqlHelper
    {
        public static string GetSafeQueryString(string value, bool encode = true) => value?.Replace("'", "''");

        public static string AddWhereCondition(string original, string condition, string op = "AND")
        {
            if (string.IsNullOrWhiteSpace(original)) return condition;
            if (string.IsNullOrWhiteSpace(condition)) return original;
            return "(" + original + ") " + op + " (" + condition + ")";
        }
    }
}
