using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Gets window content.
        /// </summary>
        /// <param name="window">
        /// Target window.
        /// </param>
        /// <returns>
        /// Content of window as FrameworkElement.
        /// </returns>
        public static FrameworkElement GetContent(this Window window)
        {
            // The cast throws InvalidCastException if the content is not a FrameworkElement; null
            // content returns null.
            return (FrameworkElement)window.Content;
        }

        public static bool IsMainWindow(this Window window)
        {
            return window == Window.Current;
        }
    }
}
