/*
 * Shows a forms object as a flat search hit that records its position in the result list and
 * offers no children to expand.
 */
namespace FirstFloor.XamlSpy.Presentation.Search
{
    public class SearchFormsObjectNode : FormsObjectNode, ISearchRemoteTreeObjectNode
    {
        private readonly int resultPosition;

        public SearchFormsObjectNode(ITreeViewModel owner, FormsObject o, int resultPosition) : base(owner, o)
        {
            this.resultPosition = resultPosition;
            HasNodes = false;
        }

        public int ResultPosition { get { return resultPosition; } }
    }
}
