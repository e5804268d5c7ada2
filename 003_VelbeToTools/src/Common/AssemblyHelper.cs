/*
 * Scans only the assemblies already loaded into the current application domain and returns the
 * first whose simple name matches the given text, ignoring case, or null when none matches; an
 * assembly not yet loaded is never found.
 */
namespace VelbeTo.Tools.Common
{
    using System;
    using System.Reflection;

    public static class AssemblyHelper
    {
        /// <summary>
        /// Get Assembly by given assembly namespace.
        /// </summary>
        /// <param name="assemblyNamespace">Assembly Namespace</param>
        /// <returns></returns>
        public static Assembly GetAssemblyByName(string assemblyNamespace)
        {
            try
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.GetName().Name.Equals(assemblyNamespace, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return assembly;
                    }
                }
                return null;
            }
            catch
            {
                throw;
            }
        }
    }
}
