namespace VelbeTo.Core
{
    /// <summary>
    /// Names of the XML-holding columns that the compare normalises, and the name formats of the
    /// properties it splits them into.
    /// </summary>
    public static class DataSnapshot
    {
        public const string CUSTOMTABLE_ITEMDATA = "ItemData";
        public const string CLASS_FORMDEFINITION = "ClassFormDefinition";
        public const string CLASS_LAYOUT = "ClassFormLayout";
        public const string CLASS_LAYOUT_UPDATED = "PageLayoutCode";
        public const string CLASS_PAGETEMPLATE_LAYOUT = "PageTemplateLayout";
        public const string CLASS_PAGETEMPLATE_CSS = "PageTemplateCSS";
        public const string CLASS_TRANSFORM_ASCX = "TransformationCode";
        public const string CLASS_WEBPART_PROPERTIES = "WebPartProperties";
        public const string CLASS_PAGETEMPLATE_WEBPARTS = "PageTemplateWebParts";

        /// <summary>The prefix of a page's object type; the rest is its page type's class name.</summary>
        public const string COM_DOCUMENT = "cms.document.";

        /// <summary>{0} form object type, {1} field, {2} language, {3} property.</summary>
        public const string COLOBJPROPERTYFORMAT = "{0}.{1}.{2}.{3}";
        public const string OBJPROPERTYNAMEFORMFIELDS = "FormFieldNames";

        /// <summary>{0} the column name.</summary>
        public const string XMLPATHSPECIALFORMAT = "xml:{0}";
    }

    /// <summary>Object-type markers of the compare entries that hold no XML.</summary>
    public static class StageForCompare
    {
        public const string OB_WEBPARTS = "webpartfile";
        public const string CMSFILE = "File";
        public const string OB_METEFILES = "metafile";
        public const string OB_WIDGETS = "widgetfile";
    }

    /// <summary>Object types (lower case) that get their own column rules.</summary>
    public static class ObjectType
    {
        public const string CMS_DOCUMENT = "cms.document";
        public const string CMS_QUERY = "cms.query";
        public const string CMS_PAGETEMPLATE = "cms.pagetemplate";
        public const string CMS_WEBPART = "cms.webpart";
        public const string CMS_WEBPARTLAYOUT = "cms.webpartlayout";
        public const string CMS_CSSSTYLESHEET = "cms.cssstylesheet";
        public const string CMS_USER = "cms.user";
        public const string CMS_WEBPARTCONTAINER = "cms.webpartcontainer";
        public const string CMS_TRANSFORMATION = "cms.transformation";
        public const string CMS_ROLE = "cms.role";
        public const string CMS_SCIMSERVICERESOURCEMAPPING = "cms.scimserviceresourcemapping";
        public const string CMS_WEBFARMSERVER = "cms.webfarmserver";
    }

    /// <summary>Constants of the toolkit shared by its parts.</summary>
    public static partial class ToolkitConstants
    {
        /// <summary>Cache-key prefix of the ID-to-code-name lookup lists, followed by the object type.</summary>
        public const string CachedViewCodeList = "velbeto_codelist_";
    }
}
