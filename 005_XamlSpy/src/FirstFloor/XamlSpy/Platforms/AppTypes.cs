/*
 * String identifiers for application platforms, grouped by a slash-separated prefix: sl for the
 * Silverlight in-browser and out-of-browser kinds, winrt for the XAML, unmanaged XAML, HTML and
 * DirectX kinds, plus Windows Phone and WPF.
 */
namespace FirstFloor.XamlSpy.Platforms {
    public static class AppTypes {
        public const string SilverlightInBrowser = "sl/inbrowser";
        public const string SilverlightOutOfBrowser = "sl/outofbrowser";
        public const string WindowsPhone = "wp";
        public const string WinRtXaml = "winrt/xaml";
        public const string WinRtXamlUnmanaged = "winrt/xaml+unmanaged";
        public const string WinRtHtml = "winrt/html";
        public const string WinRtDirectX = "winrt/directx";
        public const string Wpf = "wpf";
    }
}
