using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Provides a set of extension methods for the <see cref="Assembly"/> class.
    /// </summary>
    public static partial class AssemblyExtensions
    {
        /// <summary>
        /// Gets a collection of exported types defined in the assembly.
        /// If the assembly contains types that could not be loaded due to missing
        /// references, this method will not throw an error. Instead the resulting collection
        /// will only contain the types that could be resolved.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns>A collection of exported types defined in the given assembly.</returns>
        public static IEnumerable<Type> GetExportedTypesEx(this Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");
            try
            {
                // Dynamic assemblies throw NotSupportedException here, which the general catch
                // below turns into an empty result.
                return assembly.GetExportedTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Types holds a null slot for each type that failed to load; dropping them keeps
                // the types that did resolve.
                return e.Types.Where(type => type != null);
            }
            catch (Exception)
            {
                return Enumerable.Empty<Type>();
            }
        }

        /// <summary>
        /// Returns whether the assembly is the same or has the reference assembly.
        /// </summary>
        public static bool? IsOrHasReference(this Assembly assembly, Assembly refAssembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");
            if (refAssembly == null)
                throw new ArgumentNullException("refAssembly");
            // Compares simple names only, and only direct references, so a dependency reached
            // through another assembly is not found. Never returns null despite the nullable
            // result.
            var name = refAssembly.GetName().Name;
            return assembly.GetName().Name == name || assembly.GetReferencedAssemblies().Select(a => a.Name).Contains(name);
        }

        /// <summary>
        /// Gets the assembly file version.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        public static string GetFileVersion(this Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");
            var fileVersionAttribute =  (AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyFileVersionAttribute));
            // Null when the assembly carries no AssemblyFileVersionAttribute.
            return fileVersionAttribute != null ? fileVersionAttribute.Version : null;
        }
    }
}
