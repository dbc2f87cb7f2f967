using System;
using System.Linq;
using System.Reflection;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Provides a set of extension methods for <see cref="AppDomain"/>.
    /// </summary>
    internal static class AppDomainExtensions
    {
        /// <summary>
        /// Gets an assembly with a given name from the specified application domain.
        /// </summary>
        /// <param name="appDomain">The application domain.</param>
        /// <param name="name">The assembly name.</param>
        /// <returns>The assembly.</returns>
        public static Assembly GetAssembly(this AppDomain appDomain, string name)
        {
            // Matches on the simple assembly name only, ignoring version, culture and key, so with
            // several versions loaded the first one GetAssemblies returns wins.
            if (appDomain == null)
                throw new ArgumentNullException("appDomain");
            if (name == null)
                throw new ArgumentNullException("name");

            Assembly assembly = appDomain.GetAssemblies()
                .Select(a => new { Assembly = a, AssemblyName = new AssemblyName(a.FullName) })
                .Where(a => a.AssemblyName.Name == name)
                .Select(a => a.Assembly)
                .FirstOrDefault();
            // A missing assembly is an error here, not a null result; callers get a plain
            // Exception naming it.
            if (assembly == null)
                throw new Exception(TextFormatter.Format("Could not find assembly {0}", name));
            return assembly;
        }

        /// <summary>
        /// Gets a type with the given full name from the specified assembly.
        /// </summary>
        /// <param name="appDomain">The application domain.</param>
        /// <param name="assemblyName">The name of the assembly to search for the type.</param>
        /// <param name="typeFullName">The full name of the type to find.</param>
        /// <returns>The type.</returns>
        public static Type GetType(this AppDomain appDomain, string assemblyName, string typeFullName)
        {
            // Only exported types are searched, and the full name must match exactly, including
            // case. Types that fail to load are skipped, so they are reported as not found.
            Type type = GetAssembly(appDomain, assemblyName)
                .GetExportedTypesEx()
                .FirstOrDefault(t => t.FullName == typeFullName);
            if (type == null)
                throw new Exception(TextFormatter.Format("Type {0} not found in assembly {1}", typeFullName, assemblyName));
            return type;
        }
    }
}
