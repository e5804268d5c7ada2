// Stand-in for Kentico CMS (CMS.Modules, CMS.PortalEngine, CMS.Membership): UI elements of the admin
// screens, kept as "cms.uielement" objects of the store with these plain columns:
//   ElementID (int), ElementGUID (guid), ElementName (code name, unique within its resource),
//   ElementDisplayName, ElementResourceID (the cms.resource it belongs to), ElementParentID (0 = top),
//   ElementOrder (int), ElementIsApplication (bool: opened as an application), and
//   ElementTargetURL (the page of the element, "~/..." or absolute).
// An element's URL is its ElementTargetURL; only a global administrator is authorised for UI elements.
using System;
using System.Linq;
using CMS.DataEngine;
using CMS.Helpers;

namespace CMS.Modules
{
    public partial class UIElementInfo : AbstractInfo<UIElementInfo>
    {
        public const string OBJECT_TYPE = "cms.uielement";
        public static ObjectTypeInfo TYPEINFO = new ObjectTypeInfo(OBJECT_TYPE, "CMS.UIElement", "ElementID", "ElementName", "ElementDisplayName", "ElementGUID", "ElementLastModified", null, "ElementParentID", OBJECT_TYPE) { ResourceIDColumn = "ElementResourceID" };

        public UIElementInfo() : base(TYPEINFO) { }

        public int ElementID { get => GetIntegerValue(nameof(ElementID), 0); set => SetValue(nameof(ElementID), value); }
        public Guid ElementGUID { get => GetGuidValue(nameof(ElementGUID), Guid.Empty); set => SetValue(nameof(ElementGUID), value); }
        public string ElementName { get => GetStringValue(nameof(ElementName), string.Empty); set => SetValue(nameof(ElementName), value); }
        public string ElementDisplayName { get => GetStringValue(nameof(ElementDisplayName), string.Empty); set => SetValue(nameof(ElementDisplayName), value); }
        public int ElementResourceID { get => GetIntegerValue(nameof(ElementResourceID), 0); set => SetValue(nameof(ElementResourceID), value); }
        public int ElementParentID { get => GetIntegerValue(nameof(ElementParentID), 0); set => SetValue(nameof(ElementParentID), value); }
        public int ElementOrder { get => GetIntegerValue(nameof(ElementOrder), 0); set => SetValue(nameof(ElementOrder), value); }
        public string ElementTargetURL { get => GetStringValue(nameof(ElementTargetURL), string.Empty); set => SetValue(nameof(ElementTargetURL), value); }
        public bool IsApplication { get => GetBooleanValue("ElementIsApplication", false); set => SetValue("ElementIsApplication", value); }
    }

    public partial class UIElementInfoProvider : AbstractInfoProvider<UIElementInfo, UIElementInfoProvider>
    {
        private static System.Collections.Generic.IEnumerable<UIElementInfo> Elements() => InfoStore.All(UIElementInfo.OBJECT_TYPE).OfType<UIElementInfo>();

        /// <summary>The element of that name in the resource of that ID, or null.</summary>
        public static UIElementInfo GetUIElementInfo(int resourceId, string elementName) =>
            Elements().FirstOrDefault(e => e.ElementResourceID == resourceId && string.Equals(e.ElementName, elementName, StringComparison.OrdinalIgnoreCase));

        /// <summary>The element of that name in the resource of that code name, or null.</summary>
        public static UIElementInfo GetUIElementInfo(string resourceName, string elementName)
        {
            ResourceInfo resource = ResourceInfoProvider.GetResourceInfo(resourceName);
            return resource == null ? null : GetUIElementInfo(resource.ResourceID, elementName);
        }

        /// <summary>The resource's top element: the first (by order, then ID) whose parent is not an element of the same resource.</summary>
        public static UIElementInfo GetModuleTopUIElement(int resourceId)
        {
            var elements = Elements().Where(e => e.ElementResourceID == resourceId).ToList();
            return elements.Where(e => !elements.Any(p => p.ElementID == e.ElementParentID))
                .OrderBy(e => e.ElementOrder).ThenBy(e => e.ElementID).FirstOrDefault();
        }
    }

    public static partial class ApplicationUrlHelper
    {
        /// <summary>The page of an application element: its target URL.</summary>
        public static string GetApplicationUrl(UIElementInfo element) => GetElementUrl(element);

        /// <summary>The page of an element: its target URL, or null when it has none.</summary>
        public static string GetElementUrl(UIElementInfo element)
        {
            string url = element?.ElementTargetURL;
            return string.IsNullOrEmpty(url) ? null : url;
        }
    }
}

namespace CMS.PortalEngine
{
    public static partial class UIContextHelper
    {
        /// <summary>
        /// The resolved URL of the resource's element, with the current object (the objectid of the current request)
        /// and the additional query if given; null when the element or its URL is missing.
        /// </summary>
        public static string GetElementUrl(string resourceName, string elementName, string additionalQuery = null)
        {
            string url = CMS.Modules.ApplicationUrlHelper.GetElementUrl(CMS.Modules.UIElementInfoProvider.GetUIElementInfo(resourceName, elementName));
            if (url == null) return null;
            string objectId = QueryHelper.GetString("objectid", null);
            return URLHelper.AppendQuery(URLHelper.AppendQuery(URLHelper.ResolveUrl(url), objectId == null ? null : QueryHelper.BuildQuery("objectid", objectId)), additionalQuery);
        }
    }
}

namespace CMS.Membership
{
    public partial class UserInfo
    {
        /// <summary>The stand-in has no roles: a global administrator is authorised for every UI element, other users for none.</summary>
        public bool IsAuthorizedPerUIElement(string resourceName, string elementName, string siteName) => IsGlobalAdministrator;
    }
}
