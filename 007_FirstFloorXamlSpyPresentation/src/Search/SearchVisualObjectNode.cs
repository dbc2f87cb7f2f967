/*
 * Visual-tree counterpart of SearchRemoteTreeObjectNode: a visual object hit that keeps its result
 * position and shows no children. As a VisualObjectNode it can still be rendered and selected
 * remotely.
 */
using FirstFloor.XamlSpy.Presentation.Search;

namespace FirstFloor.XamlSpy.Presentation.Search
{
    public class SearchVisualObjectNode
        : VisualObjectNode,
        ISearchRemoteTreeObjectNode
    {
        private readonly int resultPosition;

        public SearchVisualObjectNode(ITreeViewModel owner, VisualObject o, int resultPosition)
            : base(owner, o)
        {
            this.resultPosition = resultPosition;
            this.HasNodes = false;
        }

        public int ResultPosition
        {
            get { return this.resultPosition; }
        }
    }
}
