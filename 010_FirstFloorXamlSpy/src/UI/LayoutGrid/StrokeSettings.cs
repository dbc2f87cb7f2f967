/*
 * Holds stroke settings for shapes and copies them onto a Shape through Apply. The defaults are a
 * one-unit semi-transparent gray line with flat caps, miter joins and no dashes. Setting
 * StrokeThickness also recomputes Offset.
 */
using Windows.UI.Xaml.Media;
using Windows.UI;
using Windows.UI.Xaml.Shapes;

namespace FirstFloor.XamlSpy.UI.LayoutGrid
{
    class StrokeSettings
    {
        private double offset;
        private double strokeThickness;
        public StrokeSettings()
        {
            Stroke = new SolidColorBrush(Color.FromArgb(144, 160, 160, 160));
            StrokeDashArray = null;
            StrokeDashCap = PenLineCap.Flat;
            StrokeDashOffset = 0.0;
            StrokeEndLineCap = PenLineCap.Flat;
            StrokeLineJoin = PenLineJoin.Miter;
            StrokeMiterLimit = 1.0;
            StrokeStartLineCap = PenLineCap.Flat;
            StrokeThickness = 1.0;
        }

        public Brush Stroke { get; set; }
        public DoubleCollection StrokeDashArray { get; set; }
        public PenLineCap StrokeDashCap { get; set; }
        public double StrokeDashOffset { get; set; }
        public PenLineCap StrokeEndLineCap { get; set; }
        public PenLineJoin StrokeLineJoin { get; set; }
        public double StrokeMiterLimit { get; set; }
        public PenLineCap StrokeStartLineCap { get; set; }
        public double StrokeThickness
        {
            get { return strokeThickness; }
            set
            {
                strokeThickness = value;
                // Offset is 0 for even thicknesses and 0.5 otherwise, including fractional ones: 1
                // gives 0.5, 2 gives 0, and 1.5 gives 0.5.
                offset = value % 2 == 0 ? 0 : .5;
            }
        }

        public double Offset
        {
            get { return offset; }
        }

        /// <summary>
        /// Overwrites every stroke property on the shape. The dash array is cleared first, so a
        /// reused shape without dashes loses any old pattern. If dashes are set, they are copied
        /// into a new DoubleCollection, so each shape gets its own collection instead of the
        /// instance held here.
        /// </summary>
        public void Apply(Shape shape)
        {
            shape.Stroke = Stroke;
            shape.StrokeDashArray = null;
            shape.StrokeDashCap = StrokeDashCap;
            shape.StrokeDashOffset = StrokeDashOffset;
            shape.StrokeEndLineCap = StrokeEndLineCap;
            shape.StrokeLineJoin = StrokeLineJoin;
            shape.StrokeMiterLimit = StrokeMiterLimit;
            shape.StrokeStartLineCap = StrokeStartLineCap;
            shape.StrokeThickness = StrokeThickness;

            if (StrokeDashArray != null)
            {
                shape.StrokeDashArray = new DoubleCollection();
                foreach (double dash in StrokeDashArray)
                {
                    shape.StrokeDashArray.Add(dash);
                }
            }
        }
    }
}
