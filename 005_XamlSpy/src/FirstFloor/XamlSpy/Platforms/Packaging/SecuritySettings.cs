using System.Xml.Linq;

namespace FirstFloor.XamlSpy.Platforms.Packaging {
    using Xaml;

    /// <summary>
    /// The out-of-browser app's security settings (the OutOfBrowserSecuritySettings element).
    /// </summary>
    public class SecuritySettings {
        internal SecuritySettings(XElement element) {
            ElevatedPermissions = element.GetEnumAttribute<ElevatedPermissions>("ElevatedPermissions");
            WindowStyle = element.GetEnumAttribute<WindowStyle>("WindowStyle");
        }

        public ElevatedPermissions ElevatedPermissions { get; private set; }

        public WindowStyle WindowStyle { get; private set; }
    }
}
