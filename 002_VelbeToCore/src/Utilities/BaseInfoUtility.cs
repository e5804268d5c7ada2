/*
 * Looks up CMS objects of a given object type by numeric id or by code name, through the CMS's
 * generic info provider.
 */
using CMS.DataEngine;
using CMS.PortalEngine;
using CMS.SiteProvider;

namespace VelbeTo.Core.Utilities
{
    public static class BaseInfoUtility
    {
        public static BaseInfo GetInfoById(string type, string id)
        {
            // The id is parsed with int.Parse, so a non-numeric or empty id throws FormatException
            // and a null id throws ArgumentNullException.
            return GetInfoById(type, int.Parse(id));
        }

        public static BaseInfo GetInfoById(string type, int id)
        {
            return BaseAbstractInfoProvider.GetInfoById(type, id, false);
        }

        public static BaseInfo GetInfoByName(string type, string objectCodeName)
        {
            return BaseAbstractInfoProvider.GetInfoByName(type, objectCodeName, false);
        }
    }
}
