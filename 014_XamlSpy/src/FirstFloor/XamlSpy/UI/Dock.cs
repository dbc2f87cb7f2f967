using System.Windows.Controls.Primitives;
using System.Windows;
using FirstFloor.XamlSpy.Diagnostics;
using System.Windows.Controls;
using FirstFloor.XamlSpy.Resources;

namespace FirstFloor.XamlSpy.UI
{
    /// <summary>
    /// Inside this namespace, this enum hides System.Windows.Controls.Dock.
    /// </summary>
    public enum Dock
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
