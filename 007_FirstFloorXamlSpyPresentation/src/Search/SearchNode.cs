/*
 * Acts as the root node of a search. StartSearch stores the term, renames and expands the node,
 * and reloads its children. The children are one SearchRemoteAppNode per explorer-service app,
 * followed by one container per ConnectedAppNode root holding storage or UI search nodes chosen by
 * the client's capabilities. It also listens for app disconnects and removes the matching app's
 * result node.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FirstFloor.XamlSpy.Presentation.Apps;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Client;
using FirstFloor.XamlSpy.Text;

namespace FirstFloor.XamlSpy.Presentation.Search
{
    public class SearchNode : IconNode, IRootNode
    {
        private string searchTerm;

        public SearchNode(ExplorerViewModel owner) : base(owner)
        {
            Icon = owner.GetIcon(Media.IconNames.Magnify);
            var clientService = ServiceProvider.GetService<ClientService>();
            clientService.AppDisconnected += AppDisconnected;
        }

        private void AppDisconnected(object sender, AppDisconnectedEventArgs e)
        {
            // GetNodes is null before the children load, in which case there is nothing to remove.
            var searchNodes = GetNodes();
            var appNode =
                (searchNodes == null
                     ? null
                     : searchNodes.OfType<SearchRemoteAppNode>()
                                 .Where(itemNode => (itemNode.App == e.App))
                                 .FirstOrDefault());

            if (appNode != null)
                RemoveNodes(appNode);
        }

        public void StartSearch(string searchTerm)
        {
            // Must be stored before RefreshNodes, because LoadNodes and LoadMembers read the term.
            this.searchTerm = searchTerm;
            DisplayName = TextFormatter.Format(Search.Properties.Resources.TextSearchDisplayName, searchTerm);
            IsExpanded = true;
            RefreshNodes();
        }

        #region Display

        static readonly MemberDefinition SearchTextMember =
            MemberDefinition.Create(
                Search.Properties.Resources.Search, null, DisplayCategories.General, null, true);

        protected override MemberDictionary LoadMembers()
        {
            var members = base.LoadMembers();
            members.SetValue(SearchTextMember, searchTerm);
            return members;
        }

        #endregion

        #region Load nodes stuff
        /// <summary>
        /// Runs as an iterator, so the app nodes and containers are created only as the result is
        /// enumerated.
        /// </summary>
        protected override IEnumerable<Node> LoadNodes()
        {
            var service = ((ExplorerViewModel)Owner).Service;
            foreach (var app in service.Apps)
            {
                yield return new SearchRemoteAppNode((ITreeViewModel)Owner, app, searchTerm);
            }
            // The apps reached through the relay server are searched in the sections they serve.
            foreach (var appNode in Owner.RootNodes.OfType<ConnectedAppNode>().ToArray())
            {
                yield return new ContainerNode(Owner, appNode.DisplayName, CreateSearchNodes(appNode));
            }
        }

        private IEnumerable<Node> CreateSearchNodes(ConnectedAppNode appNode)
        {
            var capabilities = appNode.Client.GetCapabilities();
            // Capabilities are bit flags: an app with both gets a storage node then a UI node, and
            // an app with neither gets an empty container.
            if ((capabilities & ClientCapabilities.Storage) > 0)
                yield return new SearchStorageNode(Owner, appNode, searchTerm);
            if ((capabilities & ClientCapabilities.UserInterface) > 0)
                yield return new SearchUserInterfaceNode(Owner, appNode, searchTerm);
        }
        #endregion
    }
}
