/*
 * Runs a search over a remote tree and exposes the hits as child nodes, along with a status
 * message. The constructor stores the term and starts loading. LoadNodesAsync, the override that
 * supplies the children, queries the tree and turns each hit into a search node through the
 * owner's NodeFactory. It sets ResultMessage for hits, for no hits and for a failure.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Text;

namespace FirstFloor.XamlSpy.Presentation.Search
{
    public class SearchRemoteTreeNode : RemoteTreeNode
    {
        private readonly string searchTerm;
        private string resultMessage;

        public SearchRemoteTreeNode(ITreeViewModel owner, IRemoteTree tree, string searchTerm)
            : base(owner, tree)
        {
            // LoadNodesAsync reads searchTerm, so it is assigned before GetNodesAsync is called.
            this.searchTerm = searchTerm;
            this.GetNodesAsync();
            // Only visual trees start expanded.
            this.IsExpanded = tree is VisualTree;
        }

        public String ResultMessage
        {
            get { return this.resultMessage; }
            private set
            {
                if (this.resultMessage != value)
                {
                    this.resultMessage = value;
                    OnPropertyChanged("ResultMessage");
                }
            }
        }

        protected async override Task<Node[]> LoadNodesAsync()
        {
            // Cleared first so a message from an earlier load does not stay visible while this
            // search runs.
            this.ResultMessage = null;
            try
            {
                var searchResults = await this.Tree.SearchAsync(this.searchTerm, null, 0, 100);
                if (searchResults.Any())
                {
                    this.ResultMessage = TextFormatter.FormatQuantity(searchResults.Count, "{0} result", "{0} results");
                    var nodeFactory = ((ITreeViewModel)this.Owner).NodeFactory;
                    // Select passes each hit's zero-based index as its result position, so the
                    // third hit gets 2.
                    return searchResults.Select((n, i) => nodeFactory.CreateSearchNode(n, i)).ToArray();
                }
                else
                {
                    this.ResultMessage = "No results were found";
                    return null;
                }
            }
            catch (Exception)
            {
                this.ResultMessage = "An error occurred while searching, for more informtion see the error log";
                // The exception is rethrown after the message is set, so the caller still sees the
                // failure.
                throw;
            }

        }
    }
}
