/*
 * Turns a module code name, and optionally a UI element name, into a resolved admin URL, returning
 * null as soon as a lookup finds nothing. The extension overload only guards the module name and
 * delegates to the string overload.
 */
using VelbeTo.Core;
using VelbeTo.Tools.Extensions;

using CMS.Modules;

namespace VelbeTo.Tools.Utilities
{
    public static class ApplicationUtility
    {
        public static string GetApplicationUrl(RepositoryExtension extension, string elementName = null)
        {
            // A null extension or an empty module name returns null before any lookup.
            if (string.IsNullOrEmpty(extension?.ModuleName))
            {
                return null;
            }

            return GetApplicationUrl(extension?.ModuleName, elementName);
        }

        public static string GetApplicationUrl(string moduleName, string elementName = null)
        {
            // give me the module info
            var moduleInfo = ResourceInfoProvider.GetResourceInfo(moduleName);
            if (moduleInfo == null)
            {
                return null;
            }

            UIElementInfo uiElementInfo = null;

            var resourceId = 0;
            resourceId = moduleInfo.ResourceID;

            //give me the UIElementInfo if we have the element name
            if (!string.IsNullOrEmpty(elementName))
            {
                // An element name that is not found falls through to the module's top element
                // instead of failing.
                uiElementInfo = UIElementInfoProvider.GetUIElementInfo(resourceId, elementName);
            }

            // if not found, try to get the module top UIElement
            if (uiElementInfo == null)
            {
                uiElementInfo = UIElementInfoProvider.GetModuleTopUIElement(resourceId);
                if (uiElementInfo == null)
                {
                    return null;
                }
            }
            
            // Application elements and plain elements use different URL builders. An empty result
            // from either returns null.
            var elementUrl = uiElementInfo.IsApplication
                ? ApplicationUrlHelper.GetApplicationUrl(uiElementInfo)
                : ApplicationUrlHelper.GetElementUrl(uiElementInfo);

            if (string.IsNullOrEmpty(elementUrl))
            {
                return null;
            }

            // return resolved url
            return UrlHelper.ResolveUrl(elementUrl);
        }
    }
}
