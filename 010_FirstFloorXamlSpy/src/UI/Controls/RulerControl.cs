using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace FirstFloor.XamlSpy.UI.Controls
{
    /// <summary>
    /// A ruler strip along one edge of the view: a tick every 2 pixels, a number every 50, and
    /// its markers. The strip is 16 pixels thick; a marker redraws when it changes.
    /// </summary>
    public class RulerControl : ControlBase
    {
        private const double Thickness = 16;
        private const double LabelWidth = 48;

        private Dock dock = Dock.Top;
        private Canvas tickHost;
        private Canvas markerHost;
        private Dictionary<RulerMarker, UIElement[]> markerElements = new Dictionary<RulerMarker, UIElement[]>();

        public RulerControl()
            : base("RulerControl")
        {
            Markers = new ObservableCollection<RulerMarker>();
            Markers.CollectionChanged += OnMarkersChanged;
            SizeChanged += OnSizeChanged;
        }

        public Dock Dock
        {
            get { return dock; }
            set
            {
                if (dock != value)
                {
                    dock = value;
                    DrawTicks();
                    Render();
                }
            }
        }

        public ObservableCollection<RulerMarker> Markers { get; private set; }

        protected override void OnApplyTemplate()
        {
            var root = (Canvas)GetTemplateChild("RootElement");
            tickHost = new Canvas();
            markerHost = new Canvas();
            // Markers are drawn above the ticks and numbers.
            root.Children.Add(tickHost);
            root.Children.Add(markerHost);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            DrawTicks();
            Render();
        }

        private void OnMarkersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (RulerMarker marker in e.OldItems)
                    marker.PropertyChanged -= OnMarkerPropertyChanged;
            if (e.NewItems != null)
                foreach (RulerMarker marker in e.NewItems)
                    marker.PropertyChanged += OnMarkerPropertyChanged;
            Render();
        }

        private void OnMarkerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var marker = (RulerMarker)sender;
            Render(marker);
            // The bar of a marker linked to this one ends at this one's position.
            foreach (var linking in Markers.Where(m => m.LinkedMarker == marker).ToArray())
                Render(linking);
        }

        private void Render()
        {
            markerHost.Children.Clear();
            markerElements.Clear();
            foreach (var marker in Markers)
                Render(marker);
        }

        private void Render(RulerMarker marker)
        {
            UIElement[] elements;
            if (markerElements.TryGetValue(marker, out elements))
                foreach (var element in elements)
                    markerHost.Children.Remove(element);

            elements = CreateMarkerElements(marker).ToArray();
            markerElements[marker] = elements;
            foreach (var element in elements)
                markerHost.Children.Add(element);
        }

        private bool IsVertical
        {
            get { return dock == Dock.Left || dock == Dock.Right; }
        }

        /// <summary>
        /// Positions snap to the middle of a pixel, so 3.7 is drawn at 3.5.
        /// </summary>
        private static double Snap(double position)
        {
            return (int)position + 0.5;
        }

        private IEnumerable<UIElement> CreateMarkerElements(RulerMarker marker)
        {
            var brush = new SolidColorBrush(marker.Background);
            if (marker.LineVisibility == Visibility.Visible)
            {
                // A stretched line crosses the whole view, from the ruler to the opposite edge.
                var size = VisualCues.Root.Size;
                double length = marker.StretchLine ? (IsVertical ? size.Width : size.Height) : Thickness;
                var p = Snap(marker.Position);
                var line = new Line { Stroke = brush, StrokeThickness = 1 };
                if (dock == Dock.Left) { line.X1 = 0; line.X2 = length; line.Y1 = line.Y2 = p; }
                else if (dock == Dock.Top) { line.Y1 = 0; line.Y2 = length; line.X1 = line.X2 = p; }
                else if (dock == Dock.Right) { line.X1 = Thickness - length; line.X2 = Thickness; line.Y1 = line.Y2 = p; }
                else { line.Y1 = Thickness - length; line.Y2 = Thickness; line.X1 = line.X2 = p; }
                yield return line;
            }

            yield return CreateLabel(marker);

            if (marker.LinkedMarker != null)
            {
                // A half transparent bar on the ruler between the two markers, 5 thick, on the
                // inner side of the strip.
                const double barThickness = 5;
                double offset = (dock == Dock.Left || dock == Dock.Top) ? Thickness - barThickness / 2 : barThickness / 2;
                var bar = new Line { Stroke = brush, StrokeThickness = barThickness, Opacity = 0.5 };
                if (IsVertical)
                {
                    bar.X1 = bar.X2 = offset;
                    bar.Y1 = Snap(marker.Position);
                    bar.Y2 = Snap(marker.LinkedMarker.Position);
                }
                else
                {
                    bar.Y1 = bar.Y2 = offset;
                    bar.X1 = Snap(marker.Position);
                    bar.X2 = Snap(marker.LinkedMarker.Position);
                }
                yield return bar;
            }
        }

        /// <summary>
        /// A label 48 wide, centred on the marker position; on a vertical ruler it is turned to
        /// read along the edge. A label that is not embedded sits beside the ruler.
        /// </summary>
        private FrameworkElement CreateLabel(RulerMarker marker)
        {
            var text = new TextBlock
            {
                Text = marker.Text ?? string.Empty,
                Foreground = new SolidColorBrush(marker.Foreground),
                FontFamily = FontFamily,
                FontSize = FontSize
            };
            var border = new Border
            {
                Child = text,
                Background = new SolidColorBrush(marker.Background),
                CornerRadius = new CornerRadius(2),
                Padding = new Thickness(2, 0, 2, 0),
                HorizontalAlignment = marker.TextAlignment
            };
            var label = new Grid { Width = LabelWidth };
            label.Children.Add(border);

            var p = Snap(marker.Position);
            if (dock == Dock.Left)
            {
                label.RenderTransform = new RotateTransform { Angle = -90 };
                Canvas.SetTop(label, p + LabelWidth / 2);
                if (!marker.Embed)
                    Canvas.SetLeft(label, Thickness);
            }
            else if (dock == Dock.Top)
            {
                Canvas.SetLeft(label, p - LabelWidth / 2);
                if (!marker.Embed)
                    Canvas.SetTop(label, Thickness);
            }
            else if (dock == Dock.Right)
            {
                label.RenderTransform = new RotateTransform { Angle = 90 };
                Canvas.SetTop(label, p - LabelWidth / 2);
                Canvas.SetLeft(label, marker.Embed ? Thickness : 0);
            }
            else
            {
                Canvas.SetLeft(label, p - LabelWidth / 2);
                Canvas.SetTop(label, marker.Embed ? 0 : -Thickness);
            }
            return label;
        }

        private void DrawTicks()
        {
            double length = IsVertical ? ActualHeight : ActualWidth;
            tickHost.Children.Clear();
            var stroke = new SolidColorBrush(RulerVisual.DefaultForegroundColor);
            for (var i = 0; i < length; i += 2)
            {
                // Long ticks every 10, short ones between; a number every 50, none at 0.
                double tick = i % 10 == 0 ? 7 : 3;
                if (i % 50 == 0 && i > 0)
                {
                    tickHost.Children.Add(CreateLabel(new RulerMarker(null, false, true)
                    {
                        Position = i,
                        Text = i.ToString(CultureInfo.InvariantCulture)
                    }));
                }

                // Ticks grow from the inner edge of the strip.
                double at = i + 0.5;
                var line = new Line { Stroke = stroke, StrokeThickness = 0.5 };
                if (dock == Dock.Left) { line.Y1 = line.Y2 = at; line.X1 = Thickness; line.X2 = Thickness - tick; }
                else if (dock == Dock.Top) { line.X1 = line.X2 = at; line.Y1 = Thickness; line.Y2 = Thickness - tick; }
                else if (dock == Dock.Right) { line.Y1 = line.Y2 = at; line.X1 = 0; line.X2 = tick; }
                else { line.X1 = line.X2 = at; line.Y1 = 0; line.Y2 = tick; }
                tickHost.Children.Add(line);
            }
        }
    }
}
