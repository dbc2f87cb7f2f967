/*
 * Nine application kinds, where Unknown comes first and so is the zero default.
 */
namespace FirstFloor.XamlSpy
{
    public enum XamlApplicationType
    {
        Unknown,
        SilverlightInBrowser,
        SilverlightOutOfBrowser,
        WindowsPhone,
        MetroHtml,
        MetroXaml,
        MetroXamlUnmanaged,
        MetroDirectX,
        Wpf
    }
}
