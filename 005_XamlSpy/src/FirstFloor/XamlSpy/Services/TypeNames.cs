namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// Full names of the inspected platforms' types that the service proxies look for in a type's
    /// base types.
    /// </summary>
    public static class TypeNames
    {
        public const string UIElement = "System.Windows.UIElement";
        public const string Drawable = "Android.Graphics.Drawables.Drawable";
    }
}
