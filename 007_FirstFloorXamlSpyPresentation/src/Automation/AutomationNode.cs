/*
 * Forms the root automation node for a connected app. Its children are the top-level UI Automation
 * elements below the client's root element, each wrapped as an AutomationElementNode.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Automation;
using FirstFloor.XamlSpy.Presentation.Apps;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy.Presentation.Automation {
    public class AutomationNode : ConnectedAppViewNode {
        public AutomationNode(IHierarchicalViewModel owner, Client client)
            : base(owner, client) {
            this.DisplayName = Resources.Automation;
            this.Icon = owner.GetIcon(Resources.Automation);
        }

        /// <summary>
        /// Loads the child nodes.
        /// </summary>
        /// <returns>A list of child nodes.</returns>
        protected override async Task<Node[]> LoadNodesAsync() {
            // Windows Phone clients and remote devices are refused with NotSupportedException
            // instead of returning children.
            if (this.Client.Platform == Platform.WindowsPhone || this.Client.IsRemoteDevice) {
                throw new System.NotSupportedException();
            }

            // A Windows Store client whose Tag contains "Windows.ServerApplication" gets a single
            // message node instead of an element tree.
            if (this.Client.Platform == Platform.WindowsStore && this.Client.Tag != null && this.Client.Tag.Contains("Windows.ServerApplication")) {
                return new Node[] { new TextNode(ResourcesStrings.SearchContractDisabledMessage) };
            }

            // The root element itself gets no node; only its children appear at the top level.
            var root = await this.Client.GetAutomationService().GetRootElementAsync();
            var children = await AutomationService.GetElementsAsync(root);
            return children.Select(this.FromElement).ToArray();
        }

        private AutomationElementNode FromElement(AutomationElement element) {
            return new AutomationElementNode(this.Owner, element);
        }
    }
}
