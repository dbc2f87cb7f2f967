/*
 * Presents one resource dictionary as a tree node whose children are its merged and theme
 * dictionaries followed by its resources, optionally narrowed by a text filter. The filter can be
 * set through the Filter property, through the editable Filter entry in the property grid, or
 * cleared by the command. Each change refreshes both children and properties.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.ComponentModel;
using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Presentation.FileSystem;
using FirstFloor.XamlSpy.Text;
using FirstFloor.XamlSpy.Xaml;
using System.Windows.Input;

namespace FirstFloor.XamlSpy.Presentation.Resource {

    public class ResourceDictionaryNode : IconNode, ILocalFileNode {

        public ResourceDictionaryNode(IHierarchicalViewModel owner, XamlResourceService service, XamlResourceDictionary dictionary, string displayName = null) : base(owner) {
            _Service = service;
            _Dictionary = dictionary;
            DisplayName = displayName;
            Icon = owner.GetIcon("ResourceDictionary");
            // Without an explicit name, a keyed dictionary shows its key in angle brackets, so key
            // Colors gives "<Colors>"; an unkeyed one gets a name derived from its source.
            if (displayName == null) {
                if (dictionary.Key != null) {
                    DisplayName = TextFormatter.Format("<{0}>", dictionary.Key);
                } else {
                    DisplayName = DisplayNames.GetDisplayName(dictionary.Source, false);
                }
            }
            // One collection is created here and reused by every LoadProperties call, so the
            // change handler is attached only once and keeps working across refreshes.
            _Properties = new PropertyCollection(null);
            _Properties.IsReadOnly = false;
            _Properties.PropertyChanged += new PropertyChangedEventHandler(OnPropertyCollectionPropertyChanged);

            ClearFilterCommand = new RelayCommand(a => OnClearFilter());
        }

        private static readonly PropertyDefinition KeyProperty = PropertyDefinition.Create("Key", null, "Key", null, "Resource key, if directly assigned to the dictionary.", null, true, false, true, null, null, null, null);
        private static readonly PropertyDefinition FilterProperty = PropertyDefinition.Create("Filter", null, "Filter", null, "Filter to search in resources.", null, false, false, true, null, null, null, null);

        private XamlResourceDictionary _Dictionary;
        internal XamlResourceDictionary GetDictionary() {
            return _Dictionary;
        }

        public ICommand ClearFilterCommand { get; private set; }

        private string _Filter;
        public string Filter {
            get {
                return _Filter;
            }
            set {
                // The equality check means that setting the same value again, for example from the
                // property-collection handler, raises no notification and no refresh.
                if (_Filter != value) {
                    _Filter = value;
                    OnPropertyChanged("Filter");
                    Refresh(NodeCapabilities.Nodes | NodeCapabilities.Properties);
                }
            }
        }

        private XamlResourceService _Service;
        private PropertyCollection _Properties;
        protected override PropertyCollection LoadProperties() {
            // Clearing first keeps the reused collection from piling up duplicate entries on each
            // refresh.
            _Properties.ClearProperties();
            _Properties.AddProperty(KeyProperty, _Dictionary.Key);
            _Properties.AddProperty(FilterProperty, Filter);
            return _Properties;
        }

        protected override IEnumerable<Node> LoadNodes() {
            foreach (XamlResourceDictionary dictionary in _Dictionary.MergedDictionaries.OfType<XamlResourceDictionary>()) {
                yield return new ResourceDictionaryNode(Owner, _Service, dictionary);
            }
            foreach (XamlResourceDictionary dictionary in _Dictionary.ThemeDictionaries.OfType<XamlResourceDictionary>()) {
                yield return new ResourceDictionaryNode(Owner, _Service, dictionary);
            }
            IEnumerable<XamlResource> resources;
            // Only null means no filter; any non-null string goes through Search with no limit on
            // the number of results.
            if (Filter != null) {
                resources = _Dictionary.Search(new SearchQuery { SearchTerm = Filter, MaxResults = int.MaxValue }, false);
            } else {
                resources = _Dictionary.Resources;
            }
            // Each resource is paired with its node so that sorting can use the resource's
            // resolved type name and then its key; for example, two resources of one type keyed B
            // and A come out as A, B.
            IEnumerable<ResourceNode> r = resources.Select(r2 => new { Resource = r2, Node = new ResourceNode(Owner, _Service, r2) }).OrderBy(r2 => r2.Resource.ResolvedTypeName).ThenBy(r2 => r2.Resource.Key).Select(r2 => r2.Node);
            foreach (Node r2 in r) {
                yield return r2;
            }
        }
        
        public LocalPath LocalFilePath {
            get {
                return _Dictionary.Source.LocalFilePath;
            }
        }

        private void OnPropertyCollectionPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Only edits to the Filter entry matter here; a value that is not a string becomes a
            // null filter, which shows all resources.
            if (e.PropertyName == FilterProperty.Name) {
                Filter = _Properties.GetPropertyValue(FilterProperty).Value as string;
            }
        }

        private void OnClearFilter() {
            Filter = null;
        }

    }

}
