// Stand-in for Kentico CMS (CMS.CMSImportExport): an import package here is an XML file whose root holds
// one element per object, named by its object type, with one child element per column. Importing applies
// each object to the store: the object of the same code name (else GUID) is updated, else created. A
// resource reference (the type's resource ID column) may name the resource by its code name.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CMS.Base;
using CMS.DataEngine;

namespace CMS.CMSImportExport
{
    public enum ImportTypeEnum { Default = 0, AllNonConflicting = 1, AllForced = 2, None = 3 }

    public partial class SiteImportSettings
    {
        public SiteImportSettings(IUserInfo user) { User = user; }

        public IUserInfo User { get; }
        public string SourceFilePath { get; set; }
        public ImportTypeEnum ImportType { get; set; }
        public string WebsitePath { get; set; } = SystemContext.WebApplicationPhysicalPath;
        public string TemporaryFilesPath { get; set; }
        public bool DefaultSelectionLoaded { get; private set; }
        public int ImportedObjects { get; internal set; }

        public void LoadDefaultSelection() => LoadDefaultSelection(true);
        public void LoadDefaultSelection(bool loadObjects) { DefaultSelectionLoaded = true; }
    }

    public static partial class ImportProvider
    {
        /// <summary>Applies every object of the package to the store.</summary>
        public static void ImportObjectsData(SiteImportSettings settings)
        {
            XElement root = XElement.Load(settings.SourceFilePath);
            foreach (XElement element in root.Elements())
            {
                string objectType = element.Name.LocalName;
                ObjectTypeInfo typeInfo = InfoStore.NewInfo(objectType).TypeInfo;
                string codeName = typeInfo.CodeNameColumn == null ? null : (string)element.Element(typeInfo.CodeNameColumn);
                string guid = typeInfo.GUIDColumn == null ? null : (string)element.Element(typeInfo.GUIDColumn);
                BaseInfo target = InfoStore.All(objectType).FirstOrDefault(o =>
                    (codeName != null && string.Equals(o.GetStringValue(typeInfo.CodeNameColumn, null), codeName, StringComparison.OrdinalIgnoreCase))
                    || (guid != null && string.Equals(o.GetStringValue(typeInfo.GUIDColumn, null), guid, StringComparison.OrdinalIgnoreCase)));
                if (target != null && settings.ImportType == ImportTypeEnum.AllNonConflicting) continue;
                target = target ?? InfoStore.NewInfo(objectType);
                foreach (XElement column in element.Elements())
                {
                    if (column.Name.LocalName == typeInfo.IDColumn) continue;
                    object value = column.Value;
                    if (column.Name.LocalName == typeInfo.ResourceIDColumn && !int.TryParse(column.Value, out _))
                    {
                        value = CMS.Modules.ResourceInfoProvider.GetResourceInfo(column.Value)?.ResourceID;
                    }
                    target.SetValue(column.Name.LocalName, value);
                }
                InfoStore.Set(target);
                settings.ImportedObjects++;
            }
        }

        public static void DeleteTemporaryFiles(SiteImportSettings settings, bool onlyFolderStructure)
        {
            if (!string.IsNullOrEmpty(settings.TemporaryFilesPath) && Directory.Exists(settings.TemporaryFilesPath) && !onlyFolderStructure)
            {
                Directory.Delete(settings.TemporaryFilesPath, true);
            }
        }
    }
}
