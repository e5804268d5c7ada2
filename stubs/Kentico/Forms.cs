// Stand-in for Kentico CMS (CMS.FormEngine, CMS.PortalEngine): form definitions are the XML of a class's
// "form" element with its "field" children; page templates are objects of the store.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CMS.DataEngine;

namespace CMS.FormEngine
{
    public partial class FormFieldInfo
    {
        public string Name { get; set; }
        public string DataType { get; set; }
        public bool PrimaryKey { get; set; }
        public bool System { get; set; }
    }

    public partial class FormInfo
    {
        private readonly XElement form;

        public FormInfo(string xmlDefinition)
        {
            form = string.IsNullOrWhiteSpace(xmlDefinition) ? new XElement("form") : XElement.Parse(xmlDefinition);
        }

        /// <summary>The definition in one normalised form.</summary>
        public string GetXmlDefinition() => form.ToString(SaveOptions.DisableFormatting);

        /// <summary>The fields of the form; the flags choose visible, invisible, primary-key, system and dummy fields.</summary>
        public List<FormFieldInfo> GetFields(bool visible, bool invisible, bool includePrimaryKeys = true, bool includeSystemFields = true, bool includeDummyFields = true)
        {
            // The visible, invisible and includeDummyFields arguments are ignored here, so every
            // field passes them, unlike Kentico, which filters the fields by visibility and by the
            // dummy flag.
            return form.Descendants("field").Select(f => new FormFieldInfo
            {
                Name = (string)f.Attribute("column"),
                DataType = (string)f.Attribute("columntype"),
                PrimaryKey = (bool?)f.Attribute("isPK") ?? false,
                System = (bool?)f.Attribute("system") ?? false
            }).Where(f => (includePrimaryKeys || !f.PrimaryKey) && (includeSystemFields || !f.System)).ToList();
        }
    }
}

namespace CMS.PortalEngine
{
    public partial class PageTemplateInstance
    {
        private readonly string zones;
        public PageTemplateInstance(string zones) { this.zones = zones; }
        public string GetZonesXML() => zones;
    }

    public partial class PageTemplateInfo : AbstractInfo<PageTemplateInfo>
    {
        public const string OBJECT_TYPE = "cms.pagetemplate";
        public static ObjectTypeInfo TYPEINFO = new ObjectTypeInfo(OBJECT_TYPE, "CMS.PageTemplate", "PageTemplateID", "PageTemplateCodeName", "PageTemplateDisplayName", "PageTemplateGUID", "PageTemplateLastModified", "PageTemplateSiteID");

        public PageTemplateInfo() : base(TYPEINFO) { }

        public PageTemplateInstance TemplateInstance => new PageTemplateInstance(GetStringValue("PageTemplateWebParts", string.Empty));
    }

    public partial class PageTemplateInfoProvider : AbstractInfoProvider<PageTemplateInfo, PageTemplateInfoProvider>
    {
        public static PageTemplateInfo GetPageTemplateInfo(string codeName) => ProviderObject.GetInfoByCodeName(codeName);
        public static PageTemplateInfo GetPageTemplateInfo(int id) => ProviderObject.GetInfoById(id);
    }
}
