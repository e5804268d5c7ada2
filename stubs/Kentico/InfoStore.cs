// Stand-in for Kentico CMS: the in-memory object store behind every provider of this stand-in. It is
// filled from the site's data file (plain JSON: "types" declares object types, "objects" holds the rows
// per object type), named by the appSetting "CMSStandInDataFile" relative to the application folder.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;

namespace CMS.DataEngine
{
    public static partial class InfoStore
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, ObjectTypeInfo> types = new Dictionary<string, ObjectTypeInfo>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Func<BaseInfo>> factories = new Dictionary<string, Func<BaseInfo>>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<Type, ObjectTypeInfo> typesByClass = new Dictionary<Type, ObjectTypeInfo>();
        private static readonly Dictionary<string, List<BaseInfo>> objects = new Dictionary<string, List<BaseInfo>>(StringComparer.OrdinalIgnoreCase);
        private static bool loaded;

        /// <summary>The data file the store was filled from.</summary>
        public static string DataFile { get; private set; }

        static InfoStore()
        {
            // The stand-in's own info classes: each carries its TYPEINFO
            foreach (Type infoClass in typeof(InfoStore).Assembly.GetTypes().Where(t => !t.IsAbstract && typeof(BaseInfo).IsAssignableFrom(t) && t.GetField("TYPEINFO") != null))
            {
                TypeOf(infoClass);
            }
        }

        /// <summary>Registers an info class for its object type.</summary>
        public static void Register(Type infoClass, ObjectTypeInfo typeInfo, Func<BaseInfo> factory)
        {
            lock (sync)
            {
                types[typeInfo.ObjectType] = typeInfo;
                factories[typeInfo.ObjectType] = factory;
                if (infoClass != null) typesByClass[infoClass] = typeInfo;
                // Rows loaded before their class registered become objects of that class
                if (infoClass != null && objects.TryGetValue(typeInfo.ObjectType, out var rows))
                {
                    for (int i = 0; i < rows.Count; i++)
                    {
                        if (rows[i].GetType() == infoClass) continue;
                        BaseInfo typed = factory();
                        foreach (string column in rows[i].ColumnNames) typed.SetValue(column, rows[i].GetValue(column));
                        rows[i] = typed;
                    }
                }
            }
        }

        public static IEnumerable<ObjectTypeInfo> Types { get { EnsureLoaded(); lock (sync) return types.Values.ToList(); } }

        public static ObjectTypeInfo GetType(string objectType)
        {
            if (objectType == null) return null;
            lock (sync) return types.TryGetValue(objectType, out var t) ? t : null;
        }

        public static ObjectTypeInfo TypeOf(Type infoClass)
        {
            lock (sync)
            {
                if (typesByClass.TryGetValue(infoClass, out var t)) return t;
            }
            // An info class registers itself through its static TYPEINFO field
            FieldInfo field = infoClass.GetField("TYPEINFO", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            var typeInfo = (ObjectTypeInfo)field?.GetValue(null);
            if (typeInfo == null) throw new InvalidOperationException("No object type is registered for " + infoClass.FullName);
            Register(infoClass, typeInfo, () => (BaseInfo)Activator.CreateInstance(infoClass));
            return typeInfo;
        }

        /// <summary>Accepts an object type or a class name and returns the object type.</summary>
        public static string ResolveObjectType(string objectTypeOrClassName)
        {
            if (objectTypeOrClassName == null) return null;
            // A page's object type names its page type; pages are kept together
            if (objectTypeOrClassName.StartsWith("cms.document.", StringComparison.OrdinalIgnoreCase)) return "cms.document";
            lock (sync)
            {
                if (types.ContainsKey(objectTypeOrClassName)) return types[objectTypeOrClassName].ObjectType;
                var byClass = types.Values.FirstOrDefault(t => string.Equals(t.ObjectClassName, objectTypeOrClassName, StringComparison.OrdinalIgnoreCase));
                return byClass?.ObjectType ?? objectTypeOrClassName;
            }
        }

        public static BaseInfo NewInfo(string objectType)
        {
            lock (sync)
            {
                if (factories.TryGetValue(objectType ?? string.Empty, out var factory)) return factory();
                var typeInfo = GetType(objectType) ?? new ObjectTypeInfo(objectType, objectType, null, null, null);
                return new BaseInfo(typeInfo);
            }
        }

        public static List<BaseInfo> All(string objectType)
        {
            EnsureLoaded();
            lock (sync)
            {
                return objectType != null && objects.TryGetValue(objectType, out var list) ? list.ToList() : new List<BaseInfo>();
            }
        }

        public static BaseInfo GetById(string objectType, int id)
        {
            var typeInfo = GetType(objectType);
            if (typeInfo?.IDColumn == null) return null;
            return All(objectType).FirstOrDefault(o => o.GetIntegerValue(typeInfo.IDColumn, 0) == id);
        }

        public static BaseInfo GetByName(string objectType, string codeName)
        {
            var typeInfo = GetType(objectType);
            if (typeInfo?.CodeNameColumn == null) return null;
            return All(objectType).FirstOrDefault(o => string.Equals(o.GetStringValue(typeInfo.CodeNameColumn, null), codeName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Inserts the object (giving it the next ID) or keeps the changed one.</summary>
        public static void Set(BaseInfo info)
        {
            EnsureLoaded();
            ObjectTypeInfo typeInfo = info.TypeInfo;
            string listType = ResolveObjectType(typeInfo.ObjectType);
            lock (sync)
            {
                if (!objects.TryGetValue(listType, out var list))
                {
                    objects[listType] = list = new List<BaseInfo>();
                }
                if (typeInfo.IDColumn != null && info.GetIntegerValue(typeInfo.IDColumn, 0) <= 0)
                {
                    // A new ID is the highest ID already in the list plus one, so stored IDs 3 and
                    // 7 give 8. In Kentico the database assigns the ID.
                    info.SetValue(typeInfo.IDColumn, list.Count == 0 ? 1 : list.Max(o => o.GetIntegerValue(typeInfo.IDColumn, 0)) + 1);
                }
                if (typeInfo.GUIDColumn != null && info.GetGuidValue(typeInfo.GUIDColumn, Guid.Empty) == Guid.Empty)
                {
                    info.SetValue(typeInfo.GUIDColumn, Guid.NewGuid());
                }
                if (typeInfo.TimeStampColumn != null)
                {
                    info.SetValue(typeInfo.TimeStampColumn, DateTime.Now);
                }
                if (!list.Contains(info))
                {
                    list.RemoveAll(o => typeInfo.IDColumn != null && o.ObjectID == info.ObjectID);
                    list.Add(info);
                }
            }
        }

        /// <summary>
        /// Only this object and any entry with the same ID are removed. Kentico also deletes or
        /// clears the objects that depend on the deleted one, such as its children and bindings,
        /// but those stay in the store here.
        /// </summary>
        public static void Delete(BaseInfo info)
        {
            EnsureLoaded();
            lock (sync)
            {
                if (objects.TryGetValue(ResolveObjectType(info.TypeInfo.ObjectType), out var list))
                {
                    list.RemoveAll(o => o == info || (info.TypeInfo.IDColumn != null && o.ObjectID == info.ObjectID));
                }
            }
        }

        /// <summary>Fills the store from the data file the application settings name, once.</summary>
        public static void EnsureLoaded()
        {
            if (loaded) return;
            string file = CMS.Base.SettingsHelper.AppSettings["CMSStandInDataFile"];
            if (string.IsNullOrEmpty(file))
            {
                loaded = true;
                return;
            }
            Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
        }

        /// <summary>Empties the store and fills it from the given data file.</summary>
        public static void Load(string path)
        {
            var serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            var data = serializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(path));
            lock (sync)
            {
                loaded = true;
                DataFile = path;
                objects.Clear();
                if (data.TryGetValue("types", out object declared))
                {
                    foreach (Dictionary<string, object> t in (System.Collections.IEnumerable)declared)
                    {
                        var typeInfo = serializer.ConvertToType<ObjectTypeInfo>(t);
                        if (!types.ContainsKey(typeInfo.ObjectType))
                        {
                            types[typeInfo.ObjectType] = typeInfo;
                        }
                    }
                }
                if (data.TryGetValue("objects", out object rows))
                {
                    foreach (var pair in (Dictionary<string, object>)rows)
                    {
                        var list = objects[pair.Key] = new List<BaseInfo>();
                        foreach (Dictionary<string, object> row in (System.Collections.IEnumerable)pair.Value)
                        {
                            BaseInfo info = NewInfo(pair.Key);
                            foreach (var column in row) info.SetValue(column.Key, column.Value);
                            list.Add(info);
                        }
                    }
                }
                // Every object type is also a data class, as in Kentico's class table
                var classes = objects.TryGetValue(DataClassInfo.OBJECT_TYPE, out var c) ? c : objects[DataClassInfo.OBJECT_TYPE] = new List<BaseInfo>();
                foreach (ObjectTypeInfo typeInfo in types.Values.Where(t => t.ObjectClassName != null).ToList())
                {
                    if (!classes.Any(o => string.Equals(o.GetStringValue("ClassName", null), typeInfo.ObjectClassName, StringComparison.OrdinalIgnoreCase)))
                    {
                        var dataClass = new DataClassInfo();
                        dataClass.SetValue("ClassID", classes.Count + 1);
                        dataClass.SetValue("ClassName", typeInfo.ObjectClassName);
                        dataClass.SetValue("ClassDisplayName", typeInfo.ObjectClassName);
                        classes.Add(dataClass);
                    }
                }
            }
        }
    }
}
