using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Attached metadata that a decorated XAML file sets on its elements: SourceInfo holds the
    /// element's source file and line ("path|line").
    /// </summary>
    public static class XamlMetadata
    {
        public static readonly DependencyProperty SourceInfoProperty =
            DependencyProperty.RegisterAttached("SourceInfo", typeof(string), typeof(XamlMetadata), null);

        public static string GetSourceInfo(DependencyObject o)
        {
            return (string)o.GetValue(SourceInfoProperty);
        }

        public static void SetSourceInfo(DependencyObject o, string value)
        {
            o.SetValue(SourceInfoProperty, value);
        }
    }
}
