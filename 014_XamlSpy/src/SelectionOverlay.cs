using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using FirstFloor.XamlSpy;
using FirstFloor.XamlSpy.Services;

internal sealed class SelectionOverlay : AdornerBase {
    private WeakReference targetReference;

    private Polygon selectionPolygon;

/// <summary>
    /// The canvas.
    /// </summary>
    private readonly Canvas canvas;

/// <summary>
    /// Is picking enabled?
    /// </summary>
    private bool isPicking;

/// <summary>
    /// The UI service.
    /// </summary>
    private UIService uiService;

/// <summary>
    /// The value source host.
    /// </summary>
    private ValueSourceHost valueSourceHost = new ValueSourceHost();

/// <summary>
    /// Initializes a new instance of the <see cref="SelectionOverlay"/> class.
    /// </summary>
    public SelectionOverlay(PopupAdornerHost service): base(service) {
        // so the complete window handles stuff
        this.canvas = new Canvas();
        this.canvas.IsHitTestVisible = false;
        this.canvas.Background = new SolidColorBrush(Colors.Transparent);
        this.canvas.MouseLeftButtonDown += this.OnCanvasMouseLeftButtonDown;
        this.canvas.MouseMove += this.OnCanvasMouseMove;

        this.GetContainer().Children.Add(this.canvas);

        // be sure we are hidden in the beginning
        this.SetHidden(true);
    }

    /// <summary>
    /// Returns the UI service.
    /// </summary>
    private UIService GetUIService() {
        if (this.uiService == null) {
            this.uiService = ClientRegistration.GetInstance().GetClient().GetServices().GetService<UIService>();
        }

        return this.uiService;
    }

    /// <summary>
    /// Triggered when the layer is clicked on.
    /// </summary>
    private void OnCanvasMouseLeftButtonDown(object a, MouseButtonEventArgs args) {
        this.OnCanvasClicked(args.GetPosition(null));
    }

    /// <summary>
    /// Triggered when the mouse moves on the layer.
    /// </summary>
    private void OnCanvasMouseMove(object a, MouseEventArgs args) {
        this.OnCanvasMouseMoved(args.GetPosition(null));
    }

    /// <summary>
    /// Called when the canvas is clicked on.
    /// </summary>
    private void OnCanvasClicked(Point position) {
        if (this.isPicking) {
            this.SelectAt(position);
            // Picking ends after the first click, so one click selects exactly one element.
            this.SetPicking(false);
        }
    }

    /// <summary>
    /// Called on mouse move.
    /// </summary>
    private void OnCanvasMouseMoved(Point position) {
        if (this.isPicking) {
            // While picking, the selection follows the mouse on every move, not only on click.
            this.SelectAt(position);
        }
    }

    /// <summary>
    /// Returns the UI elements to hit.
    /// </summary>
    /// <returns>The elements.</returns>
    private IEnumerable<UIElement> GetHitRoots() {
        // Roots are reversed so later entries, taken to be the topmost popups, are tested first;
        // for a Popup the hit test runs on its Child, because the Popup itself has no visual
        // content in the host tree. The roots are the host's element and its popups.
        return (
            from e in this.GetHost().GetElements(true)
            select new { E = e, Popup = e as Popup }).Reverse().Select(e => e.Popup == null ? e.E : e.Popup.Child);
    }

#region Hit test

/// <summary>
    /// Hits all elements based on the position. 
    /// </summary>
    /// <param name="position">A position.</param>
    private FrameworkElement HitTestAt(Point position) {
        // go by popup count
        foreach (var overallElement in this.GetHitRoots()) {
            // The result is reset per root so a hit from one root never leaks into the next.
            FrameworkElement hit = null;

            VisualTreeHelper.HitTest(
                overallElement, 
                FilterHitTest, 
                e => {
                    // Only FrameworkElement hits count; other visuals such as bare Visual or 3D
                    // hits leave hit null and the test continues deeper.
                    if (e.VisualHit != null) {
                        hit = e.VisualHit as FrameworkElement;
                    }

                    return hit != null
                               ? HitTestResultBehavior.Stop
                               : HitTestResultBehavior.Continue;
                }, 
                new PointHitTestParameters(position));

            if (hit != null) {
                return hit;
            }
        }

        // Null when no root yields a FrameworkElement under the point; callers then keep the
        // current selection.
        return null;
    }

    /// <summary>
    /// Filters elements that can be hit tested.
    /// </summary>
    /// <param name="o">The element.</param>
    /// <returns>The filter behavior.</returns>
    private static HitTestFilterBehavior FilterHitTest(DependencyObject o) {
        bool isVisible = false;
        bool isHitTestVisible = false;

        if (o is UIElement) {
            var e = (UIElement)o;
            isVisible = e.IsVisible;
            if (isVisible) {
                isHitTestVisible = e.IsHitTestVisible;
            }
        }
        else if (o is UIElement3D) {
            var e = (UIElement3D)o;
            isVisible = e.IsVisible;
            if (isVisible) {
                isHitTestVisible = e.IsHitTestVisible;
            }
        }

        if (isVisible) {
            if (!isHitTestVisible) {
                // HitTestFilterBehavior.ContinueSkipSelfAndChildren == get it not even in the collection
                return HitTestFilterBehavior.ContinueSkipSelf;
            }
            return HitTestFilterBehavior.Continue;
        }

        // Invisible elements and anything that is neither UIElement nor UIElement3D are pruned
        // with their whole subtree.
        return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
    }
#endregion

#region Mode

/// <summary>
    /// Controls how picking works.
    /// </summary>
    /// <param name="value">True to enable picking.</param>
    private void SetPicking(bool value) {
        this.isPicking = value;

        if (!value) {
            // Turning hit testing off and restoring the transparent brush lets the inspected
            // window receive mouse input again once picking ends.
            this.canvas.IsHitTestVisible = false;
            this.canvas.Background = new SolidColorBrush(Colors.Transparent);

            // show the indicator at last position
            this.GetHost().GetPointerHint().ShowPosition();
        }
        else {
            this.GetHost().GetPointerHint().SetVisible(false);
            // The key layer is cleared first and then given the picking hint text.
            this.GetHost().GetPointerHint().ShowHint(ResourceStringDecoder.GetString(-1878163109));
            this.canvas.IsHitTestVisible = true;
            // An alpha of 1 keeps the canvas visually clear but gives it a non-null brush, which
            // WPF needs before the canvas receives mouse events; a Transparent brush here would
            // let clicks and moves fall through to the inspected UI.
            this.canvas.Background = new SolidColorBrush(Color.FromArgb(1, 255, 255, 255));
        }
    }

/// <summary>
    /// Updates the associated element based on the position.
    /// </summary>
    /// <param name="position">The new position.</param>
    private void SelectAt(Point position) {
        var element = this.HitTestAt(position);
        if (element != null) {
            // Elements that are not hit leave the current selection unchanged.
            this.GetUIService().SelectInHost(this.GetHost(), element, true);
        }
    }

#endregion

#region Event management

/// <summary>
    /// Sets up layout monitoring.
    /// </summary>
    /// <param name="oldElement">The old element to stop monitoring.</param>
    /// <param name="newElement">The new element.</param>
    internal void TrackLayoutUpdates(FrameworkElement oldElement, FrameworkElement newElement) {
        if (oldElement != null) {
            oldElement.LayoutUpdated -= this.OnTargetLayoutUpdated;
        }

        if (newElement != null) {
            newElement.LayoutUpdated += this.OnTargetLayoutUpdated;
        }
    }

    /// <summary>
    /// Selects the element at the position when the feature is enabled.
    /// </summary>
    /// <param name="position">The position.</param>
    /// <param name="element">The element.</param>
    internal void SelectIfEnabled(Point position, FrameworkElement element) {
        if (FeatureGate.aax()) {
            this.SelectAt(position);
        }
    }

    protected override void OnRefresh() {
        this.RedrawSelection();
    }

    /// <summary>
    /// Called when the target element is layouted.
    /// </summary>
    private void OnTargetLayoutUpdated(object sender, EventArgs e) {
        if (!this.IsShown()) {
            return;
        }

        var element = this.GetTarget();
        // The polygon is only redrawn when the transformed corner points differ from the drawn
        // ones, because LayoutUpdated fires often and redrawing rebuilds every canvas child.
        if (element != null && ElementHelper.HasPresentationSource(element) && this.selectionPolygon != null) {
            Rect bounds;
            var points = this.GetTargetPoints(element, out bounds);
            // Points are compared exactly, so any sub-pixel movement also triggers a redraw.
            if (!this.ArePointsEqual(points, this.selectionPolygon.Points)) {
                this.RedrawSelection();
            }
        }
    }

    /// <summary>
    /// Returns the target element. 
    /// </summary>
    public FrameworkElement GetTarget() {
        if (this.targetReference != null && this.targetReference.IsAlive) {
            // The target is held weakly so selecting an element never keeps it alive; once
            // collected, the overlay behaves as if nothing is selected.
            return (FrameworkElement) this.targetReference.Target;
        }

        return null;
    }

    /// <summary>
    /// Sets the target element. 
    /// </summary>
    /// <param name="element">The target element.</param>
    public void SetTarget(FrameworkElement element) {
        // Setting the same element again is a no-op, which also avoids re-clearing other hosts.
        if (this.GetTarget() == element) {
            return;
        }

        if (element != null) {
            this.targetReference = new WeakReference(element);

            // defocus others
            foreach (var service in PopupAdornerHost.EnumerateAll()) {
                if (service != this.GetHost()) {
                    service.GetSelectionLayer().SetTarget(null);
                }
            }
        }
        else {
            this.targetReference = null;
        }

        this.ShowSelection(element);
    }

    /// <summary>
    /// Refreshes the selector based on the element.
    /// </summary>
    public void RedrawSelection() {
        var targetElement = this.GetTarget();
        if (targetElement != null) {
            this.ShowSelection(targetElement);
        }
    }

    /// <summary>
    /// Enables picking.
    /// </summary>
    public void Activate() {
        this.SetPicking(true);
    }

#endregion

    /// <summary>
    /// Returns a solid color with the given opacity.
    /// </summary>
    public static SolidColorBrush CreateBrush(Color color, byte alpha) {
        return new SolidColorBrush(Color.FromArgb(alpha, color.R, color.G, color.B));
    }

#region Show

/// <summary>
    /// Sets the element.
    /// </summary>
    private void ShowSelection(FrameworkElement element) {
        // Children are cleared first so the polygon, arrow and label from the previous target
        // never remain; with a null element the overlay ends up empty.
        this.canvas.Children.Clear();

        if (this.IsShown() && element != null) {
            var selectionSettings = this.GetUIService().GetSelectionSettings();
            String text;
            double textWidth, textHeight;
            double x, y;
            double arrowStartX, arrowStartY;

            // The bounds come out in integer units from GetTargetPoints and drive all label
            // placement below.
            this.selectionPolygon = this.CreateSelectionPolygon(element, selectionSettings, out var noMercyBounds);

            // how about the tooltip?
            if (selectionSettings.ShowTooltip) {
                var filePath = XamlMetadata.GetSourceInfo(element);
                text = element.GetType().Name;
                var name = ElementHelper.GetName(element);
                if (!string.IsNullOrEmpty(name)) {
                    text = $"{text}, {name}";
                }

                if (SourceInfo.TryParse(filePath, out var fileSpec)) {
                    text = $"{text}, {fileSpec.FileName}:{fileSpec.LineNumber}";
                }

                var textBlock = new TextBlock {
                    Foreground = new SolidColorBrush(Colors.White),
                    FontFamily = new FontFamily("Tahoma"),
                    FontSize = 11,
                    Margin = new Thickness(3),
                    Text = text
                };

                // measure
                var typeFace = new Typeface(
                    textBlock.FontFamily, 
                    FontStyles.Normal, 
                    FontWeights.Normal, 
                    FontStretches.Normal);
                var formattedText = new FormattedText(
                    text, 
                    CultureInfo.InvariantCulture, 
                    FlowDirection.LeftToRight, 
                    typeFace, 
                    11, 
                    Brushes.Black,
                    null,
                    TextFormattingMode.Display);

                // Six is added to width and height to cover the 3-unit TextBlock margin on each
                // side; for example text 80 wide and 13 high gives a box of 86 by 19.
                textWidth = formattedText.WidthIncludingTrailingWhitespace + 6;
                textHeight = formattedText.Height + 6;
                x = noMercyBounds.Left + (noMercyBounds.Width / 2.0);
                // The label sits 25 units below the element, centred horizontally on it at first.
                y = noMercyBounds.Bottom + 25;
                arrowStartX = noMercyBounds.Left + (noMercyBounds.Width / 2.0);
                arrowStartY = noMercyBounds.Bottom;

                // hit bottom?
                if (y + textHeight > this.GetHostSize().Height) {
                    arrowStartY = noMercyBounds.Top;
                    y = Math.Max(0, noMercyBounds.Top - 25 - textHeight);
                }

                // hit right?
                if (x + textWidth > this.GetHostSize().Width) {
                    // If it would pass the right edge, it moves to the element's left; the arrow
                    // starts at the left edge only when the label's centre lies left of the
                    // element.
                    x = Math.Max(0, noMercyBounds.Left - textWidth);
                    if (x + (textWidth / 2) < noMercyBounds.Left) {
                        arrowStartX = noMercyBounds.Left;
                    }
                }

                // too low?
                if (x < 0) {
                    arrowStartX = noMercyBounds.Right;
                    x = noMercyBounds.Right;
                }

                // display tooltip
                var brush = selectionSettings.GetSelectionBrush();
                var border = new Border {
                    Background = brush, 
                    IsHitTestVisible = false, 
                    RenderTransform = new TranslateTransform {X = x, Y = y}, 
                    Child = textBlock
                };

                // draw a arrow pointing to from the element to the tooltip
                var arrow = new Line {
                    Stroke = brush, 
                    StrokeThickness = 1, 
                    X1 = arrowStartX, 
                    Y1 = arrowStartY, 
                    X2 = x + (textWidth / 2), 
                    Y2 = y + (textHeight / 2)
                };

                // The arrow is added before the label so the label is drawn over the arrow's end
                // point at the label centre.
                this.canvas.Children.Add(arrow);
                this.canvas.Children.Add(border);
            }

            // add visual part
            this.canvas.Children.Add(this.selectionPolygon);
        }
    }

/// <summary>
    /// Triggered when the size changes.
    /// </summary>
    private void OnSizeChanged(object s, SizeChangedEventArgs e) {
        this.RedrawSelection();
    }

#endregion

    /// <summary>
    /// Returns true if the points are not different from the other. 
    /// </summary>
    private bool ArePointsEqual(PointCollection first, PointCollection other) {
        if (first.Count != other.Count) {
            return false;
        }

        for (var i = 0; i < first.Count; i++) {
            if (first[i] != other[i]) {
                return false;
            }
        }

        return true;
    }

/// <summary>
    /// Computes the location in of the element in the cover canvas with margins around it. The result size is the view of
    /// the elements. 
    /// </summary>
    /// <param name="element">The element.</param>
    /// <param name="bounds">The size bounds.</param>
    internal PointCollection GetTargetPoints(FrameworkElement element, out Rect bounds) {
        // point relative and transformed to the canvas
        var points = new PointCollection();

        var popup = element as Popup;
        if (popup?.Child != null) {
            // For a Popup the outline follows its Child, because the Popup itself has no rendered
            // size in its own tree.
            element = (FrameworkElement) popup.Child;
        }

        // An empty point list and empty bounds are returned when the element or the host root is
        // unusable; ShowSelection then draws an empty polygon.
        if (!ElementHelper.HasPresentationSource(element) || this.GetHost().GetElement() == null) {
            bounds = new Rect();
            return points;
        }

        var minX = double.MaxValue;
        var maxX = double.MinValue;
        var minY = double.MaxValue;
        var maxY = double.MinValue;

        try {
            // convert the points to the top level
            var root = this.GetHost().GetElement();
            // The adorner decorator is preferred as the coordinate root when present, so points
            // match the layer the canvas lives in.
            root = this.GetHost().GetAdornerDecorator() ?? root;
            // TransformToVisual throws when the element and root share no common ancestor; the
            // catch below turns that into empty bounds while keeping any points already added.
            var transform = element.TransformToVisual(root);

            // compute bb
            foreach (var point in SelectionOverlay.GetElementPoints(element)) {
                var transformed = transform.Transform(point);

                if (root.FlowDirection == FlowDirection.RightToLeft) {
                    // In right-to-left layout the X coordinate is mirrored against the root width,
                    // so the outline lands on the visible side.
                    transformed = new Point(root.ActualWidth - transformed.X, transformed.Y);
                }

                // compute bb
                minX = Math.Min(transformed.X, minX);
                maxX = Math.Max(transformed.X, maxX);
                minY = Math.Min(transformed.Y, minY);
                maxY = Math.Max(transformed.Y, maxY);

                points.Add(transformed);
            }

            // Bounds are truncated to whole units; for example minX 10.7 and maxX 50.2 give Left
            // 10 and Width 40.
            bounds = new Rect((int) minX, (int) minY, (int) (maxX - minX), (int) (maxY - minY));
        }
        catch (Exception) {
            bounds = new Rect();
            return points;
        }

        return points;
    }

/// <summary>
    /// Get the List of element points. 
    /// </summary>
    /// <param name="element">The element.</param>
    private static PointCollection GetElementPoints(FrameworkElement element) {
        {
            var shape = element as Polygon;
            if (shape != null) {
                // Polygons and polylines use their own points, so the outline follows the real
                // shape and not its box.
                return shape.Points;
            }
        }

        {
            var shape = element as Polyline;
            if (shape != null) {
                return shape.Points;
            }
        }

        var points = new PointCollection();
        {
            var shape = element as Line;
            if (shape != null) {
                points.Add(new Point(shape.X1, shape.Y1));
                // A line yields the four corners of the box spanned by its end points.
                points.Add(new Point(shape.X2, shape.Y1));
                points.Add(new Point(shape.X2, shape.Y2));
                points.Add(new Point(shape.X1, shape.Y2));
            }
        }

        if (points.Count == 0) {
            Point origin = new Point();

            Size size = element.RenderSize;
            // A zero render size, as before the first render, falls back to ActualWidth and
            // ActualHeight when they are finite.
            if (size.Width == 0 && !double.IsInfinity(element.ActualWidth)) {
                size.Width = element.ActualWidth;
            }

            if (size.Height == 0 && !double.IsInfinity(element.ActualHeight)) {
                size.Height = element.ActualHeight;
            }

            {
                var shape = element as Glyphs;
                if (shape != null) {
                    // Glyphs place text from a baseline origin, so the box is shifted up by its
                    // height to cover the glyphs.
                    origin = new Point(shape.OriginX, shape.OriginY - shape.ActualHeight);
                }
            }

            points.Add(origin);
            points.Add(new Point(origin.X + size.Width, origin.Y));
            points.Add(new Point(origin.X + size.Width, origin.Y + size.Height));
            points.Add(new Point(origin.X, origin.Y + size.Height));
        }

        return points;
    }

/// <summary>
    /// Returns a polygon indicating outlines for the given element.
    /// </summary>
    /// <param name="element">The UI element to outline.</param>
    /// <param name="settings">The selection settings.</param>
    /// <returns>A polygon indicating outlines for the given element.</returns>
    private Polygon CreateSelectionPolygon(FrameworkElement element, SelectionSettings settings, out Rect bounds) {
        var transformGroup = new TransformGroup();

        // initial shape
        var selectionBrush = settings.GetSelectionBrush();
        var shape = new Polygon {
                                     Points = this.GetTargetPoints(element, out bounds), 
                                     Stroke = selectionBrush, 
                                     StrokeLineJoin = PenLineJoin.Round, 
                                     IsHitTestVisible = false, 
                                     RenderTransform = transformGroup
                                 };

        // borders?
        if (settings.BorderThickness == SelectionBorderThickness.None) {
            // With no border the dash animation below is skipped, since there is no stroke to
            // animate.
            shape.StrokeThickness = 0;
        }
        else if (settings.BorderThickness == SelectionBorderThickness.Thick) {
            shape.StrokeThickness = 3;
            shape.StrokeDashArray.Add(2);
            shape.StrokeDashArray.Add(1);
        }
        else if (settings.BorderThickness == SelectionBorderThickness.Thin) {
            shape.StrokeThickness = 1;
            shape.StrokeDashArray.Add(4);
            shape.StrokeDashArray.Add(3);
        }

        // fill
        if (settings.Fill) {
            // The fill reuses the selection colour at alpha 68 of 255, about 27 percent opacity,
            // leaving the element readable under it.
            shape.Fill = SelectionOverlay.CreateBrush(selectionBrush.Color, 68);
        }

        // animate
        if (settings.Animate && settings.BorderThickness != SelectionBorderThickness.None) {
            var animation = new DoubleAnimation();
            Storyboard.SetTarget(animation, shape);
            Storyboard.SetTargetProperty(animation, new PropertyPath("StrokeDashOffset"));
            // Animating the offset from the dash pattern length to 0 moves the dashes by exactly
            // one period per cycle, so the repeat has no visible jump; for Thick this runs from 3
            // to 0 every 0.3 seconds.
            animation.From = shape.StrokeDashArray.Sum();
            animation.To = 0;
            animation.Duration = new Duration(TimeSpan.FromSeconds(0.3));
            animation.AutoReverse = false;
            animation.RepeatBehavior = RepeatBehavior.Forever;

            var storyboard = new Storyboard();
            storyboard.Children.Add(animation);

            var beginStoryboard = new BeginStoryboard();
            beginStoryboard.Storyboard = storyboard;

            // The storyboard starts on Loaded, meaning only once the polygon is in the canvas.
            var trigger = new EventTrigger(FrameworkElement.LoadedEvent);
            trigger.Actions.Add(beginStoryboard);
            shape.Triggers.Add(trigger);
        }

        return shape;
    }
}

/// <summary>
/// Parses duration, accepts "Automatic" and "Forever".
/// </summary>
internal sealed class DurationConverter : ValueConverter<Duration> {
    /// <summary>
    /// Parses into a value.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <returns>A value.</returns>
    public override Duration ConvertFromString(string text) {
        if ("Automatic".Equals(text, StringComparison.OrdinalIgnoreCase)) {
            return Duration.Automatic;
        }

        if ("Forever".Equals(text, StringComparison.OrdinalIgnoreCase)) {
            return Duration.Forever;
        }

        // Every other text goes to TimeSpanConverter, which decides what is accepted and what
        // throws.
        return new Duration(new TimeSpanConverter().ConvertFromString(text));
    }

    /// <summary>
    /// Returns a text representation.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>A text representation.</returns>
    public override string ConvertToString(Duration value) {
        if (value == Duration.Automatic) {
            return "Automatic";
        }

        if (value == Duration.Forever) {
            return "Forever";
        }

        // A duration with no time span that is neither Automatic nor Forever cannot be formatted.
        if (!value.HasTimeSpan) {
            throw new ArgumentException($"Invalid duration: {value}.");
        }

        return new TimeSpanConverter().ConvertToString(value.TimeSpan);
    }
}

/// <summary>
/// Manages the client registration.
/// </summary>
internal sealed partial class ClientRegistration {
    /// <summary>
    /// A single instance of this class
    /// </summary>
    private static readonly ClientRegistration instance = new ClientRegistration();

    /// <summary>
    /// The registration client.
    /// </summary>
    private RegistrationClient client;

    /// <summary>
    /// The last registered key.
    /// </summary>
    private string lastKey;

    /// <summary>
    /// The last registered level.
    /// </summary>
    private int lastLevel;

    /// <summary>
    /// The last registered version.
    /// </summary>
    private string lastVersion;

    /// <summary>
    /// Whether the registration was confirmed.
    /// </summary>
    private bool registrationConfirmed;

/// <summary>
    /// Initializes a new instance of the <seealso cref="ClientRegistration"/> class.
    /// </summary>
    private ClientRegistration() {
        this.client = new RegistrationClient();
        this.client.AddReadyHandler(new EventHandler(this.OnClientReady));
    }

    /// <summary>
    /// Returns the single instance.
    /// </summary>
    public static ClientRegistration GetInstance() {
        return instance;
    }

    /// <summary>
    /// Returns the client.
    /// </summary>
    internal RegistrationClient GetClient() {
        return this.client;
    }

    /// <summary>
    /// Returns true when the client is ready. 
    /// </summary>
    public bool IsRegistered() {
        return this.client.IsServiceConnected();
    }

    /// <summary>
    /// Re-fires the registration, for example after failing.
    /// </summary>
    internal void ReregisterLast() {
        // Nothing is sent until Register has run at least once.
        if (this.lastKey != null) {
            this.Register(this.lastKey, this.lastLevel, this.lastVersion);
        }
    }

    /// <summary>
    /// Registers the application.
    /// </summary>
    public void Register(string key, int level, string version) {
        UiThread.VerifyAccess();

        // remember for feedbacks
        this.lastKey = key;
        this.lastLevel = level;
        this.lastVersion = version;
        // The confirmed flag is reset before each request and read by OnClientReady.
        this.registrationConfirmed = false;

        this.client.lp(key, level, version).ContinueWith(
            task => this.OnRegistrationCompleted(task, key, level));
    }

    /// <summary>
    /// Registeres the default free version.
    /// </summary>
    public void Unregister() {
        UiThread.VerifyAccess();
        this.client.Close();
    }

    /// <summary>
    /// Triggered when the client is ready.
    /// </summary>
    private void OnClientReady(object sender, EventArgs e) {
        var url = "premium-ready";
        // The ready notice becomes the downgraded one unless the registration was confirmed.
        if (!this.registrationConfirmed) {
            url = "premium-downgraded";
        }

        PopupAdornerHost.GetDefault().GetMessageBar().AddNotice(url, true, new RelayCommand[] { PopupAdornerHost.GetDefault().GetEventRouter().GetSelectElementCommand() });
    }
}

/// <summary>
/// Supports "GUID".
/// </summary>
internal sealed class GuidConverter : ValueConverter<Guid> {
    /// <summary>
    /// Parses into a value.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <returns>A value.</returns>
    public override Guid ConvertFromString(string text) {
        return Guid.Parse(text);
    }

    /// <summary>
    /// Returns a text representation.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>A text representation.</returns>
    public override string ConvertToString(Guid value) {
        // The "N" format writes 32 hex digits without hyphens or braces; Guid.Parse reads that
        // form back.
        return value.ToString("N");
    }
}
