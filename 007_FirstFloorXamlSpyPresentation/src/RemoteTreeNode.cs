/*
 * Represents one tree of a remote app, with its own label and icon for the automation and visual
 * trees and the raw tree name otherwise. Expanding it fetches the tree's root objects and turns
 * them into child nodes, or shows a placeholder text node when none come back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy.Presentation
{
    public class RemoteTreeNode : IconNode
    {
        IRemoteTree tree;

        public RemoteTreeNode(ITreeViewModel owner, IRemoteTree tree)
            : base(owner)
        {
            this.tree = tree;

            if (tree.Name == ServiceNames.Automation)
            {
                DisplayName = Framework.Automation;
                Icon = owner.GetIcon(Media.IconNames.UIAutomation);
            }
            else if (tree.Name == ServiceNames.Visual)
            {
                DisplayName = Framework.VisualTree;
                Icon = owner.GetIcon(Media.IconNames.VisualTree);
            }
            else
            {
                DisplayName = tree.Name;
            }
        }

        protected IRemoteTree Tree { get { return tree; } }

        protected async override Task<Node[]> LoadNodesAsync()
        {
            // In show-all-apps mode only VisualTreeNode subclasses load real content; every other
            // tree shows a single error node asking the user to attach.
            if (((ExplorerViewModel)Owner).Config.Explorer.ShowAllApps && this as VisualTreeNode == null)
            {
                return new Node[] { new ErrorNode(Strings.NeedToAttachToApp) };
            }

            // Requests at most 100 root objects starting at index 0; objects beyond that are not
            // loaded here.
            var objects = await tree.GetRootObjectsAsync(0, 100);

            // Both a null result and an empty one fall through to the placeholder node.
            if (objects != null && objects.Any())
                return await this.CreateNodesAsync(objects);

            return new Node[] { new TextNode(Strings.EmptyTWindow) };
        }
    }
}
