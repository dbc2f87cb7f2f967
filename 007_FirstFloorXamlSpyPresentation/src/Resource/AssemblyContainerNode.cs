using System;
using System.Collections.Generic;
using System.Linq;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.ComponentModel;
using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Presentation.FileSystem;
using FirstFloor.XamlSpy.Reflection;
using FirstFloor.XamlSpy.Xaml;
using System.Threading.Tasks;

namespace FirstFloor.XamlSpy.Presentation.Resource {

    public class AssemblyContainerNode : IconNode, IDecompilable, ILocalFileNode {

        public AssemblyContainerNode(IHierarchicalViewModel owner, XamlResourceService service, AssemblyInfo assembly) : base(owner) {
            _Service = service;
            _Assembly = assembly;

            DisplayName = assembly.Name;
            Icon = owner.GetIcon("Reference");
        }

        private XamlResourceService _Service;
        private AssemblyInfo _Assembly;
        internal AssemblyInfo GetAssembly() {
            return _Assembly;
        }

        public LocalPath LocalFilePath {
            get { return _Assembly.LocalFilePath; }
        }

        protected override PropertyCollection LoadProperties() {
            PropertyCollection p = new PropertyCollection(null);
            p.AddProperty(AssemblyFileNode.NameProperty, _Assembly.Name);
            p.AddProperty(AssemblyFileNode.VersionProperty, _Assembly.Version);
            p.AddProperty(AssemblyFileNode.CultureProperty, _Assembly.Culture);
            p.AddProperty(AssemblyFileNode.PublicKeyTokenProperty, _Assembly.PublicKeyToken);
            p.AddProperty(AssemblyFileNode.FullNameProperty, _Assembly.FullName);
            // The local path is listed only when the assembly file is not in temporary storage.
            if (!_Assembly.LocalFilePath.InTempStorage) {
                p.AddProperty(FileSystemEntryNode.LocalPathProperty, _Assembly.LocalFilePath.Path);
            }
            return p;
        }

        /// <summary>
        /// Every dictionary whose source assembly matches is listed, including ones that have a
        /// RootResource, not only the root dictionaries that led to this container being created.
        /// </summary>
        protected override IEnumerable<Node> LoadNodes() {
            return _Service
                .Where(GetDictionariesInAssembly)
                .OrderBy(d => d.Source.Source)
                .Select(GetDictionaryNode);
        }

        public bool CanDecompile(IDecompiler decompiler) {
            return true;
        }

        public Task DecompileAsync(IDecompiler decompiler) {
            return Task.Factory.StartNew(() => {
                foreach (XamlResourceDictionary dictionary in _Service.Where(GetDictionariesInAssembly)) {
                    new ResourceDictionaryNode(Owner, _Service, dictionary).DecompileAsync(decompiler);
                }
            });
        }
        
        /// <summary>
        /// Matching uses the == operator on AssemblyInfo, so the result depends on how that type
        /// compares instances.
        /// </summary>
        private bool GetDictionariesInAssembly(XamlResourceDictionary d) {
            return d.Source.Assembly == _Assembly;
        }

        private ResourceDictionaryNode GetDictionaryNode(XamlResourceDictionary d) {
            return new ResourceDictionaryNode(Owner, _Service, d);
        }

    }

}
