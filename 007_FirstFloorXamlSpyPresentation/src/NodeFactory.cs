/*
 * Turns remote apps, relay clients, trees and tree objects into explorer nodes, handing each node
 * the imported ExplorerViewModel as its host. The tree and tree-object overloads pick a
 * specialised node class by runtime type tests and fall back to a generic node when no test
 * matches.
 */
using System.ComponentModel.Composition;
using FirstFloor.XamlSpy.Presentation.Apps;
using FirstFloor.XamlSpy.Presentation.Search;

namespace FirstFloor.XamlSpy.Presentation
{
    [Export]
    public class NodeFactory
    {
        /// <summary>
        /// Backing field for Host, which MEF fills through the Import; every factory method passes
        /// it unchanged into the node it builds.
        /// </summary>
        ExplorerViewModel _host;
        [Import]
        ExplorerViewModel Host { get { return _host; } set { _host = value; } }

        public Node CreateNode(RemoteApp app)
        {
            return new RemoteAppNode(Host, app);
        }

        /// <summary>
        /// An app reached through the relay server (ExplorerClient) shows the sections it serves.
        /// </summary>
        public Node CreateNode(Client client)
        {
            return new ConnectedAppNode(Host, client);
        }

        public Node CreateNode(IRemoteTree tree)
        {
            // A VisualTree gets its own node type, and any other IRemoteTree gets the generic
            // RemoteTreeNode.
            var vtree = tree as VisualTree;
            if (vtree != null)
            {
                return new VisualTreeNode(Host, vtree);
            }
            return new RemoteTreeNode(Host, tree);
        }

        /// <summary>
        /// The casts run in a fixed order and the first match wins, so an object passing more than
        /// one test gets the node of the earliest check.
        /// </summary>
        public RemoteTreeObjectNode CreateNode(IRemoteTreeObject o)
        {
            var ao = o as AutomationObject;
            if (ao != null)
            {
                return new AutomationObjectNode(Host, ao);
            }
            var brufo = o as FormsObject;
            if (brufo != null)
            {
                return new FormsObjectNode(Host, brufo);
            }
            var so = o as StorageObject;
            if (so != null)
            {
                return new StorageObjectNode(Host, so);
            }
            var vo = o as VisualObject;
            if (vo != null)
            {
                return new VisualObjectNode(Host, vo);
            }
            return new RemoteTreeObjectNode(Host, o);
        }

        /// <summary>
        /// Mirrors the tree-object overload for search results, carrying the result position into
        /// each node; it has no StorageObject case, so storage objects get
        /// SearchRemoteTreeObjectNode.
        /// </summary>
        public Node CreateSearchNode(IRemoteTreeObject o, int resultPosition)
        {
            var ao = o as AutomationObject;
            if (ao != null)
            {
                return new SearchAutomationObjectNode(Host, ao, resultPosition);
            }
            var brufo = o as FormsObject;
            if (brufo != null)
            {
                return new SearchFormsObjectNode(Host, brufo, resultPosition);
            }
            var vo = o as VisualObject;
            if (vo != null)
            {
                return new SearchVisualObjectNode(Host, vo, resultPosition);
            }
            return new SearchRemoteTreeObjectNode(Host, o, resultPosition);
        }
    }
}
