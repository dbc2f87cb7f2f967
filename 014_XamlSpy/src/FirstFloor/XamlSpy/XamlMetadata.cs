/*
 * Declares two attached properties for XAML: a free string tag for source information, and a
 * settings string whose change starts the spy service. The first element whose settings parse
 * starts one service, outside design mode and after making sure an Application exists; later
 * values, on that or any element, start nothing more.
 */
using System.Windows;

namespace FirstFloor.XamlSpy
{
    public static class XamlMetadata
    {
        /// <summary>
        /// Belongs to this class alone, apart from the field in XamlSpyBootstrap.
        /// </summary>
        static XamlSpyService service;

        public static readonly DependencyProperty SourceInfoProperty = DependencyProperty.RegisterAttached(
            "SourceInfo", typeof(string), typeof(XamlMetadata), null);

        public static string GetSourceInfo(DependencyObject o)
        {
            return (string)o.GetValue(SourceInfoProperty);
        }

        public static void SetSourceInfo(DependencyObject o, string value)
        {
            o.SetValue(SourceInfoProperty, value);
        }

        /// <summary>
        /// The default is null, so the callback fires the first time an element sets a string here,
        /// and again whenever that value changes.
        /// </summary>
        public static readonly DependencyProperty SpyServiceSettingsProperty = DependencyProperty.RegisterAttached(
            "SpyServiceSettings", typeof(string), typeof(XamlMetadata), new PropertyMetadata(null, SpyServicePropertyChanged));


        private static void SpyServicePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // ignore design time instances
            if (XmlAttributeValues.IsInDesignMode())
                return;

            // Constructing an Application makes it Application.Current, so later code can rely on
            // one.
            if (System.Windows.Application.Current == null)
                new System.Windows.Application();

            XamlSpySettings settings;
            if (service == null && XamlSpySettings.TryParse((string)e.NewValue, out settings))
            {
                XamlSpyBootstrap.SetRenderCuesInPopup(settings.RenderCuesInPopup);

                service = new XamlSpyService { RemoteAddress = settings.Address, RemotePort = settings.Port, Password = settings.Password };
                service.StartService();
            }
        }

        public static string GetSpyServiceSettings(DependencyObject o)
        {
            return (string)o.GetValue(SpyServiceSettingsProperty);
        }

        public static void SetSpyServiceSettings(DependencyObject o, string value)
        {
            o.SetValue(SpyServiceSettingsProperty, value);
        }
    }
}
