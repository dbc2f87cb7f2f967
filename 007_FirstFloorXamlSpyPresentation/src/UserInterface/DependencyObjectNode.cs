using System;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.ComponentModel;
using FirstFloor.XamlSpy.Services.Proxy;
using FirstFloor.XamlSpy.Text;

namespace FirstFloor.XamlSpy.Presentation.UserInterface
{
    /// <summary>
    /// An element of an app's UI tree: its children, its properties (which edit the element in the
    /// app), and the place in the source that made it. Selecting the node selects the element in
    /// the app, unless the selection came from the app.
    /// </summary>
    public class DependencyObjectNode : Node, ISourceCodeNode
    {
        private readonly UIServiceProxy service;
        private readonly ObjectInfo dependencyObject;
        private readonly SourceInfo sourceCode;

        public DependencyObjectNode(IHierarchicalViewModel owner, UIServiceProxy service, ObjectInfo dependencyObject)
            : base(owner)
        {
            this.service = service;
            this.dependencyObject = dependencyObject;
            SourceInfo.TryParse(dependencyObject.SourceInfo, out this.sourceCode);
            this.DisplayName = string.IsNullOrEmpty(dependencyObject.Name)
                ? dependencyObject.TypeName
                : TextFormatter.Format("{0} ({1})", dependencyObject.TypeName, TextFormatter.TrimSingleLine(dependencyObject.Name, 50));
            RefreshMenu();
        }

        public ObjectInfo DependencyObject
        {
            get { return this.dependencyObject; }
        }

        public UIServiceProxy Service
        {
            get { return this.service; }
        }

        public SourceInfo SourceCode
        {
            get { return this.sourceCode; }
        }

        public string SourceCodeDisplayName
        {
            get { return this.sourceCode == null ? null : this.sourceCode.DisplayName; }
        }

        private UserInterfaceViewModel UserInterface
        {
            get { return ((ExplorerViewModel)this.Owner).UserInterface; }
        }

        /// <summary>
        /// Shows the expander as the children tell: the loaded ones, or else the count the app gave.
        /// </summary>
        public void RefreshMenu()
        {
            var nodes = GetNodes();
            this.HasNodes = nodes != null ? nodes.Any() : this.dependencyObject.DescendantCount > 0;
        }

        protected override async Task<Node[]> LoadNodesAsync()
        {
            var children = await this.service.GetChildrenAsync(this.dependencyObject);
            return children.Select(c => (Node)new DependencyObjectNode(this.Owner, this.service, c)).ToArray();
        }

        protected override async Task<PropertyCollection> LoadPropertiesAsync()
        {
            var userInterface = this.UserInterface;
            var includeAttached = userInterface.IncludeAttachedProperties;
            var values = await this.service.GetPropertyValuesAsync(this.dependencyObject.Id, includeAttached);
            return await ObjectPropertyCollection.CreateAsync(((ExplorerViewModel)this.Owner).DialogService, this.service, userInterface, this.dependencyObject, values, includeAttached);
        }

        protected override async void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "IsSelected" && this.IsSelected && !this.UserInterface.IsElementSelectionMuted)
            {
                try
                {
                    await this.service.SelectElementAsync(this.dependencyObject, false);
                }
                catch (Exception)
                {
                    // the tree keeps its selection when the app can't follow
                }
            }
        }
    }
}
