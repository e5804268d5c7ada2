/*
 * Lists an assembly's types without failing when some of them cannot be loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VelbeTo.Core.Extensions
{
    public static class AssemblyExtenstion
    {
        public static IEnumerable<Type> GetLoadableTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // The exception's Types array holds null where a type failed to load, so only the
                // types that did load are returned.
                return e.Types.Where(t => t != null);
            }
        }
    }
}
