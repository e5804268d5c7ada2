/*
 * Finds which of an extension's declared dependencies have no installed module, checked by module
 * name; ImportUtility imports those first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using VelbeTo.Core.Abstractions;

namespace VelbeTo.Core.Utilities
{
    public static class ExtensionUtility
    {
        public static List<IExtension> GetMissingDependencies(IExtension extension)
        {
            return extension.ExtensionDependencies.Where(e => !ModuleUtility.ModuleExists(e.ModuleName)).ToList();
        }
    }
}
