using System.Windows;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Provides attached properties that can be used to include inspector instructions
    /// in your application.
    /// </summary>
    public static class XamlMetadata
    {
        /// <summary>
        /// Identifies the <see cref="XamlSpyServiceSettingsProperty"/> dependency property.
        /// </summary>
        public readonly static DependencyProperty XamlSpyServiceSettingsProperty =
            DependencyProperty.RegisterAttached(
                "XamlSpyServiceSettings",
                typeof(string),
                typeof(XamlMetadata),
                new PropertyMetadata(null, OnXamlSpyServiceSettingsChanged));

        /// <summary>
        /// Setting this attached property on any object starts the connection; the object itself is
        /// otherwise ignored.
        /// </summary>
        private static void OnXamlSpyServiceSettingsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // In design mode nothing happens, so no connection is made from the designer.
            if (DeploymentHelper.IsInDesignMode)
                return;
            // A WPF Application registers itself as Application.Current. ThreadHelper and
            // DeploymentHelper read that to find the UI dispatcher and the platform version.
            if (Application.Current == null)
                new Application();
            // connect to the service using these settings
            XamlSpyServiceSettings settings;
            string value = (string)e.NewValue;
            // A null or unparsable value is ignored. Each valid change calls Connect again with
            // the new settings.
            if (XamlSpyServiceSettings.TryParse(value, out settings))
                XamlSpyService.Current.Connect(settings);
        }

        /// <summary>
        /// Gets the source info.
        /// </summary>
        public static string GetSourceInfo(DependencyObject o)
        {
            return (string)o.GetValue(SourceInfoProperty);
        }

        /// <summary>
        /// Sets the source info.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <param name="value">The source info.</param>
        public static void SetSourceInfo(DependencyObject o, string value)
        {
            // Stored as a raw string; no parsing or validation happens here.
            o.SetValue(SourceInfoProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="SourceInfoProperty"/> dependency property.
        /// </summary>
        public readonly static DependencyProperty SourceInfoProperty =
            DependencyProperty.RegisterAttached("SourceInfo", typeof(string), typeof(XamlMetadata), null);
        
        /// <summary>
        /// Gets the XamlSpy service settings.
        /// </summary>
        /// <param name="o">The object.</param>
        public static string GetXamlSpyServiceSettings(DependencyObject o)
        {
            return (string)o.GetValue(XamlSpyServiceSettingsProperty);
        }

        /// <summary>
        /// Sets the XamlSpy service settings.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <param name="value">The value.</param>
        public static void SetXamlSpyServiceSettings(DependencyObject o, string value)
        {
            o.SetValue(XamlSpyServiceSettingsProperty, value);
        }
    }
}
