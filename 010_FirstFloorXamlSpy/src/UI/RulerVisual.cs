/*
 * Draws pixel rulers along the top and left edges of the window. Markers on them follow the
 * pointer and the bounds of the element under it. CreateRulerPanel rebuilds the rulers when
 * IsEnabled changes or the root resizes, but only while enabled; otherwise they are cleared.
 * Pointer moves on the root element write positions and labels into the marker fields, which refer
 * to the most recently built panel.
 */
using FirstFloor.XamlSpy.UI.Controls;
using System.Globalization;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace FirstFloor.XamlSpy.UI {
    public class RulerVisual : VisualBase {
        /// <summary>
        /// Thickness of each ruler strip: the width of the left ruler and the height of the top
        /// one.
        /// </summary>
        public const double RulerHeight = 16;
        public static readonly Color DefaultForegroundColor = Color.FromArgb(0xff, 0x2a, 0x2a, 0x2a);
        public static readonly Color DefaultBackgroundColor = Color.FromArgb(0xff, 0xf7, 0xff, 0xa8);

        /// <summary>
        /// Red markers following the pointer's X and Y.
        /// </summary>
        private RulerMarker hMarker;
        private RulerMarker vMarker;
        /// <summary>
        /// Blue markers for the edges and size of the element under the pointer.
        /// </summary>
        private RulerMarker leftMarker;
        private RulerMarker rightMarker;
        private RulerMarker topMarkerLeft;
        private RulerMarker bottomMarkerLeft;
        private RulerMarker topMarkerRight;
        private RulerMarker bottomMarkerRight;
        private RulerMarker widthMarker;
        private RulerMarker heightMarker;

        internal RulerVisual() {
        }

        protected override void OnIsEnabledChanged() {
            UpdateRuler();
        }

        /// <summary>
        /// Attaches the pointer handler to the root element; RootVisual.Element is null until the
        /// window has content.
        /// </summary>
        protected override void OnRootVisualAvailable() {
            VisualCues.Root.Element.PointerMoved += OnRootPointerMoved;
        }

        /// <summary>
        /// Ignores moves while disabled. Labels use invariant culture, so fractions print with a
        /// dot.
        /// </summary>
        private void OnRootPointerMoved(object sender, PointerRoutedEventArgs e) {
            if (!IsEnabled)
                return;

            var pt = GetPosition(e);

            hMarker.Position = pt.X;
            hMarker.Text = pt.X.ToString(CultureInfo.InvariantCulture);

            vMarker.Position = pt.Y;
            vMarker.Text = pt.Y.ToString(CultureInfo.InvariantCulture);

            // Only a FrameworkElement source updates the bounds markers; other sources leave them
            // where they were.
            var elementWithCue = e.OriginalSource as FrameworkElement;
            if (elementWithCue != null) {
                Rect bounds;
                SelectionVisual.GetTransformedPoints(elementWithCue, out bounds);

                leftMarker.Position = bounds.Left;
                leftMarker.Text = bounds.Left.ToString(CultureInfo.InvariantCulture);

                topMarkerLeft.Position = bounds.Top;
                topMarkerLeft.Text = bounds.Top.ToString(CultureInfo.InvariantCulture);

                topMarkerRight.Position = bounds.Top;
                topMarkerRight.Text = bounds.Top.ToString(CultureInfo.InvariantCulture);

                rightMarker.Position = bounds.Right;
                rightMarker.Text = bounds.Right.ToString(CultureInfo.InvariantCulture);

                bottomMarkerLeft.Position = bounds.Bottom;
                bottomMarkerLeft.Text = bounds.Bottom.ToString(CultureInfo.InvariantCulture);

                bottomMarkerRight.Position = bounds.Bottom;
                bottomMarkerRight.Text = bounds.Bottom.ToString(CultureInfo.InvariantCulture);

                // Size labels sit midway between the edges: Left 10 and Right 110 put widthMarker
                // at 60 with the text "100px".
                widthMarker.Position = (bounds.Left + bounds.Right) / 2;
                widthMarker.Text = string.Format("{0}px", bounds.Right - bounds.Left);

                heightMarker.Position = (bounds.Top + bounds.Bottom) / 2;
                heightMarker.Text = string.Format("{0}px", bounds.Bottom - bounds.Top);
            }
        }

        protected override void OnRootVisualSizeChanged() {
            UpdateRuler();
        }

        /// <summary>
        /// Clearing first means each rebuild replaces the previous panel rather than stacking a
        /// second one; when disabled, the container is left empty.
        /// </summary>
        private void UpdateRuler() {
            Container.Children.Clear();
            if (IsEnabled) {
                Container.Children.Add(CreateRulerPanel());
            }
        }

        private Grid CreateRulerPanel() {
            var size = VisualCues.Root.Size;
            // Not hit-testable, so the overlay never takes pointer input, and cached as a bitmap
            // so it is composed as one image.
            var panel = new Grid {
                IsHitTestVisible = false,
                CacheMode = new BitmapCache()
            };

            // The fill rectangles go in the background grid, which is added first, so the ruler
            // controls in the foreground grid draw above them.
            var background = new Grid();
            var foreground = new Grid();
            panel.Children.Add(background);
            panel.Children.Add(foreground);

            // hrc is docked left, a vertical strip carrying Y markers; vrc is docked top, a
            // horizontal strip carrying X markers.
            var hrc = RenderRuler(Dock.Left, background, foreground);
            var vrc = RenderRuler(Dock.Top, background, foreground);

            var activeColor = Color.FromArgb(0xff, 0x59, 0x8b, 0xeb);

            hMarker = new RulerMarker {
                Background = Colors.Red,
                Foreground = Colors.White
            };

            vMarker = new RulerMarker {
                Background = Colors.Red,
                Foreground = Colors.White
            };

            leftMarker = new RulerMarker {
                Background = activeColor,
                Foreground = Colors.White,
                TextAlignment = HorizontalAlignment.Left
            };

            // Built with leftMarker passed in; bottomMarkerLeft and bottomMarkerRight likewise
            // take their top counterparts.
            rightMarker = new RulerMarker(leftMarker) {
                Background = activeColor,
                Foreground = Colors.White,
                TextAlignment = HorizontalAlignment.Right
            };

            topMarkerLeft = new RulerMarker {
                Background = activeColor,
                Foreground = Colors.White,
                TextAlignment = HorizontalAlignment.Right
            };

            bottomMarkerLeft = new RulerMarker(topMarkerLeft) {
                Background = activeColor,
                Foreground = Colors.White,
                TextAlignment = HorizontalAlignment.Left
            };

            topMarkerRight = new RulerMarker {
                Background = activeColor,
                Foreground = Colors.White,
                TextAlignment = HorizontalAlignment.Left
            };

            bottomMarkerRight = new RulerMarker(topMarkerRight) {
                Background = activeColor,
                Foreground = Colors.White,
                TextAlignment = HorizontalAlignment.Right
            };

            // The two size markers take (null, false, false) and hide their line, showing only a
            // label.
            widthMarker = new RulerMarker(null, false, false) {
                Background = activeColor,
                Foreground = Colors.White,
                LineVisibility = Visibility.Collapsed
            };

            heightMarker = new RulerMarker(null, false, false) {
                Background = activeColor,
                Foreground = Colors.White,
                LineVisibility = Visibility.Collapsed
            };

            // Vertical positions go to the left ruler and horizontal ones to the top ruler, each
            // list ending with its pointer marker.
            hrc.Markers.Add(topMarkerLeft);
            hrc.Markers.Add(bottomMarkerLeft);
            hrc.Markers.Add(heightMarker);
            hrc.Markers.Add(vMarker);

            vrc.Markers.Add(leftMarker);
            vrc.Markers.Add(rightMarker);
            vrc.Markers.Add(widthMarker);
            vrc.Markers.Add(hMarker);

            return panel;
        }

        /// <summary>
        /// Creates one ruler control and a fill rectangle with the same alignment and RulerHeight
        /// thickness, so the fill sits exactly under it. Left and Right make vertical strips, while
        /// Top and any other value (Bottom) make horizontal ones. Only Left and Top are used here.
        /// </summary>
        private RulerControl RenderRuler(Dock dock, Panel bgPanel, Panel rulerPanel) {
            var rc = new RulerControl { FontFamily = new FontFamily("Consolas"), FontSize = 9.0, Dock = dock };
            var bg = new Rectangle { Fill = new SolidColorBrush(DefaultBackgroundColor) };
            if (dock == Dock.Left) {
                bg.HorizontalAlignment = rc.HorizontalAlignment = HorizontalAlignment.Left;
                bg.VerticalAlignment = rc.VerticalAlignment = VerticalAlignment.Stretch;
                bg.Width = rc.Width = RulerHeight;
            }
            else if (dock == Dock.Top) {
                bg.HorizontalAlignment = rc.HorizontalAlignment = HorizontalAlignment.Stretch;
                bg.VerticalAlignment = rc.VerticalAlignment = VerticalAlignment.Top;
                bg.Height = rc.Height = RulerHeight;
            }
            else if (dock == Dock.Right) {
                bg.HorizontalAlignment = rc.HorizontalAlignment = HorizontalAlignment.Right;
                bg.VerticalAlignment = rc.VerticalAlignment = VerticalAlignment.Stretch;
                bg.Width = rc.Width = RulerHeight;
            }
            else {
                bg.HorizontalAlignment = rc.HorizontalAlignment = HorizontalAlignment.Stretch;
                bg.VerticalAlignment = rc.VerticalAlignment = VerticalAlignment.Bottom;
                bg.Height = rc.Height = RulerHeight;
            }
            bgPanel.Children.Add(bg);
            rulerPanel.Children.Add(rc);
            return rc;
        }
    }
}
