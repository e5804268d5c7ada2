// Stand-in for Kentico CMS (CMS.DataEngine classes, modules, SQL access). Classes are cms.class objects in
// the store; ConnectionHelper hands SQL on to SqlClient with the connection string from Web.config.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using CMS.Core;

namespace CMS.DataEngine
{
    public partial class ClassCodeGenerationSettings
    {
        public string CodeNameColumn { get; set; }
        public string GuidColumn { get; set; }
    }

    public partial class DataClassInfo : AbstractInfo<DataClassInfo>
    {
        public const string OBJECT_TYPE = "cms.class";
        public static ObjectTypeInfo TYPEINFO = new ObjectTypeInfo(OBJECT_TYPE, "CMS.Class", "ClassID", "ClassName", "ClassDisplayName", "ClassGUID", "ClassLastModified") { ResourceIDColumn = "ClassResourceID" };

        public DataClassInfo() : base(TYPEINFO) { }

        public int ClassID { get => GetIntegerValue(nameof(ClassID), 0); set => SetValue(nameof(ClassID), value); }
        public string ClassName { get => GetStringValue(nameof(ClassName), string.Empty); set => SetValue(nameof(ClassName), value); }
        public string ClassDisplayName { get => GetStringValue(nameof(ClassDisplayName), string.Empty); set => SetValue(nameof(ClassDisplayName), value); }
        public bool ClassIsDocumentType { get => GetBooleanValue(nameof(ClassIsDocumentType), false); set => SetValue(nameof(ClassIsDocumentType), value); }
        public bool ClassIsMenuItemType { get => GetBooleanValue(nameof(ClassIsMenuItemType), false); set => SetValue(nameof(ClassIsMenuItemType), value); }
        public bool ClassIsCustomTable { get => GetBooleanValue(nameof(ClassIsCustomTable), false); set => SetValue(nameof(ClassIsCustomTable), value); }
        public int ClassResourceID { get => GetIntegerValue(nameof(ClassResourceID), 0); set => SetValue(nameof(ClassResourceID), value); }
        public string ClassFormDefinition { get => GetStringValue(nameof(ClassFormDefinition), string.Empty); set => SetValue(nameof(ClassFormDefinition), value); }

        /// <summary>The code name and GUID columns of the object type this class stands for.</summary>
        public ClassCodeGenerationSettings ClassCodeGenerationSettingsInfo
        {
            get
            {
                ObjectTypeInfo typeInfo = InfoStore.GetType(InfoStore.ResolveObjectType(ClassName));
                return new ClassCodeGenerationSettings
                {
                    CodeNameColumn = GetStringValue("ClassCodeNameColumn", typeInfo?.CodeNameColumn),
                    GuidColumn = GetStringValue("ClassGuidColumn", typeInfo?.GUIDColumn)
                };
            }
        }

        /// <summary>An XML schema of the class's columns, taken from its form definition.</summary>
        public string GetClassXmlSchema()
        {
            var schema = new System.Text.StringBuilder("<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:element name=\"" + ClassName + "\"><xs:complexType><xs:sequence>");
            if (!string.IsNullOrEmpty(ClassFormDefinition))
            {
                foreach (var field in new CMS.FormEngine.FormInfo(ClassFormDefinition).GetFields(true, true, true, true, true))
                {
                    schema.Append("<xs:element name=\"" + field.Name + "\" minOccurs=\"0\" />");
                }
            }
            return schema.Append("</xs:sequence></xs:complexType></xs:element></xs:schema>").ToString();
        }
    }

    public partial class DataClassInfoProvider : AbstractInfoProvider<DataClassInfo, DataClassInfoProvider>
    {
        public static ObjectQuery<DataClassInfo> GetClasses() => ProviderObject.GetObjectQuery();

        public static DataClassInfo GetDataClassInfo(string className) =>
            GetClasses().Items().FirstOrDefault(c => string.Equals(c.ClassName, className, StringComparison.OrdinalIgnoreCase));

        public static DataClassInfo GetDataClassInfo(int classId) => ProviderObject.GetInfoById(classId);

        public static void SetDataClassInfo(DataClassInfo info) => ProviderObject.SetInfo(info);
    }

    /// <summary>Hands SQL on to SqlClient, with the connection string that Web.config names.</summary>
    public static partial class ConnectionHelper
    {
        public static string ConnectionString
        {
            get => ConfigurationManager.ConnectionStrings["CMSConnectionString"]?.ConnectionString;
            // The setter ignores its value, unlike Kentico, where assigning changes the connection
            // string in use; here it is always read from the CMSConnectionString entry.
            set { }
        }

        /// <summary>
        /// The parameters argument is ignored, so the text runs without the parameter values
        /// Kentico would bind to the command.
        /// </summary>
        public static IDataReader ExecuteReader(string queryText, object parameters, QueryTypeEnum queryType, CommandBehavior behavior)
        {
            var connection = new SqlConnection(ConnectionString);
            var command = new SqlCommand(queryText, connection) { CommandType = queryType == QueryTypeEnum.StoredProcedure ? CommandType.StoredProcedure : CommandType.Text };
            connection.Open();
            return command.ExecuteReader(behavior | CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// Both parameters and queryType are ignored: the adapter's command always has type Text
        /// and gets no parameter values, where Kentico would honour both.
        /// </summary>
        public static DataSet ExecuteQuery(string queryText, object parameters, QueryTypeEnum queryType)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var adapter = new SqlDataAdapter(queryText, connection))
            {
                var ds = new DataSet();
                adapter.Fill(ds);
                return ds;
            }
        }
    }

    /// <summary>A module of the application: the host calls OnInit once at start.</summary>
    public abstract partial class Module
    {
        protected Module(ModuleMetadata metadata) { ModuleMetadata = metadata; }
        protected Module(string moduleName) : this(new ModuleMetadata(moduleName)) { }
        protected Module(string moduleName, bool isInstallable) : this(new ModuleMetadata(moduleName)) { }

        public ModuleMetadata ModuleMetadata { get; }

        protected virtual void OnPreInit() { }
        protected virtual void OnInit() { }

        /// <summary>Run by ModuleManager at start.</summary>
        internal void Init()
        {
            // Both hooks run back to back for one module here, whereas Kentico pre-initializes all
            // modules before it initializes any of them.
            OnPreInit();
            OnInit();
        }
    }
}

namespace CMS.Core
{
    public partial class ModuleMetadata
    {
        public ModuleMetadata(string name) { Name = name; }
        public string Name { get; set; }
        public string RootPath { get; set; }
    }

    /// <summary>Kentico passes it where an event-log call is or is not to be logged.</summary>
    public partial class LoggingPolicy
    {
        public static readonly LoggingPolicy DEFAULT = new LoggingPolicy();
    }
}
