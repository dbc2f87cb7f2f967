using System;
using System.Collections.Generic;
using System.IO;
using Mono.Cecil;

namespace FirstFloor.XamlSpy.Xaml {

    /// <summary>
    /// Reads a set of assemblies with Mono.Cecil and resolves the references between them by name,
    /// so that base types can be followed from one assembly into another.
    /// </summary>
    internal class AssemblyLoader : IAssemblyResolver {

        /// <summary>
        /// By simple name; the first assembly of a name wins.
        /// </summary>
        private Dictionary<string, AssemblyDefinition> assemblies = new Dictionary<string, AssemblyDefinition>(StringComparer.OrdinalIgnoreCase);

        private AssemblyLoader() {
        }

        public static AssemblyLoader Create(string[] paths) {
            if (paths == null)
                throw new ArgumentNullException("paths");

            AssemblyLoader loader = new AssemblyLoader();
            foreach (string path in paths) {
                if (!File.Exists(path))
                    continue;
                AssemblyDefinition assembly;
                try {
                    // Read into memory, so no file stays open in the build process.
                    assembly = AssemblyDefinition.ReadAssembly(path, new ReaderParameters { AssemblyResolver = loader, InMemory = true });
                } catch (BadImageFormatException) {
                    // not a .NET assembly
                    continue;
                }
                if (!loader.assemblies.ContainsKey(assembly.Name.Name))
                    loader.assemblies.Add(assembly.Name.Name, assembly);
            }
            return loader;
        }

        public IEnumerable<AssemblyDefinition> GetAssemblies() {
            return this.assemblies.Values;
        }

        /// <summary>
        /// An assembly outside the set resolves to null, so a type whose base lies there is
        /// simply not followed further.
        /// </summary>
        public AssemblyDefinition Resolve(AssemblyNameReference name) {
            AssemblyDefinition assembly;
            this.assemblies.TryGetValue(name.Name, out assembly);
            return assembly;
        }

        public AssemblyDefinition Resolve(AssemblyNameReference name, ReaderParameters parameters) {
            return this.Resolve(name);
        }

        public void Dispose() {
            foreach (AssemblyDefinition assembly in this.assemblies.Values)
                assembly.Dispose();
            this.assemblies.Clear();
        }
    }
}
