/*
 * Serves as the search counterpart of RemoteAppNode, showing the app's name and icon and starting
 * expanded. When it loads, it creates one SearchRemoteTreeNode per tree, each carrying the search
 * term, in RemoteAppNode's sort order. Unlike RemoteAppNode it keeps no cache, so every load
 * queries the app's trees again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace FirstFloor.XamlSpy.Presentation.Search
{
    public class SearchRemoteAppNode : IconNode
    {
        private RemoteApp app;
        private string searchTerm;

        public SearchRemoteAppNode(ITreeViewModel owner, RemoteApp app, string searchTerm)
            : base(owner)
        {
            this.app = app;
            this.searchTerm = searchTerm;
            DisplayName = app.Name;
            Icon = owner.GetIcon(Media.IconNames.GetIconNameForPlatform(app.Platform));
            // Starts expanded so the per-tree results load and show without a click.
            IsExpanded = true;
        }

        public RemoteApp App
        {
            get { return app; }
        }

        protected async override Task<Node[]> LoadNodesAsync()
        {
            var trees = await app.GetTreesAsync();
            return (from tree in trees
                    orderby RemoteAppNode.GetSortPosition(tree.Name)
                    select CreateSearchRemoteTreeNode(tree)).ToArray();
        }

        private SearchRemoteTreeNode CreateSearchRemoteTreeNode(IRemoteTree tree)
        {
            // Each tree node gets the same search term this app node was created with.
            return new SearchRemoteTreeNode((ITreeViewModel)Owner, tree, searchTerm);
        }
    }
}
