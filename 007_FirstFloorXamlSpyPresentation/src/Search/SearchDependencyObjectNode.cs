using FirstFloor.XamlSpy.Presentation.UserInterface;
using FirstFloor.XamlSpy.Services.Proxy;

namespace FirstFloor.XamlSpy.Presentation.Search
{
    /// <summary>
    /// An element found in a connected app's UI; it keeps its position in the results and shows no
    /// children.
    /// </summary>
    public class SearchDependencyObjectNode : DependencyObjectNode
    {
        private readonly int resultPosition;

        public SearchDependencyObjectNode(IHierarchicalViewModel owner, UIServiceProxy service, ObjectInfo dependencyObject, int resultPosition)
            : base(owner, service, dependencyObject)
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
