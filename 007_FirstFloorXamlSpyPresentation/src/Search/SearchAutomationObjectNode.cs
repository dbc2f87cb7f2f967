/*
 * Shows an automation object as a flat search hit that records its position in the result list and
 * offers no children to expand.
 */
namespace FirstFloor.XamlSpy.Presentation.Search
{
    public class SearchAutomationObjectNode : AutomationObjectNode, ISearchRemoteTreeObjectNode
    {
        private readonly int resultPosition;

        public SearchAutomationObjectNode(ITreeViewModel owner, AutomationObject o, int resultPosition) : base(owner, o)
        {
            this.resultPosition = resultPosition;
            HasNodes = false;
        }

        public int ResultPosition { get { return resultPosition; } }
    }
}
