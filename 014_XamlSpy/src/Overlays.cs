using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using FirstFloor.XamlSpy;
using FirstFloor.XamlSpy.UI;
using FirstFloor.XamlSpy.UI.Controls;
using Dock = FirstFloor.XamlSpy.UI.Dock;
using TabControl = FirstFloor.XamlSpy.UI.Controls.TabControl;

/// <summary>
/// A layer of a host's overlay: a grid in the host's cue grid, shown or hidden as a whole.
/// </summary>
internal abstract class AdornerBase
{
    private readonly PopupAdornerHost host;
    private readonly Grid container = new Grid();

    protected AdornerBase(PopupAdornerHost host)
    {
        this.host = host;
        container.SizeChanged += (sender, e) => OnRefresh();
    }

    public Grid GetContainer()
    {
        return container;
    }

    public Size GetHostSize()
    {
        return host.GetSize();
    }

    public bool IsShown()
    {
        return container.Visibility == Visibility.Visible;
    }

    public PopupAdornerHost GetHost()
    {
        return host;
    }

    /// <summary>
    /// Hides the layer, or shows it again.
    /// </summary>
    public void SetHidden(bool hidden)
    {
        container.Visibility = hidden ? Visibility.Collapsed : Visibility.Visible;
        OnRefresh();
    }

    protected virtual void OnRefresh()
    {
    }
}

/// <summary>
/// The tab at the window's edge; a click shows the commands.
/// </summary>
internal sealed class TabLayer : AdornerBase
{
    private readonly TabControl tab;

    public TabLayer(PopupAdornerHost host, bool isDefaultHost)
        : base(host)
    {
        tab = new TabControl { VerticalAlignment = VerticalAlignment.Top, Width = 24, Height = 24 };
        tab.Click += OnTabClick;
        GetContainer().Children.Add(tab);
        // Only the default host, the one of the main window, has a tab.
        SetHidden(!isDefaultHost);
    }

    private void OnTabClick(object sender, EventArgs e)
    {
        if (!ClientRegistration.GetInstance().IsRegistered())
        {
            GetHost().GetMessageBar().AddMessage("No connection with XAML Spy.", true, new RelayCommand[0]);
            return;
        }
        GetHost().GetMessageBar().AddMessage(null, false, GetHost().GetEventRouter().GetCommands());
    }
}

/// <summary>
/// The rulers along the left and top edges, with markers that follow the pointer and the bounds of
/// the element under it. Also the colours of the ruler.
/// </summary>
internal sealed class Palette : AdornerBase
{
    public static readonly Color RulerMarkerBackground = Color.FromArgb(0xff, 0x59, 0x8b, 0xeb);
    public static readonly Color RulerMarkerForeground = Colors.White;
    public static readonly Color RulerTick = Color.FromArgb(0xff, 0x2a, 0x2a, 0x2a);

    private const double RulerWidth = 16;

    private readonly RulerControl left = new RulerControl { Dock = Dock.Left, HorizontalAlignment = HorizontalAlignment.Left, Width = RulerWidth, FontFamily = new FontFamily("Consolas"), FontSize = 9 };
    private readonly RulerControl top = new RulerControl { Dock = Dock.Top, VerticalAlignment = VerticalAlignment.Top, Height = RulerWidth, FontFamily = new FontFamily("Consolas"), FontSize = 9 };
    private readonly RulerMarker pointerX = new RulerMarker(null, true, false);
    private readonly RulerMarker pointerY = new RulerMarker(null, true, false);
    private readonly RulerMarker elementLeft = new RulerMarker(null, false, false);
    private readonly RulerMarker elementRight;
    private readonly RulerMarker elementTop = new RulerMarker(null, false, false);
    private readonly RulerMarker elementBottom;

    public Palette(PopupAdornerHost host)
        : base(host)
    {
        elementRight = new RulerMarker(elementLeft, false, false);
        elementBottom = new RulerMarker(elementTop, false, false);
        pointerX.Background = pointerY.Background = Colors.Red;
        var background = new SolidColorBrush(Color.FromArgb(0xff, 0xf7, 0xff, 0xa8));
        GetContainer().IsHitTestVisible = false;
        GetContainer().Children.Add(new Rectangle { Fill = background, HorizontalAlignment = HorizontalAlignment.Left, Width = RulerWidth });
        GetContainer().Children.Add(new Rectangle { Fill = background, VerticalAlignment = VerticalAlignment.Top, Height = RulerWidth });
        GetContainer().Children.Add(left);
        GetContainer().Children.Add(top);
        top.Markers.Add(pointerX);
        top.Markers.Add(elementLeft);
        top.Markers.Add(elementRight);
        left.Markers.Add(pointerY);
        left.Markers.Add(elementTop);
        left.Markers.Add(elementBottom);
        // The rulers are shown by command.
        SetHidden(true);
    }

    protected override void OnRefresh()
    {
        left.Height = Math.Max(0, GetHostSize().Height);
        top.Width = Math.Max(0, GetHostSize().Width);
    }

    /// <summary>
    /// Moves the markers to the pointer and to the bounds of the element under it.
    /// </summary>
    public void MoveMarkers(Point position, FrameworkElement element)
    {
        if (!IsShown())
        {
            return;
        }
        SetMarker(pointerX, position.X);
        SetMarker(pointerY, position.Y);
        if (element != null)
        {
            Rect bounds;
            GetHost().GetSelectionLayer().GetTargetPoints(element, out bounds);
            SetMarker(elementLeft, bounds.Left);
            SetMarker(elementRight, bounds.Right);
            SetMarker(elementTop, bounds.Top);
            SetMarker(elementBottom, bounds.Bottom);
        }
    }

    private static void SetMarker(RulerMarker marker, double position)
    {
        marker.Position = position;
        marker.Text = Math.Round(position).ToString(CultureInfo.InvariantCulture);
    }
}

/// <summary>
/// The pointer's hint: a label that follows the pointer, with a text such as how to pick an
/// element.
/// </summary>
internal sealed class PointerHint : AdornerBase
{
    private readonly TextBlock text = new TextBlock { Foreground = Brushes.White, FontFamily = new FontFamily("Tahoma"), FontSize = 11, Margin = new Thickness(3) };
    private readonly Border label;
    private readonly Canvas canvas = new Canvas { IsHitTestVisible = false };
    private Point lastPosition;

    public PointerHint(PopupAdornerHost host)
        : base(host)
    {
        label = new Border { Background = new SolidColorBrush(Color.FromArgb(0xcc, 0x33, 0x99, 0xff)), Child = text, Visibility = Visibility.Collapsed };
        canvas.Children.Add(label);
        GetContainer().Children.Add(canvas);
    }

    /// <summary>
    /// Hides the label and forgets its text.
    /// </summary>
    public void Reset()
    {
        text.Text = null;
        label.Visibility = Visibility.Collapsed;
    }

    public void MoveTo(Point position, FrameworkElement element)
    {
        lastPosition = position;
        Place();
    }

    public void SetVisible(bool visible)
    {
        label.Visibility = visible && !string.IsNullOrEmpty(text.Text) ? Visibility.Visible : Visibility.Collapsed;
    }

    public void ShowHint(string hint)
    {
        text.Text = hint;
        SetVisible(true);
        Place();
    }

    /// <summary>
    /// Shows the label where the pointer was last seen, without its hint.
    /// </summary>
    public void ShowPosition()
    {
        text.Text = string.Format(CultureInfo.InvariantCulture, "{0}, {1}", Math.Round(lastPosition.X), Math.Round(lastPosition.Y));
        SetVisible(true);
        Place();
    }

    private void Place()
    {
        Canvas.SetLeft(label, lastPosition.X + 12);
        Canvas.SetTop(label, lastPosition.Y + 12);
    }
}

/// <summary>
/// The message bar at the top of the window: each message with its commands and a close button.
/// </summary>
internal sealed class MessageBar : AdornerBase
{
    private static readonly Brush DefaultBackground = new SolidColorBrush(Color.FromArgb(255, 51, 153, 255));
    private static readonly Brush ErrorBackground = new SolidColorBrush(Color.FromArgb(255, 229, 20, 0));

    private readonly StackPanel messages = new StackPanel { VerticalAlignment = VerticalAlignment.Top };

    public MessageBar(PopupAdornerHost host)
        : base(host)
    {
        GetContainer().Children.Add(messages);
    }

    public void ClearMessages()
    {
        messages.Children.Clear();
    }

    public void AddMessage(string message, bool isError, RelayCommand[] commands)
    {
        var panel = new DockPanel();
        var border = new Border { Background = isError ? ErrorBackground : DefaultBackground, Padding = new Thickness(6, 3, 6, 3), Child = panel };
        var close = new Button { Content = "×", Foreground = Brushes.White, Background = Brushes.Transparent, BorderThickness = new Thickness(0) };
        close.Click += (sender, e) => messages.Children.Remove(border);
        DockPanel.SetDock(close, System.Windows.Controls.Dock.Right);
        panel.Children.Add(close);
        foreach (RelayCommand command in commands)
        {
            var button = new Button { Content = command.DisplayName, Command = command, Margin = new Thickness(3, 0, 3, 0) };
            button.Click += (sender, e) => messages.Children.Remove(border);
            DockPanel.SetDock(button, System.Windows.Controls.Dock.Right);
            panel.Children.Add(button);
        }
        panel.Children.Add(new TextBlock { Text = message, Foreground = Brushes.White, TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center });
        messages.Children.Add(border);
    }

    /// <summary>
    /// Adds the message of a notice by its name.
    /// </summary>
    public void AddNotice(string notice, bool isError, RelayCommand[] commands)
    {
        AddMessage(Messages.GetNotice(notice), isError, commands);
    }
}

/// <summary>
/// The commands of the overlay, by click or by key: Ctrl+Shift+S picks an element, Ctrl+Shift+R
/// shows or hides the rulers, Ctrl+Shift+H shows or hides the selection.
/// </summary>
internal sealed class OverlayCommands
{
    private readonly PopupAdornerHost host;
    private readonly RelayCommand selectElement;
    private readonly RelayCommand toggleRuler;
    private readonly RelayCommand toggleSelection;

    public OverlayCommands(PopupAdornerHost host)
    {
        this.host = host;
        selectElement = new RelayCommand(o => this.host.GetSelectionLayer().Activate()) { DisplayName = "select element" };
        toggleRuler = new RelayCommand(o => Toggle(this.host.GetPointerLayer())) { DisplayName = "show/hide ruler" };
        toggleSelection = new RelayCommand(o => Toggle(this.host.GetSelectionLayer())) { DisplayName = "show/hide selection" };
    }

    private static void Toggle(AdornerBase layer)
    {
        layer.SetHidden(layer.IsShown());
    }

    public RelayCommand GetSelectElementCommand()
    {
        return selectElement;
    }

    public RelayCommand[] GetCommands()
    {
        return new[] { selectElement, toggleRuler, toggleSelection };
    }

    /// <summary>
    /// True when the key ran a command.
    /// </summary>
    public bool TryExecuteKey(Key key)
    {
        if (Keyboard.Modifiers != (ModifierKeys.Control | ModifierKeys.Shift))
        {
            return false;
        }
        RelayCommand command = key == Key.S ? selectElement : key == Key.R ? toggleRuler : key == Key.H ? toggleSelection : null;
        if (command == null)
        {
            return false;
        }
        command.Execute(null);
        return true;
    }
}

/// <summary>
/// Passes the pointer moves and key presses of a host's element to the host, until disposed.
/// </summary>
internal sealed class ElementEventForwarder : IDisposable
{
    private readonly PopupAdornerHost host;
    private readonly FrameworkElement element;

    public ElementEventForwarder(PopupAdornerHost host, FrameworkElement element)
    {
        this.host = host;
        this.element = element;
        element.PreviewMouseMove += OnPreviewMouseMove;
        element.PreviewKeyDown += OnPreviewKeyDown;
    }

    private void OnPreviewMouseMove(object sender, MouseEventArgs e)
    {
        host.OnPointerMoved(e.GetPosition(element), e.OriginalSource as FrameworkElement ?? element);
    }

    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (host.HandleKey(e.Key))
        {
            e.Handled = true;
        }
    }

    public void Dispose()
    {
        element.PreviewMouseMove -= OnPreviewMouseMove;
        element.PreviewKeyDown -= OnPreviewKeyDown;
    }
}
