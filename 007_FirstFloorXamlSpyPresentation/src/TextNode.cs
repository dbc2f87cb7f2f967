/*
 * A disabled, childless node with no owner that only shows a line of text.
 */
namespace FirstFloor.XamlSpy.Presentation
{
    public class TextNode
        : Node
    {
        public TextNode(string displayName)
            : base(null)
        {
            this.DisplayName = displayName;
            this.IsEnabled = false;
            this.HasNodes = false;
        }
    }
}
