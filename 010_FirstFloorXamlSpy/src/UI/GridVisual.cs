/*
 * Draws a configurable layout grid of lines and rectangles over the root visual, from an XML
 * description held as a string. The source starts as an embedded resource read at construction.
 * Setting GridSource, toggling IsEnabled, or a change in root size or orientation all lead to
 * RenderGrid, which clears the canvas and parses the XML again. Parsing takes defaults from the
 * Grid element, then reads each later element whose State attribute fits the current view state.
 * Expressions become pixels against the viewport captured at the start of each render, and the
 * line and rectangle helpers repeat shapes through Loop and can add text captions.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using FirstFloor.XamlSpy.UI.LayoutGrid;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace FirstFloor.XamlSpy.UI
{
    /// <summary>
    /// Represents a visual that displays the grid on the root visual
    /// </summary>
    public class GridVisual : VisualBase
    {
        /// <summary>
        /// Fallbacks used when neither an element nor the Grid element sets an attribute; line
        /// strokes keep the StrokeSettings defaults.
        /// </summary>
        private static readonly StrokeSettings DefaultLineStrokeSettings = new StrokeSettings();
        /// <summary>
        /// Rectangles fall back to a zero stroke thickness, so by default they show only their
        /// fill.
        /// </summary>
        private static readonly StrokeSettings DefaultRectangleStrokeSettings = new StrokeSettings{StrokeThickness = 0};
        private static readonly LineCaption DefaultLineCaption = new LineCaption();
        private static readonly RectangleCaption DefaultRectangleCaption = new RectangleCaption();
        /// <summary>
        /// Semi-transparent gray (alpha 0x90) used when no Fill is given on the Grid element or on
        /// a Rectangle.
        /// </summary>
        private static readonly Brush DefaultFill = new SolidColorBrush(Color.FromArgb(0x90,0xA0,0xA0,0xA0));

        /// <summary>
        /// The start and end fallbacks apply to both the X1/X2 and Y1/Y2 pairs, so one Start and
        /// End on the Grid element serves horizontal and vertical lines alike.
        /// </summary>
        private static readonly ExpressionValue DefaultLineStart = ExpressionValue.Parse("0");
        private static readonly ExpressionValue DefaultLineEnd = ExpressionValue.Parse("100%");
        /// <summary>
        /// DefaultFrom is the rectangle origin fallback; DefaultTo is the repeat limit used when
        /// neither the Grid nor the element sets To, ToX or ToY.
        /// </summary>
        private static readonly ExpressionValue DefaultFrom = ExpressionValue.Parse("0");
        private static readonly ExpressionValue DefaultTo = ExpressionValue.Parse("100%");

        /// <summary>
        /// Every shape and caption goes on this canvas, and it is emptied at the start of each
        /// render.
        /// </summary>
        private readonly Canvas gridCanvas;
        private readonly string defaultGridSource;

        private string gridSource;
        /// <summary>
        /// Rebuilt from the root size on each render; ToPixelX and ToPixelY read it, so it must be
        /// set before any expression is converted.
        /// </summary>
        private Rect viewPort;
        /// <summary>
        /// Set to false when a render throws, which stops later automatic renders from parsing the
        /// same source again until GridSource receives a different value.
        /// </summary>
        private bool isGridSourceValid = true;

        internal GridVisual()
        {
            // The default source is read once here and kept, so DefaultGridSource still returns it
            // after GridSource is changed.
            gridSource = defaultGridSource = GetDefaultGridSource();

            // IsHitTestVisible false lets input pass through the overlay to the content beneath,
            // and BitmapCache caches the rendered canvas as a bitmap.
            Container.Children.Add(gridCanvas = new Canvas
            {
                IsHitTestVisible = false,
                CacheMode = new BitmapCache()
            });    
        }

        private static string GetDefaultGridSource()
        {
            const string resourceName = @"Store.Default.xml";
            return LoadLayoutGrid(resourceName);
        }

        private static string LoadLayoutGrid(string name)
        {
            // Builds the manifest resource name from a fixed prefix plus the file name, with
            // invariant culture so the name does not depend on locale.
            string resourcePath = string.Format(CultureInfo.InvariantCulture, @"FirstFloor.XamlSpy.Assets.LayoutGrid.{0}", name);
            Assembly assembly = typeof(GridVisual).GetTypeInfo().Assembly;
            // Both the resource stream and the reader are disposed once the whole text has been
            // read.
            using(Stream stream = assembly.GetManifestResourceStream(resourcePath))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Gets the default grid source
        /// </summary>
        public string DefaultGridSource
        {
            get
            {
                return defaultGridSource;
            }
        }

        /// <summary>
        /// Gets/Sets the grid source
        /// </summary>
        public string GridSource
        {
            get
            {
                return gridSource;
            }
            set
            {
                // Assigning the same string does nothing, so there is no re-render and no
                // exception.
                if (gridSource != value)
                {
                    gridSource = value;
                    // A new value gets a fresh chance to render, and raiseException true passes a
                    // parse or render error back to whoever set the property.
                    isGridSourceValid = true;
                    RenderGrid(true);
                }
            }
        }

        protected override void OnIsEnabledChanged()
        {
            // The event handlers pass false, so a failure here is swallowed and only marks the
            // source invalid.
            RenderGrid(false);
        }

        protected override void OnRootVisualSizeChanged()
        {
            RenderGrid(false);
        }

        protected override void OnRootOrientationChanged()
        {
            RenderGrid(false);
        }

        private void RenderGrid(bool raiseException)
        {
            // The canvas is cleared before the checks, so a disabled visual or an empty or invalid
            // source leaves the overlay blank.
            gridCanvas.Children.Clear();

            if (isGridSourceValid && !string.IsNullOrEmpty(gridSource) && IsEnabled)
            {
                try
                {
                    RenderGridImpl();
                }
                catch (Exception)
                {
                    // Shapes added before the failure stay on the canvas, and later calls skip
                    // rendering until GridSource changes.
                    isGridSourceValid = false;

                    if (raiseException)
                    {
                        throw;
                    }
                }
            }
        }

        private void RenderGridImpl()
        {
            viewPort = new Rect(0, 0, VisualCues.Root.Size.Width, VisualCues.Root.Size.Height);

            // View states not listed in the switch leave currentState null, which IsInState treats
            // as the state that matches "default".
            string currentState = null;
            switch (Windows.UI.ViewManagement.ApplicationView.Value)
            {
                case Windows.UI.ViewManagement.ApplicationViewState.Filled:
                    currentState = "filled";
                    break;

                case Windows.UI.ViewManagement.ApplicationViewState.FullScreenLandscape:
                    currentState = "landscape";
                    break;

                case Windows.UI.ViewManagement.ApplicationViewState.FullScreenPortrait:
                    currentState = "portrait";
                    break;

                case Windows.UI.ViewManagement.ApplicationViewState.Snapped:
                    currentState = "snapped";
                    break;
            }

            using (StringReader input = new StringReader(gridSource))
            using (XmlReader reader = XmlReader.Create(input))
            {
                // Nothing is drawn if the document has no Grid element; otherwise the reader stays
                // on it, so the next reads take Grid's attributes as global defaults.
                if (!reader.ReadToFollowing("Grid"))
                {
                    return;
                }

                ExpressionValue lineStart = reader.GetAttributeAsExpression("Start") ?? DefaultLineStart;
                ExpressionValue lineEnd = reader.GetAttributeAsExpression("End") ?? DefaultLineEnd;
                ExpressionValue to = reader.GetAttributeAsExpression("To") ?? DefaultTo;
                StrokeSettings lineStrokeSettings = ReadStrokeSettings(reader, DefaultLineStrokeSettings);
                StrokeSettings rectStrokeSettings = ReadStrokeSettings(reader, DefaultRectangleStrokeSettings);
                LineCaption globalLineCaption = ReadLineCaption(reader, DefaultLineCaption);
                RectangleCaption globalRectCaption = ReadRectangleCaption(reader, DefaultRectangleCaption);
                Brush globalFill = reader.GetAttributeAsBrush("Fill") ?? DefaultFill;

                // Reads every element after the Grid start tag to the end of the document;
                // elements whose State does not include the current view state are skipped whole.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && IsInState(reader.GetAttribute("State"), currentState))
                    {
                        if (reader.Name == "HLine" || reader.Name == "VLine")
                        {
                            ExpressionValue? x = reader.GetAttributeAsExpression("X");
                            ExpressionValue? y = reader.GetAttributeAsExpression("Y");
                            // Each attribute falls back first to the value from the Grid element
                            // and then to the static default, so an element overrides only what it
                            // sets.
                            ExpressionValue toValue = reader.GetAttributeAsExpression("To") ?? to;
                            ExpressionValue? step = reader.GetAttributeAsExpression("Step");
                            ExpressionValue x1 = reader.GetAttributeAsExpression("X1") ?? lineStart;
                            ExpressionValue x2 = reader.GetAttributeAsExpression("X2") ?? lineEnd;
                            ExpressionValue y1 = reader.GetAttributeAsExpression("Y1") ?? lineStart;
                            ExpressionValue y2 = reader.GetAttributeAsExpression("Y2") ?? lineEnd;
                            StrokeSettings stroke = ReadStrokeSettings(reader, lineStrokeSettings);
                            LineCaption caption = ReadLineCaption(reader, globalLineCaption);

                            // With Step the line repeats from Y (or X) toward To, and without it a
                            // single line is drawn; an HLine needs Y, and a line with no usable
                            // coordinate is dropped.
                            if (step != null)
                            {
                                if (reader.Name == "HLine" && y != null)
                                {
                                    RenderHLines(y.Value, x1, x2, toValue, step.Value, stroke, caption);
                                }
                                else if (x != null)
                                {
                                    RenderVLines(x.Value, y1, y2, toValue, step.Value, stroke, caption);
                                }
                            }
                            else
                            {
                                if (reader.Name == "HLine" && y != null)
                                {
                                    RenderHLine(ToPixelY(y.Value), ToPixelX(x1), ToPixelX(x2), stroke, caption);
                                }
                                else if (x != null)
                                {
                                    RenderVLine(ToPixelX(x.Value), ToPixelY(y1), ToPixelY(y2), stroke, caption);
                                }    
                            }
                        }
                        else if (reader.Name == "Rectangle")
                        {
                            ExpressionValue? width = reader.GetAttributeAsExpression("Width");
                            ExpressionValue? height = reader.GetAttributeAsExpression("Height");
                            ExpressionValue x = reader.GetAttributeAsExpression("X") ?? DefaultFrom;
                            ExpressionValue y = reader.GetAttributeAsExpression("Y") ?? DefaultFrom;
                            ExpressionValue toX = reader.GetAttributeAsExpression("ToX") ?? to;
                            ExpressionValue toY = reader.GetAttributeAsExpression("ToY") ?? to;
                            ExpressionValue? stepX = reader.GetAttributeAsExpression("StepX");
                            ExpressionValue? stepY = reader.GetAttributeAsExpression("StepY");
                            Brush fill = reader.GetAttributeAsBrush("Fill") ?? globalFill;
                            StrokeSettings stroke = ReadStrokeSettings(reader, rectStrokeSettings);
                            RectangleCaption caption = ReadRectangleCaption(reader, globalRectCaption);

                            // Rectangles without both Width and Height are ignored; size and
                            // origin are converted to pixels here, while the To and Step values
                            // stay expressions for RenderRectangles.
                            if (width != null && height != null)
                            {
                                double widthValue = ToPixelX(width.Value);
                                double heightValue = ToPixelY(height.Value);
                                double xValue = ToPixelX(x);
                                double yValue = ToPixelY(y);
                                // One StepX or StepY is enough to repeat the rectangle along that
                                // axis; with neither, one rectangle is drawn at X,Y.
                                if (stepX != null || stepY != null)
                                {
                                    RenderRectangles(widthValue, heightValue, xValue, yValue, toX, stepX, toY, stepY, stroke, fill, caption);
                                }
                                else
                                {
                                    RenderRectangle(widthValue, heightValue, xValue, yValue, stroke, fill, caption);
                                }
                            }   
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new settings object instead of changing the default, so the shared static and
        /// Grid-level settings are never altered by one element.
        /// </summary>
        private StrokeSettings ReadStrokeSettings(XmlReader reader, StrokeSettings defaultSettings)
        {
            StrokeSettings settings = new StrokeSettings();
            settings.Stroke = reader.GetAttributeAsBrush("Stroke") ?? defaultSettings.Stroke;
            settings.StrokeDashArray = reader.GetAttributeAsDoubleCollection("StrokeDashArray") ?? defaultSettings.StrokeDashArray;
            settings.StrokeDashCap = reader.GetAttributeAsEnum<PenLineCap>("StrokeDashCap") ?? defaultSettings.StrokeDashCap;
            settings.StrokeDashOffset = reader.GetAttributeAsDouble("StrokeDashOffset") ?? defaultSettings.StrokeDashOffset;
            settings.StrokeEndLineCap = reader.GetAttributeAsEnum<PenLineCap>("StrokeEndLineCap") ?? defaultSettings.StrokeEndLineCap;
            settings.StrokeLineJoin = reader.GetAttributeAsEnum<PenLineJoin>("StrokeLineJoin") ?? defaultSettings.StrokeLineJoin;
            settings.StrokeMiterLimit = reader.GetAttributeAsDouble("StrokeMiterLimit") ?? defaultSettings.StrokeMiterLimit;
            settings.StrokeStartLineCap = reader.GetAttributeAsEnum<PenLineCap>("StrokeStartLineCap") ?? defaultSettings.StrokeStartLineCap;
            settings.StrokeThickness = reader.GetAttributeAsDouble("StrokeThickness") ?? defaultSettings.StrokeThickness;
            return settings;
        }

        /// <summary>
        /// Reads the rectangle's caption anchor inside the rectangle, then the caption fields
        /// shared with line captions.
        /// </summary>
        private RectangleCaption ReadRectangleCaption(XmlReader reader, RectangleCaption defaultCaption)
        {
            RectangleCaption caption = new RectangleCaption();
            caption.PositionX = reader.GetAttributeAsExpression("CaptionPositionX") ?? defaultCaption.PositionX;
            caption.PositionY = reader.GetAttributeAsExpression("CaptionPositionY") ?? defaultCaption.PositionY;
            ReadCaption(reader, caption, defaultCaption);
            return caption;
        }

        private LineCaption ReadLineCaption(XmlReader reader, LineCaption defaultCaption)
        {
            LineCaption caption = new LineCaption();
            caption.Position = reader.GetAttributeAsExpression("CaptionPosition") ?? defaultCaption.Position;
            ReadCaption(reader, caption, defaultCaption);
            return caption;
        }

        /// <summary>
        /// HasCaption turns captions on or off; CaptionTemplate is the format string later filled
        /// with coordinates.
        /// </summary>
        private void ReadCaption(XmlReader reader, Caption caption, Caption defaultCaption)
        {
            caption.Enabled = reader.GetAttributeAsBoolean("HasCaption") ?? defaultCaption.Enabled;
            caption.Background = reader.GetAttributeAsBrush("CaptionBackground") ?? defaultCaption.Background;
            caption.Foreground = reader.GetAttributeAsBrush("CaptionForeground") ?? defaultCaption.Foreground;
            caption.FontSize = reader.GetAttributeAsDouble("CaptionFontSize") ?? defaultCaption.FontSize;
            caption.Template = reader.GetAttribute("CaptionTemplate") ?? defaultCaption.Template;
        }

        /// <summary>
        /// Horizontal expressions are evaluated against the viewport width, and ToPixelY uses the
        /// height.
        /// </summary>
        private double ToPixelX(ExpressionValue e)
        {
            return e.Calculate(viewPort.Width);
        }

        private double ToPixelY(ExpressionValue e)
        {
            return e.Calculate(viewPort.Height);
        }

        /// <summary>
        /// The step is the gap between rectangles, so the stride adds the rectangle size in the
        /// step's direction; for example step 10 and width 50 give a stride of 60, and step -10
        /// gives -60.
        /// </summary>
        private void RenderRectangles(double width, double height, double x, double y, ExpressionValue toX, ExpressionValue? stepX, ExpressionValue toY, ExpressionValue? stepY, StrokeSettings stroke, Brush fill, RectangleCaption caption)
        {
            // With both steps set, each column position is paired with each row position, filling
            // a two-dimensional block of rectangles.
            if (stepX != null && stepY != null)
            {
                double sX = ToPixelX(stepX.Value);
                // A step of zero or less counts as negative, so step 0 with width 50 gives a
                // stride of -50.
                sX = sX > 0 ? sX + width : sX - width;
                double sY = ToPixelY(stepY.Value);
                sY = sY > 0 ? sY + height : sY - height;
                double pxToY = ToPixelY(toY);
                Loop(x, ToPixelX(toX), sX, i => Loop(y, pxToY, sY, j => RenderRectangle(width, height, i, j, stroke, fill, caption)));
            }
            else if(stepX != null)
            {
                double sX = ToPixelX(stepX.Value);
                sX = sX > 0 ? sX + width : sX - width;
                Loop(x, ToPixelX(toX), sX, i => RenderRectangle(width, height, i, y, stroke, fill, caption));
            }
            else if(stepY != null)
            {
                double sY = ToPixelY(stepY.Value);
                sY = sY > 0 ? sY + height : sY - height;
                Loop(y, ToPixelY(toY), sY, i => RenderRectangle(width, height, x, i, stroke, fill, caption));
            }
        }

        private void RenderRectangle(double width, double height, double x, double y, StrokeSettings stroke, Brush fill, RectangleCaption caption)
        {
            // The part of the rectangle inside the viewport decides whether to draw at all and
            // where the caption is allowed to go; the shape itself keeps its full, unclipped size
            // and position.
            Rect visible = new Rect(x, y, width, height);
            visible.Intersect(viewPort);

            if (visible.IsEmpty)
            {
                return;
            }

            Shape shape = new Rectangle
            {
                RadiusX = 0,
                RadiusY = 0,
                Width = width,
                Height = height,
                Fill = fill
            };
            
            Canvas.SetLeft(shape, x);
            Canvas.SetTop(shape, y);
            // Stroke is applied after placement, so the settings object only sets stroke
            // properties on the shape.
            stroke.Apply(shape);

            gridCanvas.Children.Add(shape);

            if (caption != null && caption.Enabled)
            {
                double captionWidth;
                // The template receives the visible rectangle as {0} left, {1} top, {2} width and
                // {3} height.
                Border captionControl = CreateCaptionControl(new object[]{visible.Left,visible.Top,visible.Width,visible.Height}, caption, out captionWidth);

                // The caption is centred on its anchor, then kept inside the visible part; for
                // example x 100, anchor 25 and caption width 30 give round(100 + 25 - 15) = 110,
                // clamped between visible.Left and visible.Right - 30.
                Canvas.SetLeft(captionControl, Math.Max(visible.Left, Math.Min(visible.Right - captionWidth, Math.Round(x + caption.PositionX.Calculate(width) - captionWidth / 2))));
                // The caption is raised by 6 from its anchor, and its top is kept between
                // visible.Top and 12 above visible.Bottom.
                Canvas.SetTop(captionControl, Math.Max(visible.Top, Math.Min(visible.Bottom - 12, Math.Round(y + caption.PositionY.Calculate(height) - 6))));
                gridCanvas.Children.Add(captionControl);
            }
        }

        /// <summary>
        /// To and Step are converted with the height, like Y; X1 and X2 are converted once per line
        /// inside the loop.
        /// </summary>
        private void RenderHLines(ExpressionValue y, ExpressionValue x1, ExpressionValue x2, ExpressionValue to, ExpressionValue step, StrokeSettings stroke, LineCaption caption)
        {
            Loop(ToPixelY(y), ToPixelY(to), ToPixelY(step), i => RenderHLine(i, ToPixelX(x1), ToPixelX(x2), stroke, caption));
        }

        private void RenderVLines(ExpressionValue x, ExpressionValue y1, ExpressionValue y2, ExpressionValue to, ExpressionValue step, StrokeSettings stroke, LineCaption caption)
        {
            Loop(ToPixelX(x), ToPixelX(to), ToPixelX(step), i => RenderVLine(i, ToPixelY(y1), ToPixelY(y2), stroke, caption));
        }

        private void RenderHLine(double y, double x1, double x2, StrokeSettings stroke, LineCaption caption)
        {
            // Stroke.Offset moves the drawn line, and a line whose moved position lies outside the
            // viewport is skipped, caption included.
            double ty = y + stroke.Offset;

            if (ty < viewPort.Top || ty > viewPort.Bottom)
            {
                return;
            }

            Line line = new Line
            {
                Y1 = ty,
                Y2 = ty,
                X1 = x1,
                X2 = x2
            };

            stroke.Apply(line);
            gridCanvas.Children.Add(line);

            if(caption != null && caption.Enabled)
            {
                double captionWidth;
                // The caption shows the unmoved y as {0} and is placed from it, so the text stays
                // at the grid value even when the line is offset.
                Border captionControl = CreateCaptionControl(new object[]{y}, caption, out captionWidth);

                // The caption is centred on Position, evaluated against the width, and clamped
                // into [0, width - captionWidth]; since Min is applied last, a caption wider than
                // the viewport ends up at a negative left.
                Canvas.SetLeft(captionControl, Math.Min(viewPort.Width - captionWidth, Math.Max(0, Math.Round(ToPixelX(caption.Position) - captionWidth / 2))));
                // The caption is raised by 6 from the line and clamped between 0 and 12 above the
                // viewport's bottom.
                Canvas.SetTop(captionControl, Math.Min(viewPort.Height - 12, Math.Max(0, Math.Round(y - 6))));
                gridCanvas.Children.Add(captionControl);
            }
        }

        private void RenderVLine(double x, double y1, double y2, StrokeSettings stroke, LineCaption caption)
        {
            // Mirrors RenderHLine on the other axis: the offset x decides visibility and drawing,
            // while the caption uses the plain x.
            double tx = x + stroke.Offset;

            if (tx < viewPort.Left || tx > viewPort.Right)
            {
                return;    
            }

            Line line = new Line
            {
                X1 = tx,
                X2 = tx,
                Y1 = y1,
                Y2 = y2
            };

            stroke.Apply(line);
            gridCanvas.Children.Add(line);

            if (caption != null && caption.Enabled)
            {
                double captionWidth;
                Border captionControl = CreateCaptionControl(new object[]{x}, caption, out captionWidth);

                Canvas.SetLeft(captionControl, Math.Min(viewPort.Width - captionWidth, Math.Max(0, Math.Round(x - captionWidth / 2))));
                // Unlike the horizontal case, the caption top here is not rounded.
                Canvas.SetTop(captionControl, Math.Min(viewPort.Height - 12, Math.Max(0, ToPixelY(caption.Position) - 6)));
                gridCanvas.Children.Add(captionControl);
            }
        }

        /// <summary>
        /// Calls action at from, from + step and so on while the value has not passed to; the
        /// direction comes from comparing from with to, not from the sign of step, so for example 0
        /// to 100 by 20 gives six calls (0, 20, 40, 60, 80, 100).
        /// </summary>
        private static void Loop(double from, double to, double step, Action<double> action)
        {
            Func<double, bool> condition = i => i <= to;

            if (from > to)
            {
                condition = i => i >= to;
            }

            // Caps the calls at 1024, which bounds a step of zero or a step pointing away from to,
            // since such a loop would otherwise never end.
            const int maxLoopCount = 1024;
            int loopCount = 0;
            // loopCount is checked only after condition succeeds, so from equal to to still gives
            // exactly one call.
            for (double pixelX = from; condition(pixelX) && loopCount++ < maxLoopCount; pixelX += step)
            {
                action(pixelX);
            }
        }
        
        private static Border CreateCaptionControl(object[] values, Caption caption, out double captionWidth)
        {
            TextBlock text = new TextBlock
            {
                Text = string.Format(CultureInfo.InvariantCulture, caption.Template, values),
                FontFamily = new FontFamily(@"Consolas"),
                FontSize = caption.FontSize,
                Foreground = caption.Foreground
            };

            Border captionControl = new Border
            {
                Child = text,
                Background = caption.Background,
                Padding = new Thickness(2, 0, 2, 0)
            };

            // Measuring with an unbounded size gives the text its natural width before the control
            // is in the tree; the 4 added below matches the 2-pixel padding on each side.
            text.Measure(new Size(double.MaxValue, double.MaxValue));
            captionWidth = text.ActualWidth + 4;

            return captionControl;
        }

        /// <summary>
        /// An element with no State, or an empty one, appears in every view state; otherwise the
        /// comma-separated names are trimmed and compared without case, so " Landscape, portrait "
        /// matches "portrait".
        /// </summary>
        private static bool IsInState(string states, string currentState)
        {
            if (string.IsNullOrEmpty(states))
            {
                return true;
            }

            string[] arr = states.Split(new[]{','}, StringSplitOptions.RemoveEmptyEntries);
            var parts = arr.Select(p => p.Trim()).ToArray();
            
            // When the view state is unknown, the name "default" also matches; if it is absent,
            // the final comparison against null finds nothing.
            if (string.IsNullOrEmpty(currentState))
            {
                if (parts.Any(p1 => p1.Equals("default", StringComparison.OrdinalIgnoreCase)))
                {
                    return true; // if no current state is given and 'default' is set we are in state
                }    
            }

            return parts.Any(p1 => p1.Equals(currentState, StringComparison.OrdinalIgnoreCase));
        }
    }
}
