using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;

/// <summary>
/// A popup over the client area of a window. Unlike a plain popup it can stay below other apps'
/// windows (IsTopmost false).
/// </summary>
internal sealed class PopupEx : Popup
{
    private static readonly IntPtr HwndTopmost = new IntPtr(-1);
    private static readonly IntPtr HwndNotTopmost = new IntPtr(-2);
    private const uint SwpNoSize = 0x0001, SwpNoMove = 0x0002, SwpNoActivate = 0x0010;

    private bool isTopmost = true;

    public PopupEx(Window window, UIElement child)
    {
        PlacementTarget = window;
        Placement = PlacementMode.Relative;
        Child = child;
        Opened += (sender, e) => ApplyTopmost();
    }

    public bool IsTopmost
    {
        get { return isTopmost; }
        set
        {
            isTopmost = value;
            ApplyTopmost();
        }
    }

    private void ApplyTopmost()
    {
        var source = Child == null ? null : PresentationSource.FromVisual(Child) as HwndSource;
        if (source != null)
        {
            SetWindowPos(source.Handle, isTopmost ? HwndTopmost : HwndNotTopmost, 0, 0, 0, 0, SwpNoSize | SwpNoMove | SwpNoActivate);
        }
    }

    /// <summary>
    /// The size of the window's content, the area the popup covers.
    /// </summary>
    public static Size GetContentSize(Window window)
    {
        var content = window.Content as FrameworkElement;
        return content != null ? new Size(content.ActualWidth, content.ActualHeight) : new Size(window.ActualWidth, window.ActualHeight);
    }

    [DllImport("user32.dll")]
    private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);
}

/// <summary>
/// Shows an element in an adorner layer, over the adorned element.
/// </summary>
internal sealed class FrameworkElementAdorner : Adorner
{
    private readonly FrameworkElement child;

    public FrameworkElementAdorner(FrameworkElement child, UIElement adornedElement)
        : base(adornedElement)
    {
        this.child = child;
        AddVisualChild(child);
    }

    protected override int VisualChildrenCount
    {
        get { return 1; }
    }

    protected override Visual GetVisualChild(int index)
    {
        return child;
    }

    protected override Size MeasureOverride(Size constraint)
    {
        child.Measure(constraint);
        return child.DesiredSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        child.Arrange(new Rect(finalSize));
        return finalSize;
    }
}
