/*
 * A search hit in a remote object tree that keeps its zero-based place in the result list and
 * shows no children.
 */
namespace FirstFloor.XamlSpy.Presentation.Search
{
    public class SearchRemoteTreeObjectNode
        : RemoteTreeObjectNode,
        ISearchRemoteTreeObjectNode
    {
        private readonly int resultPosition;

        public SearchRemoteTreeObjectNode(ITreeViewModel owner, IRemoteTreeObject o, int resultPosition)
            : base(owner, o)
        {
            this.resultPosition = resultPosition;
            // HasNodes is cleared so the hit is shown as a leaf, even when the object itself has
            // children.
            this.HasNodes = false;
        }

        public int ResultPosition
        {
            get { return this.resultPosition; }
        }
    }
}
