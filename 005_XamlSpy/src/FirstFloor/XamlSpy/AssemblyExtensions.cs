/*
 * Lists an assembly's exported types without letting load failures reach the caller. If some types
 * fail to load, the ones that loaded are returned. Any other exception yields an empty array.
 */
namespace FirstFloor.XamlSpy
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;

    public static partial class AssemblyExtensions
    {
        /// <summary>
        /// Lets the debugger treat this method as non-user code.
        /// </summary>
        [DebuggerNonUserCode]
        public static IEnumerable<Type> GetExportedTypesSafe(this Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }

            try
            {
                return assembly.GetExportedTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // ex.Types has null entries for the types that failed to load.
                return ex.Types.Where(x => x != null);
            }
            catch (Exception)
            {
                return new Type[0];
            }
        }
    }
}
