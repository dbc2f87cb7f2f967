/*
 * Draws a selection outline over the application's main window and lets the pointer pick elements
 * for the visual tree service. WindowDecorator polls for the main window on a timer, hosts the cue
 * panel in an always-open popup placed relative to that window, and attaches an EventTracker that
 * forwards mouse moves to the SelectionCue. The cue hit-tests the roots its decorator owns, either
 * outlining the element under the pointer or making it the service's selected visual, and redraws
 * when the service's selection or settings change. Shapes are built from an element's corner
 * points transformed into its top-level element's coordinates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using FirstFloor.XamlSpy.Services.Tree;

namespace FirstFloor.XamlSpy.Services.UI {
	/// <summary>
	/// Subscribes to a root element's mouse-move and key-down events and passes them to the
	/// decorator. Dispose detaches both the first time it is called, and later calls do nothing.
	/// </summary>
	internal class EventTracker : IDisposable {
		private WindowDecorator monitor;
		private UIElement element;
		private bool disposed;

		public EventTracker(WindowDecorator monitor, UIElement element) {
			this.monitor = monitor;
			this.element = element;
			this.element.MouseMove += OnMouseMove;
			// Passing true also delivers key presses that another handler has already marked
			// handled.
			this.element.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(OnKeyDown), true);
		}

		private void OnMouseMove(object sender, MouseEventArgs e) {
			monitor.OnPointerMoved(e.GetPosition(null), e.OriginalSource as FrameworkElement);
		}

		private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			monitor.OnPointerMoved(e.GetPosition(null), e.OriginalSource as FrameworkElement);
		}

		private void OnKeyDown(object sender, KeyEventArgs e) {
			monitor.OnKeyPressed(e.Key);
		}

		public void Dispose() {
			if(!disposed) {
				disposed = true;
				this.element.MouseMove -=  OnMouseMove;
				// A fresh delegate still removes the earlier one, because delegates to the same
				// method on the same instance compare equal.
				this.element.RemoveHandler(UIElement.KeyDownEvent, new KeyEventHandler(OnKeyDown));
			}
		}
	}

	/// <summary>
	/// Draws the outline of the hovered or selected element on a canvas inside the cue container.
	/// While browsing, it makes the canvas hit-testable so that clicks on it select the element
	/// beneath.
	/// </summary>
	internal class SelectionCue : VisualCue {
		private Polygon selectionShape;
		private Canvas panel;
		private bool isSelecting;
		/// <summary>
		/// The shared tree service holds the selected visual and the selection settings, and this
		/// cue both reads and writes its selection.
		/// </summary>
		private FirstFloor.XamlSpy.Services.Tree.VisualTreeService service = ServiceProvider.GetService<FirstFloor.XamlSpy.Services.Tree.VisualTreeService>();

		public SelectionCue(WindowDecorator owner)
			: base(owner) {
			// The canvas starts out not hit-testable, so it takes no pointer input until browsing
			// is switched on.
			panel = new Canvas { IsHitTestVisible = false, Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent) };
			panel.MouseLeftButtonDown += OnMouseLeftButtonDown;
			panel.MouseMove += OnMouseMove;
			Container.Children.Add(panel);
			Visibility = Visibility.Visible;
			service.SelectedVisualChanged += OnSelectedVisualChanged;
			service.SelectionSettingsChanged += OnSelectionSettingsChanged;
			// Applying the current settings once here draws any existing selection and sets the
			// initial browsing state before any change event arrives.
			OnSelectionSettingsChanged(null, null);
		}

		private void OnSelectedVisualChanged(object sender, System.EventArgs e) {
			RenderSelectionShape();
		}

		private void OnSelectionSettingsChanged(object sender, System.EventArgs e) {
			RenderSelectionShape();
			// Browsing is on exactly when the Browsing flag is set in the options mask.
			IsSelecting = (service.SelectionSettings.Options & SelectionOptions.Browsing) > 0;
		}

		void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			var position = e.GetPosition(null);
			OnPointerPressed(position);
		}

		void OnMouseMove(object sender, MouseEventArgs e) {
			var position = e.GetPosition(null);
			OnPointerMoved(position);
		}

		private void OnPointerPressed(Point position) {
			if(isSelecting) {
				RenderSelectionAtPosition(position, select: true);
			}
		}

		internal void OnPointerMoved(Point position) {
			// In browsing mode a move only outlines the element under the pointer, and a click
			// selects it. Outside browsing, holding Ctrl+Shift while moving selects directly,
			// because select is passed as !isSelecting, which is true there.
			if(isSelecting || KeyboardHelper.IsCtrlShiftPressed()) {
				RenderSelectionAtPosition(position, select: !isSelecting);
			}
		}

		public bool IsSelecting {
			get { return isSelecting; }
			set {
				if(isSelecting != value) {
					isSelecting = value;
					// Hit-testing follows the mode, so the canvas catches moves and clicks only
					// while browsing. Leaving browsing redraws the real selection over any hover
					// outline.
					panel.IsHitTestVisible = value;
					if(!value)
						RenderSelectionShape();
					if(value)
						panel.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(1, 255, 255, 255));
					else
						panel.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
				}
			}
		}

		/// <summary>
		/// When no element is found at the position, nothing changes and the current outline or
		/// selection stays as it is.
		/// </summary>
		private void RenderSelectionAtPosition(Point position, bool select) {
			var target = GetVisualFromPosition(position);
			if(target != null) {
				if(select)
					service.SelectedVisual = target;
				else
					RenderSelectionShape(target);
			}
		}

		/// <summary>
		/// Yields the tree service's UIElement roots owned by this cue's decorator, in reverse of
		/// the service's order, so later roots are hit-tested first. A popup root is replaced by
		/// its child.
		/// </summary>
		private IEnumerable<UIElement> GetRootObjects() {
			var decoratorService = ServiceProvider.GetService<DecoratorService>();
			var roots =
				service.GetRootObjects()
					.OfType<UIElement>()
					.Where(o => decoratorService.GetDecorator(o) == this.Owner);
			foreach(var o in roots.Reverse()) {
				var popup = o as Popup;
				if (popup != null)
					yield return popup.Child;
				else
					yield return o;
			}
		}

		private FrameworkElement GetVisualFromPosition(Point position) {
			foreach(var root in GetRootObjects()) {
				FrameworkElement target = null;
				// The callback skips hits that are not FrameworkElements or that lie inside an
				// adorner layer, and stops at the first hit left. The first root with such a hit
				// wins, and null means no root had one.
				VisualTreeHelper.HitTest(root, HitTestFilterInvisible, hit => {
					var visual = hit.VisualHit as FrameworkElement;
					if(visual == null || service.GetAncestors<DependencyObject>(visual).OfType<AdornerLayer>().Any())
						return HitTestResultBehavior.Continue;
					target = visual;
					return HitTestResultBehavior.Stop;
				}, new PointHitTestParameters(position));
				if(target != null)
					return target;
			}
			return null;
		}

		/// <summary>
		/// Prunes the hit test by visibility: an invisible element is skipped along with its
		/// children, and a visible one that is not hit-test visible is skipped while its children
		/// are still tested. Visuals that are neither UIElement nor UIElement3D count as invisible
		/// and are pruned with their whole subtree.
		/// </summary>
		private static HitTestFilterBehavior HitTestFilterInvisible(DependencyObject potentialHitTestTarget) {
			var isVisible = false;
			var isHitTestVisible = false;

			var element = potentialHitTestTarget as UIElement;
			if (element != null) {
				isVisible = element.IsVisible;
				if(isVisible)
					isHitTestVisible = element.IsHitTestVisible;
			}
			else {
				var element3D = potentialHitTestTarget as UIElement3D;
				if(element3D != null) {
					isVisible = element3D.IsVisible;
					if(isVisible)
						isHitTestVisible = element3D.IsHitTestVisible;
				}
			}

			if(isVisible) {
				if(!isHitTestVisible)
					return HitTestFilterBehavior.ContinueSkipSelf;
				return HitTestFilterBehavior.Continue;
			}

			return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
		}

		/// <summary>
		/// Always clears the previous shape first, so a hidden cue, a null visual or a visual from
		/// another decorator's window leaves the canvas empty. With no argument it outlines the
		/// service's selected visual.
		/// </summary>
		private void RenderSelectionShape(FrameworkElement visual = null) {
			panel.Children.Clear();
			visual = visual ?? service.SelectedVisual as FrameworkElement;
			if (Visibility == Visibility.Visible && visual != null && ServiceProvider.GetService<DecoratorService>().GetDecorator(visual) == Owner) {
				Rect bounds;
				selectionShape = CreateSelectionShape(visual, service.SelectionSettings, out bounds);
				panel.Children.Add(selectionShape);
			}
		}

		private static System.Windows.Media.SolidColorBrush CreateTransparentBrush(System.Windows.Media.Color color, byte alpha) {
			return new System.Windows.Media.SolidColorBrush(ColorHelper.FromArgb(alpha, color.R, color.G, color.B));
		}

		/// <summary>
		/// Returns the element's outline as points in its own coordinates. Polygons and polylines
		/// use their own points, and a Line gives the rectangle spanned by its end points:
		/// (10,20)-(50,5) yields (10,20), (50,20), (50,5), (10,5). Any other element gives a
		/// rectangle of its actual size starting at the origin.
		/// </summary>
		private static PointCollection GetPoints(FrameworkElement element) {
			{ var polygon = element as Polygon; if(polygon != null) return polygon.Points; }
			{ var polyline = element as Polyline; if(polyline != null) return polyline.Points; }
			var result = new PointCollection();
			var line = element as Line;
			if(line != null) {
				result.Add(new Point { X = line.X1, Y = line.Y1 });
				result.Add(new Point { X = line.X2, Y = line.Y1 });
				result.Add(new Point { X = line.X2, Y = line.Y2 });
				result.Add(new Point { X = line.X1, Y = line.Y2 });
			}
			else {
				var point = new Point();
				var size = element.GetActualSize();

				var glyphs = element as System.Windows.Documents.Glyphs;
				if(glyphs != null) {
					// For Glyphs the rectangle's top-left corner is moved to OriginX and
					// ActualHeight above OriginY.
					point = new Point(glyphs.OriginX, glyphs.OriginY - glyphs.ActualHeight);
				}
				result.Add(point);
				result.Add(new Point(point.X + size.Width, point.Y));
				result.Add(new Point(point.X + size.Width, point.Y + size.Height));
				result.Add(new Point(point.X, point.Y + size.Height));
			}
			return result;
		}
		/// <summary>
		/// Maps the outline points into the coordinates of the farthest FrameworkElement ancestor
		/// and computes their bounding box. An unavailable visual gives no points and empty bounds.
		/// If a transform throws, the bounds become empty and only the points mapped before the
		/// failure are kept.
		/// </summary>
		private static PointCollection GetTransformedPoints(FrameworkElement visual,
			out Rect bounds) {
			var result = new PointCollection();
			var popup = visual as Popup;
			if (popup != null && popup.Child != null)
				visual = (FrameworkElement)popup.Child;
			var service = ServiceProvider.GetService<FirstFloor.XamlSpy.Services.Tree.VisualTreeService>();
			if (!service.IsAvailable(visual)) {
				bounds = default(Rect);
				return result;
			}

			var minX = double.MaxValue;
			var maxX = double.MinValue;
			var minY = double.MaxValue;
			var maxY = double.MinValue;

			try {
				var topLevel = service.GetAncestorsAndSelf<DependencyObject>(visual).OfType<FrameworkElement>().LastOrDefault(); // get toplevel
				var t = visual.TransformToVisual(topLevel);
				foreach(var p in GetPoints(visual)) {
					GeneralTransform transform = t;
					var point = transform.Transform(p);
					if(topLevel.FlowDirection == FlowDirection.RightToLeft)
						point = new Point(topLevel.ActualWidth - point.X, point.Y);
					minX = Math.Min(point.X, minX);
					maxX = Math.Max(point.X, maxX);
					minY = Math.Min(point.Y, minY);
					maxY = Math.Max(point.Y, maxY);
					result.Add(point);
				}
				// Bounds are truncated to whole numbers. For example, minX 10.7 and maxX 40.2 give
				// X 10 and Width (int)29.5 = 29.
				bounds = new Rect((int)minX, (int)minY, (int)(maxX - minX), (int)(maxY - minY));
			}
			catch (System.Exception) {
				bounds = default(Rect);
			}
			return result;
		}

		/// <summary>
		/// Builds the outline polygon in the settings colour, never hit-testable. Without the
		/// Stroke flag its stroke thickness stays 0, so only a fill, if one is set, shows.
		/// </summary>
		private static Polygon CreateSelectionShape(FrameworkElement visual, _SelectionSettings settings, out Rect bounds) {
			var group = new System.Windows.Media.TransformGroup();
			var b = new System.Windows.Media.SolidColorBrush(ColorHelper.FromArgb(settings.Color));
			var result = new Polygon {
				Points = GetTransformedPoints(visual, out bounds),
				Stroke = b,
				StrokeLineJoin = System.Windows.Media.PenLineJoin.Round,
				StrokeThickness = 0,
				IsHitTestVisible = false,
				RenderTransform = group
			};

			if((settings.Options & SelectionOptions.Stroke) > 0) {

				// Inverted gives a 3-pixel stroke with 2-on 1-off dashes; otherwise the stroke is
				// 1 pixel with 4-on 3-off dashes.
				if((settings.Options & SelectionOptions.Inverted) > 0) {
					result.StrokeThickness = 3;
					result.StrokeDashArray.Add(2);
					result.StrokeDashArray.Add(1);
				}
				else {
					result.StrokeThickness = 1;
					result.StrokeDashArray.Add(4);
					result.StrokeDashArray.Add(3);
				}
				if((settings.Options & SelectionOptions.Animate) > 0) {
					var animation = new System.Windows.Media.Animation.DoubleAnimation();
					System.Windows.Media.Animation.Storyboard.SetTarget(animation, result);
					System.Windows.Media.Animation.Storyboard.SetTargetProperty(animation, new PropertyPath("StrokeDashOffset"));
					// Animating the dash offset from one full dash cycle down to 0 makes the
					// dashes march. For the plain style that is 4 + 3 = 7 units every 0.3 seconds,
					// repeated forever, starting when the polygon is loaded.
					animation.From = result.StrokeDashArray.Sum();
					animation.To = 0;
					animation.Duration = new Duration(TimeSpan.FromSeconds(.3));
					animation.AutoReverse = false;
					animation.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;
					var storyBoard = new System.Windows.Media.Animation.Storyboard();
					storyBoard.Children.Add(animation);
					var play = new System.Windows.Media.Animation.BeginStoryboard();
					play.Storyboard = storyBoard;
					var a = new System.Windows.EventTrigger(Canvas.LoadedEvent);
					a.Actions.Add(play);
					result.Triggers.Add(a);
				}
			}
			if((settings.Options & SelectionOptions.Fill) > 0) {
				// The fill reuses the stroke colour with an alpha of 68 out of 255.
				result.Fill = CreateTransparentBrush(b.Color, 68);
			}

			return result;
		}
	}
	/// <summary>
	/// Base for cues: owns a grid container that starts collapsed. Through virtual hooks it tells
	/// subclasses when the container's size changes or when its visibility actually changes.
	/// </summary>
	internal abstract class VisualCue {
		private WindowDecorator owner;
		private Grid container;
		public VisualCue(WindowDecorator owner) {
			this.owner = owner;
			this.container = new Grid { Visibility = Visibility.Collapsed };
			this.container.SizeChanged += OnSizeChanged;
		}
		public WindowDecorator Owner {
			get { return owner; }
		}
		public Grid Container {
			get { return container; }
		}
		public Visibility Visibility {
			get { return container.Visibility; }
			set {
				// Setting the same visibility again does not call the hook.
				if(container.Visibility != value) {
					container.Visibility = value;
					OnVisibilityChanged();
				}
			}
		}
		public Size Size {
			get { return new Size(container.ActualWidth, container.ActualHeight); }
		}
		private void OnSizeChanged(object sender, SizeChangedEventArgs e) {
			OnSizeChanged();
		}
		protected virtual void OnSizeChanged() {
		}
		protected virtual void OnVisibilityChanged() {
		}
	}

	internal class WindowDecorator {

		/// <summary>
		/// Holds the EventTracker attached to an element. Replacing or clearing the value disposes
		/// the old tracker through the change callback.
		/// </summary>
		private static readonly DependencyProperty EventTrackerProperty =
			DependencyProperty.RegisterAttached("EventTracker", typeof(EventTracker), typeof(WindowDecorator), new PropertyMetadata(null, OnEventTrackerChanged));

		private FrameworkElement rootVisual;
		private Popup cuesPopup;
		private Grid cuesPanel;
		private DispatcherTimer timer;
		private SelectionCue selection;

		/// <summary>
		/// The cue panel is built first because CreateCues also sets the selection cue that pointer
		/// moves are sent to. The popup stays open and carries the tree service's IsInternalPopup
		/// flag, and the timer's ticks look for the main window.
		/// </summary>
		public WindowDecorator() {
			this.cuesPanel = CreateCues();
			this.cuesPopup = new Popup { Child = cuesPanel };
			this.cuesPopup.IsOpen = true;
			this.cuesPopup.SetValue(FirstFloor.XamlSpy.Services.Tree.DependencyObjectTreeService.IsInternalPopupProperty, true);
			this.timer = new DispatcherTimer();
			this.timer.Tick += OnTimerTick;
			this.timer.Start();
		}

		public FrameworkElement RootVisual {
			get { return rootVisual; }
			private set {
				// Only a real change runs the handler, so the timer's repeated assignment of the
				// same window does nothing.
				if(rootVisual != value) {
					var oldValue = rootVisual;
					rootVisual = value;
					OnRootVisualChanged(oldValue, value);
				}
			}
		}

		private void OnRootVisualChanged(FrameworkElement oldValue, FrameworkElement newValue) {
			if(oldValue != null) {
				// Clearing the attached property disposes the old root's tracker via
				// OnEventTrackerChanged.
				oldValue.ClearValue(EventTrackerProperty);
				oldValue.SizeChanged -= OnRootVisualSizeChanged;
			}

			double width = 0;
			double height = 0;
			if(newValue != null) {
				EventTracker tracker = new EventTracker(this, newValue);
				newValue.SetValue(EventTrackerProperty, tracker);
				newValue.SizeChanged += OnRootVisualSizeChanged;
				// The cues lie over the root, whose coordinates the selection shape is drawn in.
				cuesPopup.PlacementTarget = newValue;
				cuesPopup.Placement = PlacementMode.Relative;
				width = newValue.ActualWidth;
				height = newValue.ActualHeight;
			}

			// With no new root, the panel shrinks to 0 by 0.
			UpdatePanelSize(width, height);
		}

		private void OnRootVisualSizeChanged(object sender, SizeChangedEventArgs e) {
			UpdatePanelSize(e.NewSize.Width, e.NewSize.Height);
		}

		private FrameworkElement FindRootVisual() {
			var application = Application.Current;
			return application != null ? application.MainWindow : null;
		}

		/// <summary>
		/// Re-reads the main window on every tick: every 0.1 seconds while there is none, then
		/// every second, so a change of main window is picked up within a second.
		/// </summary>
		private void OnTimerTick(object sender, object e) {
			timer.Stop();
			RootVisual = FindRootVisual();
			timer.Interval = TimeSpan.FromSeconds(rootVisual == null ? .1 : 1);
			timer.Start();
		}

		private static void OnEventTrackerChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
			EventTracker oldValue = (EventTracker)e.OldValue;
			if (oldValue != null)
				oldValue.Dispose();

			EventTracker newValue = (EventTracker)e.NewValue;
			// For popups, the tracker is also cleared when the popup closes, which disposes it.
			// Clearing the tracker removes that Closed handler again.
			Popup popup = o as Popup;
			if (popup != null) {
				if(newValue != null)
					popup.Closed += OnPopupClosed;
				else
					popup.Closed -= OnPopupClosed;
			}
		}

		private static void OnPopupClosed(object sender, EventArgs e) {
			((Popup)sender).ClearValue(EventTrackerProperty);
		}

		internal void OnPointerMoved(Point position, FrameworkElement source) {
			selection.OnPointerMoved(position);
		}

		internal bool OnKeyPressed(Key key) {
			return false;
		}

		/// <summary>
		/// Builds the cue panel. Its implicit Grid style gives nested grids, such as the cue
		/// containers, a null background.
		/// </summary>
		private Grid CreateCues() {
			var panel = new Grid();
			var style = new Style(typeof(Grid));
			style.Setters.Add(new Setter(Panel.BackgroundProperty, null));
			panel.Resources.Add(typeof(Grid), style);
			this.selection = new SelectionCue(this);
			panel.Children.Add(selection.Container);
			return panel;
		}

		private void UpdatePanelSize(double width, double height) {
			// Called on every root change and every root resize, so the panel always follows the
			// root's current size.
			cuesPanel.Width = width;
			cuesPanel.Height = height;
		}
	}
}
