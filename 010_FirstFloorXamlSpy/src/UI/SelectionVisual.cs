/*
 * Draws a dashed outline over the selected element on a transparent canvas overlay, and turns
 * pointer input on that canvas into element picking or zoom and pan. The canvas ignores hit tests
 * in the None mode so input reaches the app below. In Selection mode, moves and presses pick the
 * element under the pointer and hand it to the UI service, and a press then ends the mode. In
 * ZoomAndPan mode, drags and wheel steps go to a ZoomAndPanBehavior whose transform is also
 * applied to the outline. Root layout updates recompute the element's corners and rebuild the
 * outline when they move, and assigning SelectedElement, directly or through
 * RepaintSelectionShape, is the only path that rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Input;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace FirstFloor.XamlSpy.UI {
	public class SelectionVisual : VisualBase {

		public static readonly Color DefaultSelectionColor = Colors.Red;

		/// <summary>
		/// Held weakly so the overlay does not keep the inspected element alive; once it is
		/// collected, SelectedElement returns null.
		/// </summary>
		WeakReference selectedElementRef;
		bool useAnimation;
		Color color;
		/// <summary>
		/// The most recently built outline; the layout handler compares fresh corner points against
		/// its Points.
		/// </summary>
		Polygon selectionShape;
		Canvas panel;
		InteractionMode interactionMode;
		Services.UIService uiService;
		Popup selectionPopup;
		ZoomAndPanBehavior zoomPanBehavior;

		public SelectionVisual() {
			this.color = DefaultSelectionColor;
			this.zoomPanBehavior = new ZoomAndPanBehavior();

			// create panel
			this.panel = new Canvas();
			// Starts out not hit-testable so input passes to the app; the Transparent, rather than
			// null, background lets the whole canvas catch pointers once a mode switches hit
			// testing on.
			this.panel.IsHitTestVisible = false;
			this.panel.Background = new SolidColorBrush(Colors.Transparent);
			this.panel.PointerPressed += OnPanelPointerPressed;
			this.panel.PointerReleased += OnPanelPointerReleased;
			this.panel.PointerCaptureLost += OnPanelPointerCaptureLost;
			this.panel.PointerMoved += OnPanelPointerMoved;
			this.panel.PointerWheelChanged += OnPanelPointerWheelChanged;

			// create popup
			this.selectionPopup = new Popup();

			// init container
			this.Container.Children.Add(this.panel);
			this.IsEnabled = true;
		}

		void OnPanelPointerPressed(object sender, PointerRoutedEventArgs e) {
			Point position = GetPosition(e);
			if (interactionMode == InteractionMode.Selection) {
				SelectElementAtPosition(position);
				// A single press picks the element and leaves selection mode, so input passes
				// through to the app again.
				SetInteractionMode(InteractionMode.None);
			}
			else if (interactionMode == InteractionMode.ZoomAndPan) {
				zoomPanBehavior.StartDragging(position);
				// Capturing keeps move and release events coming to the panel even if the pointer
				// leaves it during a drag.
				this.panel.CapturePointer(e.Pointer);
			}
		}

		void OnPanelPointerReleased(object sender, PointerRoutedEventArgs e) {
			if (interactionMode == InteractionMode.ZoomAndPan) {
				zoomPanBehavior.StopDragging();
				this.panel.ReleasePointerCapture(e.Pointer);
			}
		}

		/// <summary>
		/// Losing capture ends the drag exactly as a release does, so the behavior is never left in
		/// a dragging state.
		/// </summary>
		void OnPanelPointerCaptureLost(object sender, PointerRoutedEventArgs e) {
			if (interactionMode == InteractionMode.ZoomAndPan) {
				zoomPanBehavior.StopDragging();
				this.panel.ReleasePointerCapture(e.Pointer);
			}
		}

		void OnPanelPointerMoved(object sender, PointerRoutedEventArgs e) {
			Point position = GetPosition(e);
			if (interactionMode == InteractionMode.Selection) {
				SelectElementAtPosition(position);
			}
			else if (interactionMode == InteractionMode.ZoomAndPan) {
				zoomPanBehavior.UpdateMousePosition(position, this.panel.ActualWidth);
			}
			VisualCues.Tab.Show();
		}

		void OnPanelPointerWheelChanged(object sender, PointerRoutedEventArgs e) {
			if (interactionMode == InteractionMode.ZoomAndPan) {
				var m = e.GetCurrentPoint(this.panel).Properties;
				// Only the sign of the delta counts: a notch up passes 1.3 and a notch down passes
				// 1/1.3 ≈ 0.769, so one step each way cancels out.
				double mouseWheelZoomDelta = m.MouseWheelDelta > 0 ? 1.3 : 1 / 1.3;
				zoomPanBehavior.ZoomAboutLogicalMousePosition(mouseWheelZoomDelta);
			}
		}

		/// <summary>
		/// The main root comes first and open popups after it; GetElementFromPosition reverses this
		/// order.
		/// </summary>
		IEnumerable<FrameworkElement> RootObjects() {
			yield return VisualCues.Root.Element;
			foreach (Popup popup in VisualTreeHelperEx.GetPopupElements(true)) {
				yield return popup;
			}
		}

		FrameworkElement GetElementFromPosition(Point position) {
			// Walking in reverse checks popups, which sit above the root, before the root itself,
			// and the first hit found wins.
			foreach (var element in RootObjects().Reverse()) {
				var list = VisualTreeHelper.FindElementsInHostCoordinates(position, element).ToArray();
				if (list != null && list.Length > 0) {
					return (FrameworkElement)list[0];
				}
			}
			return null;
		}

		void SetInteractionMode(InteractionMode mode) {
			if (mode == InteractionMode.None) {
				// Read before the mode is overwritten, because the layout handler skips repainting
				// during zoom and pan, so leaving that mode needs one catch-up redraw.
				bool updateCurrentSelectionShape = (interactionMode == InteractionMode.ZoomAndPan && SelectedElement != null);
				interactionMode = InteractionMode.None;
				this.panel.IsHitTestVisible = false;
				if (updateCurrentSelectionShape) {
					RepaintSelectionShape();
				}
				VisualCues.Tab.Text = "xaml spy";
			}
			else {
				if (mode == InteractionMode.Selection) {
					VisualCues.Tab.Text = "xaml spy [SELECT]";
				}
				else if (mode == InteractionMode.ZoomAndPan) {
					VisualCues.Tab.Text = "xaml spy [ZOOM&PAN]";
					// Entering zoom and pan switches the ruler off and refreshes its toggle
					// command to match.
					VisualCues.Ruler.IsEnabled = false;
					Commands.UpdateToggleRulerCommand();
				}
				interactionMode = mode;
				this.panel.IsHitTestVisible = true;
			}
		}

		public void StopZoomAndPan() {
			if (interactionMode == InteractionMode.ZoomAndPan) {
				// Resetting first means the repaint triggered inside SetInteractionMode draws with
				// the reset transform.
				zoomPanBehavior.Reset();
				SetInteractionMode(InteractionMode.None);
				Commands.ZoomAndPan.DisplayName = "zoom & pan";
			}
		}

		void SelectElementAtPosition(Point position) {
			FrameworkElement element = this.GetElementFromPosition(position);
			if (element != null) {
				// The service is looked up on the first hit and cached; a null result is retried
				// on the next hit.
				if (uiService == null) {
					uiService = XamlSpyConnection.Current.Client.ServiceProvider.GetService<Services.UIService>();
				}
				if (uiService != null) {
					uiService.BeginSelectElement(element, true);
				}
			}
		}

		protected override void OnRootVisualAvailable() {
			VisualCues.Root.Element.LayoutUpdated += OnRootVisualLayoutUpdated;
			zoomPanBehavior.InitializeRootVisual(VisualCues.Root.Element);
		}

		protected override void OnIsEnabledChanged() {
			RepaintSelectionShape();
		}

		void OnRootVisualLayoutUpdated(object sender, object e) {
			// Nothing is drawn while the overlay is disabled, and during zoom and pan the outline
			// is only redrawn when the mode ends.
			if (!IsEnabled || interactionMode == InteractionMode.ZoomAndPan) {
				return;
			}

			FrameworkElement element = this.SelectedElement;
			if (element != null && element.IsAlive() && selectionShape != null) {
				Rect bounds;
				PointCollection points = GetTransformedPoints(element, out bounds);
				// Rebuilding only when the corners differ avoids creating a new polygon on every
				// layout pass.
				bool changed = !this.AreEqual(points, this.selectionShape.Points);
				if (changed) {
					RepaintSelectionShape();
				}
			}
		}

		/// <summary>
		/// The comparison is exact and ordered, so the same points in a different order count as a
		/// change.
		/// </summary>
		bool AreEqual(PointCollection p1, PointCollection p2) {
			if (p1.Count != p2.Count) {
				return false;
			}
			for (int i = 0; i < p1.Count; i++) {
				if (p1[i] != p2[i]) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Maps the element's corner points into root-visual coordinates and returns an
		/// axis-aligned box truncated to whole numbers; for example, corners (10.7,5.2) to
		/// (30.9,20.8) give Rect(10,5,20,15).
		/// </summary>
		internal static PointCollection GetTransformedPoints(FrameworkElement element, out Rect bounds) {
			var result = new PointCollection();
			if (element.IsAlive()) {
				double minX = double.MaxValue, maxX = double.MinValue;
				double minY = double.MaxValue, maxY = double.MinValue;
				try {
					FrameworkElement rootVisual = VisualCues.Root.Element;
					GeneralTransform transform = element.TransformToVisual(rootVisual);
					foreach (var point in GetPoints(element)) {
						var p = transform.TransformPoint(point);
						// Under a right-to-left root, X is mirrored against the root width; for
						// example, 30 in a 400-wide root becomes 370.
						if (rootVisual.FlowDirection == FlowDirection.RightToLeft) {
							p = new Point(rootVisual.ActualWidth - p.X, p.Y);
						}
						minX = Math.Min(p.X, minX);
						maxX = Math.Max(p.X, maxX);
						minY = Math.Min(p.Y, minY);
						maxY = Math.Max(p.Y, maxY);
						result.Add(p);
					}
					bounds = new Rect(
						(int)minX,
						(int)minY,
						(int)(maxX - minX),
						(int)(maxY - minY));
				}
				catch (Exception) { // we fail silently
					bounds = new Rect();
				}
			}
			else {
				bounds = new Rect();
			}
			return result;
		}

		/// <summary>
		/// Polygons and polylines use their own points, a Line uses the rectangle spanned by its
		/// endpoints, and anything else uses a rectangle of its size from the origin.
		/// </summary>
		static PointCollection GetPoints(FrameworkElement element) {
			var polygon = element as Polygon;
			if (polygon != null) {
				return polygon.Points;
			}
			var polyline = element as Polyline;
			if (polyline != null) {
				return polyline.Points;
			}
			var result = new PointCollection();
			var line = element as Line;
			if (line != null) {
				result.Add(new Point(line.X1, line.Y1));
				result.Add(new Point(line.X2, line.Y1));
				result.Add(new Point(line.X2, line.Y2));
				result.Add(new Point(line.X1, line.Y2));
				return result;
			}
			var origin = new Point();
			var size = element.RenderSize;
			// RenderSize can still be zero before layout, so a finite ActualWidth or ActualHeight
			// is used instead.
			if (size.Width == 0 && !double.IsInfinity(element.ActualWidth)) {
				size.Width = element.ActualWidth;
			}
			if (size.Height == 0 && !double.IsInfinity(element.ActualHeight)) {
				size.Height = element.ActualHeight;
			}

			var glyphs = element as Windows.UI.Xaml.Documents.Glyphs;
			if (glyphs != null) {
				// For glyphs, the rectangle's top edge moves to OriginY minus the rendered height.
				origin = new Point(glyphs.OriginX, glyphs.OriginY - glyphs.ActualHeight);
			}
			result.Add(origin);
			result.Add(new Point(origin.X + size.Width, origin.Y));
			result.Add(new Point(origin.X + size.Width, origin.Y + size.Height));
			result.Add(new Point(origin.X, origin.Y + size.Height));
			return result;
		}

		public bool UseAnimation {
			get { return this.useAnimation; }
			set {
				if (this.useAnimation != value) {
					this.useAnimation = value;
					RepaintSelectionShape();
				}
			}
		}

		public Color SelectionColor {
			get { return this.color; }
			set {
				if (!this.color.Equals(value)) {
					this.color = value;
					RepaintSelectionShape();
				}
			}
		}

		public FrameworkElement SelectedElement {
			get {
				if (this.selectedElementRef != null && this.selectedElementRef.IsAlive) {
					return this.selectedElementRef.Target as FrameworkElement;
				}
				return null;
			}
			set {
				if (value != null) {
					// Picking a new element while the color is transparent restores the default
					// color; that setter repaints the old element first, and the rest of this
					// setter then draws the new one.
					if (this.SelectedElement != value && this.SelectionColor == Colors.Transparent) {
						this.SelectionColor = DefaultSelectionColor;
						Commands.UpdateToggleSelectionCommand();
					}
					// A null value leaves the stored reference untouched; only the drawn outline
					// is removed below.
					this.selectedElementRef = new WeakReference(value);
				}

				// Clearing first means at most one outline exists at a time.
				this.panel.Children.Clear();
				this.selectionPopup.Child = null;

				// While disabled nothing is drawn; OnIsEnabledChanged repaints when this changes.
				if (this.IsEnabled) {
					if (value != null) {
						Rect bounds = new Rect();
						this.selectionShape = CreateSelectionShape(value, out bounds);
						this.panel.Children.Add(this.selectionShape);
					}
				}
			}
		}

		public void RepaintSelectionShape() {
			// Reassigning runs the setter, which rebuilds the outline from the current color,
			// animation and zoom state, or just clears it if the element was collected.
			this.SelectedElement = this.SelectedElement;
		}

		public void BeginSelectElement() {
			// Selection always ends zoom and pan first, resetting its transform.
			this.StopZoomAndPan();
			this.SetInteractionMode(InteractionMode.Selection);
		}

		public void StartStopZoomAndPan() {
			if (this.interactionMode == InteractionMode.ZoomAndPan) {
				this.StopZoomAndPan();
			}
			else {
				this.SetInteractionMode(InteractionMode.ZoomAndPan);
				Commands.ZoomAndPan.DisplayName = "stop zoom";
			}
		}

		enum InteractionMode {
			None,
			Selection,
			ZoomAndPan
		}

		Polygon CreateSelectionShape(FrameworkElement element, out Rect bounds) {
			// Using the behavior's Transform as the render transform makes the outline follow
			// zooming and panning.
			var path = new Polygon {
				Points = GetTransformedPoints(element, out bounds),
				Stroke = new SolidColorBrush(this.color), 
				StrokeThickness = 3,
				StrokeLineJoin = PenLineJoin.Round,
				IsHitTestVisible = false,
				RenderTransform = zoomPanBehavior.Transform
			};
			// A dash of 2 and a gap of 1 stroke widths gives a 3-unit period, which matches the
			// animation's From of 3, so the offset sweeps one full period every 0.3 s and the
			// dashes crawl without a jump.
			path.StrokeDashArray.Add(2);
			path.StrokeDashArray.Add(1);

			if (this.useAnimation) {
				var animation = new DoubleAnimation();
				Storyboard.SetTarget(animation, path);
				Storyboard.SetTargetProperty(animation, "StrokeDashOffset");
				animation.From = 3;
				animation.To = 0;
				animation.Duration = new Duration(TimeSpan.FromSeconds(0.3));
				animation.AutoReverse = false;
				animation.RepeatBehavior = RepeatBehavior.Forever;
				var timelineStoryboard = new Storyboard();
				timelineStoryboard.Children.Add(animation);
				var timelineStart = new BeginStoryboard();
				timelineStart.Storyboard = timelineStoryboard;
				// With no event set, the trigger fires when the polygon loads, which starts the
				// storyboard.
				var eventTrigger = new EventTrigger();
				eventTrigger.Actions.Add(timelineStart);
				path.Triggers.Add(eventTrigger);
			}
			return path;
		}

		/// <summary>
		/// Keeps the color's RGB and replaces its alpha; for example, alpha 128 gives a roughly
		/// half-opaque brush.
		/// </summary>
		public static SolidColorBrush CreateTransparentBrush(Color color, byte alpha) {
			return new SolidColorBrush(ColorHelper.FromArgb(alpha, color.R, color.G, color.B));
		}

		void SelectedElement_SizeChanged(object sender, SizeChangedEventArgs e) {
			RepaintSelectionShape();
		}
	}
}
