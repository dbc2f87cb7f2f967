/*
 * Hosts an overlay grid of five layers over a WPF window: cue tabs, pointer palette, selection,
 * pointer hint and message bar. It is shown either in a PopupEx sized to the window's content or,
 * when XamlSpyBootstrap.RenderCuesInPopup is false, as an adorner on the window's first tree
 * child. Each window gets one host through an attached property, and the main window shares a
 * default host created with no window. A DispatcherTimer drives Refresh, which attaches the host
 * once a window exists, retargets the element and lets the default host create hosts for other
 * windows. Property change callbacks and Closed handlers dispose the previous host or forwarder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using FirstFloor.XamlSpy;
using FirstFloor.XamlSpy.UI.Controls;

sealed partial class PopupAdornerHost : IDisposable
{
    /// <summary>
    /// A unique id per host, set as the automation id of its popup or adorner.
    /// </summary>
    private readonly string hostId = Guid.NewGuid().ToString();

    /// <summary>
    /// The shared host from GetDefault. It is the only instance built with isWindowHost true, and
    /// it starts with no window.
    /// </summary>
    static PopupAdornerHost defaultInstance;

    private bool isDisposed;
    /// <summary>
    /// Changed only through SetElement, which calls ChangeTarget.
    /// </summary>
    private FrameworkElement currentElement;
    /// <summary>
    /// The size last applied to cueGrid; SetSize skips equal sizes.
    /// </summary>
    private Size currentSize;
    private Window window;
    /// <summary>
    /// True only for the default host. It keeps Refresh polling and lets it create hosts for other
    /// windows.
    /// </summary>
    private bool isWindowHost;
    private DispatcherTimer refreshTimer;
    /// <summary>
    /// Non-null only in popup mode after a window was attached. Otherwise frameworkAdorner carries
    /// cueGrid.
    /// </summary>
    private PopupEx cuePopup;
    private FrameworkElementAdorner frameworkAdorner;
    private AdornerDecorator adornerDecorator;
    private Grid cueGrid;
    private OverlayCommands eventRouter;
    private TabLayer cueLayer;
    private Palette pointerLayer;
    private SelectionOverlay selectionLayer;
    private PointerHint pointerHint;
    private MessageBar messageBar;

    /// <summary>
    /// Attached to a Window, it holds that window's host. Replacing or clearing it disposes the
    /// previous host through OnWindowChanged.
    /// </summary>
    private readonly static DependencyProperty OwnerProperty = DependencyProperty.RegisterAttached("Decorator", typeof(PopupAdornerHost), typeof(PopupAdornerHost), new PropertyMetadata(null, OnWindowChanged));
    /// <summary>
    /// Attached to the target element, it holds its ElementEventForwarder. Replacing or clearing it
    /// disposes the old forwarder, and on a Popup the value is also tied to the Closed event.
    /// </summary>
    private readonly static DependencyProperty AdornedElementProperty = DependencyProperty.RegisterAttached("Owner", typeof(ElementEventForwarder), typeof(PopupAdornerHost), new PropertyMetadata(null, OnPopupChanged));
    /// <summary>
    /// Marks the cue popup, which IsCuePopup reads back.
    /// </summary>
    private readonly static DependencyProperty IsCuePopupProperty = DependencyProperty.RegisterAttached("IsUiCuePopup", typeof(bool), typeof(PopupAdornerHost));
    /// <summary>
    /// Set to true on the host's window by Dispose and read by IsClosed.
    /// </summary>
    private readonly static DependencyProperty IsDisposedProperty = DependencyProperty.RegisterAttached("Destroyed", typeof(bool), typeof(PopupAdornerHost));


    /// <summary>
    /// The order matters. CreateGrid reads window to build the TabLayer, AttachWindow needs cueGrid
    /// for the popup, and Refresh needs refreshTimer. With a null owner, AttachWindow does nothing
    /// and Refresh finds the window later.
    /// </summary>
    private PopupAdornerHost(Window owner, bool runtime)
    {
        window = owner;
        isWindowHost = runtime;
        cueGrid = CreateGrid();
        AttachWindow(owner);
        eventRouter = new OverlayCommands(this);
        refreshTimer = new DispatcherTimer();
        refreshTimer.Tick += OnRefreshTick;
        Refresh();
    }

    private Grid CreateGrid()
    {

        var grid = new Grid();

        // Adds an implicit Grid style with a null background to this grid's resources, so Grids
        // that resolve it draw no background.
        var style = new System.Windows.Style(typeof(Grid));
        style.Setters.Add(new Setter(Grid.BackgroundProperty, null));
        grid.Resources.Add(typeof(Grid), style);

        // Layers are added in this order, so later layers, ending with messageBar, are drawn above
        // earlier ones.
        cueLayer = new TabLayer(this, window == null);
        pointerLayer = new Palette(this);
        selectionLayer = new SelectionOverlay(this);
        pointerHint = new PointerHint(this);
        messageBar = new MessageBar(this);

        // Looks up the internal System.Windows.SystemResources type by reflection and calls its
        // FreezeFrameworkTemplates method with the grid and true. The step is skipped when the
        // type is absent.
        var type = typeof(DataTemplate).Assembly.GetType("System.Windows.SystemResources");
        if (type != null)
        {
            type.InvokeMember("FreezeFrameworkTemplates", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod, null, null, new object[] { grid, true });
        }
        grid.Children.Add(cueLayer.GetContainer());
        grid.Children.Add(pointerLayer.GetContainer());
        grid.Children.Add(selectionLayer.GetContainer());
        grid.Children.Add(pointerHint.GetContainer());
        grid.Children.Add(messageBar.GetContainer());
        return grid;
    }



    /// <summary>
    /// Runs from the constructor, or from Refresh once a windowless host finds its window. In popup
    /// mode the popup opens at once if the window is loaded, otherwise on Loaded. In both modes,
    /// size changes call UpdateSize.
    /// </summary>
    private void AttachWindow(Window window)
    {
        if (window != null)
        {
            if (XamlSpyBootstrap.RenderCuesInPopup)
            {
                cuePopup = new PopupEx(window, cueGrid)
                {
                    AllowsTransparency = true,
                    IsTopmost = false,
                    IsOpen = window.IsLoaded,
                };
                cuePopup.SetValue(IsCuePopupProperty, true);
                AutomationProperties.SetAutomationId(cuePopup, hostId);
                window.Loaded += OnWindowLoaded;
            }
            window.SizeChanged += OnWindowSizeChanged;
        }
    }

    private void OnWindowLoaded(object sender, RoutedEventArgs e)
    {
        cuePopup.IsOpen = true;
    }

    private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
    {
        UpdateSize();
    }


    /// <summary>
    /// Change callback for AdornedElementProperty. It disposes the replaced forwarder, and on a
    /// Popup it subscribes or unsubscribes OnPopupClosed depending on whether a new forwarder was
    /// set.
    /// </summary>
    private static void OnPopupChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        ElementEventForwarder oldValue = (ElementEventForwarder)e.OldValue;
        if (null != oldValue)
        {
            oldValue.Dispose();
        }
        ElementEventForwarder newValue = (ElementEventForwarder)e.NewValue;
        Popup popup = obj as Popup;
        if (null != popup)
        {
            if (null != newValue)
            {
                popup.Closed += OnPopupClosed;
            }
            else
            {
                popup.Closed -= OnPopupClosed;
            }
        }
    }

    /// <summary>
    /// Change callback for OwnerProperty. It disposes the replaced host, and on a Window it hooks
    /// or unhooks OnWindowClosed.
    /// </summary>
    private static void OnWindowChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        PopupAdornerHost oldValue = (PopupAdornerHost)e.OldValue;
        if (null != oldValue)
        {
            oldValue.Dispose();
        }
        PopupAdornerHost newValue = (PopupAdornerHost)e.NewValue;
        Window window = obj as Window;
        if (null != window)
        {
            if (null != newValue)
            {
                window.Closed += OnWindowClosed;
            }
            else
            {
                window.Closed -= OnWindowClosed;
            }
        }
    }

    /// <summary>
    /// Clearing the value fires OnPopupChanged, which disposes the forwarder and removes this
    /// handler.
    /// </summary>
    static void OnPopupClosed(object sender, EventArgs e)
    {
        ((Popup)sender).ClearValue(AdornedElementProperty);
    }

    /// <summary>
    /// Clearing the value fires OnWindowChanged, which disposes the window's host and removes this
    /// handler.
    /// </summary>
    static void OnWindowClosed(object sender, EventArgs e)
    {
        ((Window)sender).ClearValue(OwnerProperty);
    }


    /// <summary>
    /// With a window, this returns the first FrameworkElement among its tree children. Without one,
    /// it returns the first presentation-source root visual that is a FrameworkElement, or null.
    /// </summary>
    private FrameworkElement FindHostElement()
    {
        Window owner = GetWindow();
        if (null != owner)
        {
            return ElementHelper.GetTreeChildren(owner).OfType<FrameworkElement>().FirstOrDefault();
        }
        return PresentationSource.CurrentSources.OfType<PresentationSource>().Where(e => e.RootVisual is FrameworkElement).Select(e => (FrameworkElement)e.RootVisual).FirstOrDefault();
    }

    private void OnRefreshTick(object sender, EventArgs e)
    {
        Refresh();
    }

    /// <summary>
    /// Stops the timer first so each run decides afresh whether to reschedule. If no element is
    /// found, the interval is 0.2 s and the timer restarts. If a per-window host finds an element,
    /// the interval is 1.0 s but the timer is not restarted, so polling ends. The default host
    /// always restarts.
    /// </summary>
    private void Refresh()
    {
        refreshTimer.Stop();
        if (isDisposed)
        {
            return;
        }
        // A windowless host adopts the main window once it exists, registers itself on it and
        // hooks its events.
        if (null == window)
        {
            window = GetWindow();
            if (null != window)
            {
                window.SetValue(OwnerProperty, this);
                AttachWindow(window);
            }
        }
        SetElement(FindHostElement());
        if (isWindowHost)
        {
            // GetOrCreateHost maps the main window to this default host and creates hosts for the
            // other windows.
            foreach (Window owner in EnumerateWindows(false))
            {
                GetOrCreateHost(owner);
            }
        }
        refreshTimer.Interval = TimeSpan.FromSeconds((null == currentElement) ? 0.2 : 1.0);
        if ((null == currentElement) || isWindowHost)
        {
            refreshTimer.Start();
        }
    }

    /// <summary>
    /// Sizes cueGrid to the window's content size from PopupEx.GetContentSize, or to an empty size
    /// when no window is known.
    /// </summary>
    private void UpdateSize()
    {
        Window owner = GetWindow();
        if (null != owner)
        {
            SetSize(PopupEx.GetContentSize(owner));
        }
        else
        {
            SetSize(default(Size));
        }
    }

    private void ApplySize(Size oldSize, Size newSize)
    {
        cueGrid.Width = newSize.Width;
        cueGrid.Height = newSize.Height;
    }


    /// <summary>
    /// Moves the forwarder from the old element to the new one. In adorner mode, if no adorner
    /// layer lies above the element, the first AdornerDecorator below it is used, and that
    /// decorator's first FrameworkElement descendant is adorned. If neither exists, no adorner is
    /// added.
    /// </summary>
    private void ChangeTarget(FrameworkElement oldValue, FrameworkElement value)
    {
        if (null != oldValue)
        {
            oldValue.ClearValue(AdornedElementProperty);
        }
        if (null != value)
        {
            ElementEventForwarder owner = new ElementEventForwarder(this, value);
            value.SetValue(AdornedElementProperty, owner);
            if (!XamlSpyBootstrap.RenderCuesInPopup)
            {
                FrameworkElement adornedElement = value;

                AdornerLayer adorningLayer = AdornerLayer.GetAdornerLayer(value);
                if (null == adorningLayer)
                {
                    AdornerDecorator decorator = ElementHelper.GetDescendants(value).OfType<AdornerDecorator>().FirstOrDefault();
                    if (null != decorator)
                    {
                        adornedElement = ElementHelper.GetDescendants(decorator).OfType<FrameworkElement>().FirstOrDefault();
                        adorningLayer = decorator.AdornerLayer;
                    }
                }
                if (null != adorningLayer)
                {
                    frameworkAdorner = new FrameworkElementAdorner(cueGrid, adornedElement);
                    // The decorator above the layer, later returned by GetAdornerDecorator.
                    adornerDecorator = ElementHelper.GetAncestors(adorningLayer).OfType<AdornerDecorator>().FirstOrDefault();
                    adorningLayer.Add(frameworkAdorner);
                    AutomationProperties.SetAutomationId(frameworkAdorner, hostId);
                }
            }
        }
        // Runs even for a null value, so selection tracking moves or stops and the size is
        // recomputed.
        selectionLayer.TrackLayoutUpdates(oldValue, value);
        UpdateSize();
    }

    internal AdornerDecorator GetAdornerDecorator()
    {
        return adornerDecorator;
    }

    public Size GetSize()
    {
        return currentSize;
    }

    private void SetSize(Size newSize)
    {
        if (currentSize != newSize)
        {
            Size oldSize = currentSize;
            currentSize = newSize;
            ApplySize(oldSize, newSize);
        }
    }

    public FrameworkElement GetElement()
    {
        return currentElement;
    }

    /// <summary>
    /// Compares by reference, so finding the same element again on each Refresh causes no retarget.
    /// </summary>
    private void SetElement(FrameworkElement value)
    {
        if (!ReferenceEquals(currentElement, value))
        {
            FrameworkElement oldValue = currentElement;
            currentElement = value;
            ChangeTarget(oldValue, value);
        }
    }

    /// <summary>
    /// Popup mode reports IsOpen and adorner mode reports Visible. Before either exists, the result
    /// is false.
    /// </summary>
    public bool IsCueVisible()
    {
        if (cuePopup != null)
        {
            return cuePopup.IsOpen;
        }
        return frameworkAdorner != null && frameworkAdorner.Visibility == Visibility.Visible;
    }
    /// <summary>
    /// Does nothing when neither a popup nor an adorner exists.
    /// </summary>
    public void SetOpen(bool value)
    {
        if (cuePopup != null)
        {
            cuePopup.IsOpen = value;
        }
        else if (frameworkAdorner != null)
        {
            frameworkAdorner.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }
    }
    public string GetHostId()
    {
        return hostId;
    }

    #region Methods.

    public IEnumerable<Popup> EnumeratePopups(bool everything)
    {
        return Enumerable.Empty<Popup>();
    }

    /// <summary>
    /// For each window from EnumerateWindows, keeps children from GetChildren that are HwndSources
    /// whose root visual is an AdornerDecorator, and yields those decorators.
    /// </summary>
    public IEnumerable<UIElement> EnumerateElements(bool everything)
    {
        return from e in EnumerateWindows(everything) from child in e.GetChildren() let source = child as HwndSource let adornerDecorator = source == null ? null : source.RootVisual as AdornerDecorator where adornerDecorator != null select adornerDecorator;
    }


    /// <summary>
    /// Uses the host's own window if set, else Application.Current.MainWindow, which may be null.
    /// </summary>
    public Window GetWindow()
    {
        Window window = this.window;
        if (null == window)
        {
            window = Application.Current.MainWindow;
        }
        return window;
    }

    public OverlayCommands GetEventRouter()
    {
        return eventRouter;
    }
    public TabLayer GetCueLayer()
    {
        return cueLayer;
    }
    public Palette GetPointerLayer()
    {
        return pointerLayer;
    }

    public SelectionOverlay GetSelectionLayer()
    {
        return selectionLayer;
    }


    public MessageBar GetMessageBar()
    {
        return messageBar;
    }

    public PointerHint GetPointerHint()
    {
        return pointerHint;
    }

    /// <summary>
    /// Passes one pointer position to the palette, the hint and the selection layer, in that order.
    /// The call is ignored after Dispose.
    /// </summary>
    internal void OnPointerMoved(Point windowPoint, FrameworkElement root)
    {
        if (isDisposed)
        {
            return;
        }
        pointerLayer.MoveMarkers(windowPoint, root);
        pointerHint.MoveTo(windowPoint, root);
        selectionLayer.SelectIfEnabled(windowPoint, root);
    }

    /// <summary>
    /// A key counts as handled only if FeatureGate.aax() is true and the router executes a command
    /// for it. Returns false after Dispose.
    /// </summary>
    internal bool HandleKey(Key key)
    {
        if (isDisposed)
        {
            return false;
        }
        return FeatureGate.aax() && eventRouter.TryExecuteKey(key);
    }

    #endregion Methods.
    #region IDisposable.

    /// <summary>
    /// Runs only once. It stops the timer, closes the popup, marks the window through
    /// IsDisposedProperty, detaches from the element so the forwarder is disposed, and empties the
    /// grid size.
    /// </summary>
    public void Dispose()
    {
        if (!isDisposed)
        {
            isDisposed = true;
            refreshTimer.Stop();
            if (cuePopup != null)
            {
                cuePopup.IsOpen = false;
            }
            if (null != window)
            {
                window.SetValue(IsDisposedProperty, true);
            }
            if (null != GetElement())
            {
                SetElement(null);
            }
            SetSize(default(Size));
        }
    }

    #endregion IDisposable.
    #region Static stuff.

    /// <summary>
    /// Created on the first call with no window and isWindowHost true, and its constructor's
    /// Refresh starts the polling.
    /// </summary>
    public static PopupAdornerHost GetDefault()
    {
        if (null == defaultInstance)
        {
            defaultInstance = new PopupAdornerHost(null, true);
        }
        return defaultInstance;
    }

    /// <summary>
    /// Returns null when the object is on a different dispatcher from the main window, or has no
    /// containing window. Otherwise it returns that window's host, created on demand.
    /// </summary>
    public static PopupAdornerHost GetUIDecorator(DependencyObject dependencyObject)
    {
        if (null == dependencyObject)
        {
            throw new ArgumentNullException("referenceObject");
        }

        Window owner = GetDefault().GetWindow();
        if (null != owner && !object.ReferenceEquals(dependencyObject.Dispatcher, owner.Dispatcher))
        {
            return null;
        }
        var window = Window.GetWindow(dependencyObject);
        if (null != window)
        {
            return GetOrCreateHost(window);
        }
        return null;
    }

    /// <summary>
    /// Reads OwnerProperty from each window, so a window without a host yields a null entry.
    /// </summary>
    public static IEnumerable<PopupAdornerHost> EnumerateAll()
    {
        return EnumerateWindows(true).Select(e => (PopupAdornerHost)e.GetValue(OwnerProperty));
    }

    /// <summary>
    /// With everything true, each presentation source's root visual maps to its containing window,
    /// or to itself if it is a Window, and nulls are dropped. Otherwise only root visuals that are
    /// Windows on the application dispatcher, or the main window, are kept.
    /// </summary>
    internal static IEnumerable<Window> EnumerateWindows(bool everything)
    {

        if (everything)
        {
            return from e in PresentationSource.CurrentSources.OfType<PresentationSource>() select Window.GetWindow(e.RootVisual) != null ? Window.GetWindow(e.RootVisual) : e.RootVisual as Window into r where r != null select r;
        }
        return from e in PresentationSource.CurrentSources.OfType<PresentationSource>() select e.RootVisual as Window into win where win != null && (win.Dispatcher == Application.Current.Dispatcher || win == Application.Current.MainWindow) select win;
    }

    static System.Collections.Generic.IEnumerable<T> GetPresentationSourceRootVisuals<T>()
    {
        return PresentationSource.CurrentSources.OfType<PresentationSource>().Select(e => e.RootVisual).OfType<T>();
    }

    /// <summary>
    /// The main window never gets its own host: it maps to the default host, which registers itself
    /// there during Refresh. Any other window gets a new host stored in OwnerProperty, so later
    /// calls return the same host.
    /// </summary>
    static PopupAdornerHost GetOrCreateHost(Window window)
    {
        PopupAdornerHost value = (PopupAdornerHost)window.GetValue(OwnerProperty);
        if (null == value)
        {
            if (Application.Current.MainWindow == window)
            {
                return GetDefault();
            }
            value = new PopupAdornerHost(window, false);
            window.SetValue(OwnerProperty, value);
        }
        return value;
    }



    static bool IsCuePopup(Popup popup)
    {
        return (bool)popup.GetValue(IsCuePopupProperty);
    }

    /// <summary>
    /// True once the window's host was disposed; false if it never had one, since the property's
    /// default is false.
    /// </summary>
    public static bool IsClosed(Window window)
    {
        return (bool)window.GetValue(IsDisposedProperty);
    }


    #endregion Static stuff.
}
