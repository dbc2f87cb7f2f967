/*
 * Builds the top level of the resource tree: first one container per distinct assembly that
 * supplies a root dictionary, sorted by assembly name, then every dictionary that has an opened
 * dictionary, sorted by source.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.ComponentModel;
using FirstFloor.XamlSpy.Xaml;

namespace FirstFloor.XamlSpy.Presentation.Resource {
    public class DictionariesNode : Node {

        public DictionariesNode(IHierarchicalViewModel owner, XamlResourceService service) : base(owner) {
            _Service = service;
            DisplayName = "Dictionaries";
        }

        private XamlResourceService _Service;

        /// <summary>
        /// Because this is an iterator, the service is queried only when the children are
        /// enumerated, and the assembly containers are always yielded before the opened
        /// dictionaries.
        /// </summary>
        protected override IEnumerable<Node> LoadNodes() {
            IEnumerable<XamlResourceDictionary> rootDictionaries = _Service.Where(d => d.RootResource == null);
            // Distinct collapses several root dictionaries from one assembly into a single
            // container; for example, three roots spread over two assemblies give two container
            // nodes.
            IEnumerable<AssemblyContainerNode> externalDictionaries = rootDictionaries.Select(d => d.Source.Assembly).Distinct().OrderBy(d => d.Name).Select(GetAssemblyContainerNode);
            foreach (Node d in externalDictionaries) {
                yield return d;
            }
            IEnumerable<ResourceDictionaryNode> internalDictionaries = _Service.Where(d => d.GetOpenedDictionary() != null).OrderBy(d => d.Source.Source).Select(GetDictionaryNode);
            foreach (Node d in internalDictionaries) {
                yield return d;
            }
        }

        private AssemblyContainerNode GetAssemblyContainerNode(Reflection.AssemblyInfo d) {
            return new AssemblyContainerNode(Owner, _Service, d);
        }

        private ResourceDictionaryNode GetDictionaryNode(XamlResourceDictionary d) {
            return new ResourceDictionaryNode(Owner, _Service, d);
        }

    }

}
