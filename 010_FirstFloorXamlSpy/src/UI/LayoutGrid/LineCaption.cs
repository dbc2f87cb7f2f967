/*
 * Caption placed by one expression, defaulting to an empty one that calculates to zero.
 */
namespace FirstFloor.XamlSpy.UI.LayoutGrid
{
    class LineCaption : Caption
    {
        public LineCaption()
            : base()
        {
            Position = new ExpressionValue();
        }

        public ExpressionValue Position { get; set; }
    }
}
