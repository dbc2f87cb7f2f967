namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Text in a tree that tells why children couldn't be shown.
    /// </summary>
    public class ErrorNode : TextNode
    {
        public ErrorNode(string message)
            : base(message)
        {
        }
    }
}
