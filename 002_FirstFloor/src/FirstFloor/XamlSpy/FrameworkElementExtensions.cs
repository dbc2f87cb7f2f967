using System;
using System.Windows;
using System.Windows.Controls;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Provides a set of extension methods for the <see cref="FrameworkElement"/> class.
    /// </summary>
    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// Gets the last computed actual size of the element.
        /// </summary>
        /// <returns>Size containing the most recently computed actual size of the element.</returns>
        public static Size GetActualSize(this FrameworkElement element)
        {
            if ((object)element == null)
                throw new ArgumentNullException("element");
            // RenderSize stays zero until the first layout pass. Each dimension falls back to
            // ActualWidth or ActualHeight on its own, and an infinite actual value is never taken.
            Size size = element.RenderSize;
            if (size.Width == 0 && !Double.IsInfinity(element.ActualWidth))
                size.Width = element.ActualWidth;
            if (size.Height == 0 && !Double.IsInfinity(element.ActualHeight))
                size.Height = element.ActualHeight;
            return size;
        }
    }
}
