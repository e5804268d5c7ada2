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

        /// <summary>The module's code name (its resource), as installed and checked at start.</summary>
        public const string BS_TOOLS_MODULE = "VelbeTo.Tools";

        /// <summary>The folder of the module's pages.</summary>
        public const string BS_TOOLS_CURRENT_FOLDER = "~/CMSModules/VelbeToTools/";

        /// <summary>The module's import package under the site root, without ".xml"; {0} module version, {1} CMS version.</summary>
        public const string BS_TOOLS_ARCHIVE = "App_Data/CMSModules/VelbeTo.Tools/Install/VelbeTo.Tools_Kentico_{1}";

        /// <summary>The dialogs the result grids open for one object: compare details and search details.</summary>
        public const string BS_AUTO_LOOKUP_RESULTS = "~/CMSModules/VelbeToTools/Compare/Comparison_Details.aspx";
        public const string BS_AUTO_SEARCH_RESULTS = "~/CMSModules/GARRENORSearch/UI/Search_Details.aspx";

        /// <summary>The text that marks a column value as virtual (not stored in the database).</summary>
        public const string BS_COLUMN_VIRTUAL = "{%";

        /// <summary>One column row: {0} name, {1} label, {2} value, {3} " virtual" or "", {4} header CSS class.</summary>
        public const string BS_COLUMNS_OUT_FORMAT = "<tr class=\"bs-column{3}\" data-column=\"{0}\"><th class=\"{4}\">{1}</th><td>{2}</td></tr>";
    }
}
