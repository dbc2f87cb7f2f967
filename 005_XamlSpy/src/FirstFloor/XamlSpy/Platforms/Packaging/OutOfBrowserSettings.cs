/*
 * Reads an out-of-browser settings element into values that can only be set privately. Three
 * attributes are read directly. Blurb, Icons, SecuritySettings and WindowSettings come from
 * optional property elements found with GetPropertyElement. Missing boolean attributes become
 * false, and each missing property element leaves its value null. Everything is parsed once in the
 * constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace FirstFloor.XamlSpy.Platforms.Packaging {
    using Xaml;

    public class OutOfBrowserSettings {
        string blurb;
        bool enableGPUAcceleration;
        /// <summary>
        /// Filled as an array, so each Icon is parsed once in the constructor and Size errors
        /// surface there.
        /// </summary>
        IEnumerable<Icon> icons;
        SecuritySettings securitySettings;
        string shortName;
        bool showInstallMenuItem;
        WindowSettings windowSettings;

        internal OutOfBrowserSettings(XElement element) {
            // XAttribute conversion to bool? throws FormatException on text other than a valid
            // boolean.
            SetEnableGPUAcceleration((bool?)element.Attribute("EnableGPUAcceleration") ?? false);
            SetShortName((string)element.Attribute("ShortName"));
            SetShowInstallMenuItem((bool?)element.Attribute("ShowInstallMenuItem") ?? false);
            // Each property element is optional and checked on its own, so any subset may be
            // present.
            var blurbElement = element.GetPropertyElement("Blurb");
            if(blurbElement != null)
                SetBlurb(blurbElement.Value);
            var iconsElement = element.GetPropertyElement("Icons");
            if(iconsElement != null)
                SetIcons(iconsElement.Elements(XName.Get("Icon", Xmlns.ClientDeployment)).Select(p => new Icon(p)).ToArray());
            var securitySettingsElement = element.GetPropertyElement("SecuritySettings");
            // The SecuritySettings object wraps the nested SecuritySettings child inside the
            // property element, not the property element itself.
            if(securitySettingsElement != null)
                SetSecuritySettings(new SecuritySettings(securitySettingsElement.Element(XName.Get("SecuritySettings", Xmlns.ClientDeployment))));
            var windowSettingsElement = element.GetPropertyElement("WindowSettings");
            if(windowSettingsElement != null)
                SetWindowSettings(new WindowSettings(windowSettingsElement.Element(XName.Get("WindowSettings", Xmlns.ClientDeployment))));
        }

        /// <summary>
        /// Gets the blurb used in the instructions for the installation of the OutOfBrowser application.
        /// </summary>
        public string Blurb {
            get { return blurb; }
        }

        void SetBlurb(string value) {
            blurb = value;
        }

        public bool EnableGPUAcceleration {
            get { return enableGPUAcceleration; }
        }

        void SetEnableGPUAcceleration(bool value) {
            enableGPUAcceleration = value;
        }

        public IEnumerable<Icon> Icons {
            get { return icons; }
        }

        void SetIcons(IEnumerable<Icon> value) {
            icons = value;
        }

        public SecuritySettings SecuritySettings {
            get { return securitySettings; }
        }

        void SetSecuritySettings(SecuritySettings value) {
            securitySettings = value;
        }

        /// <summary>
        /// Gets the short, customized name of the OutOfBrowser application.
        /// </summary>
        public string ShortName {
            get { return shortName; }
        }

        void SetShortName(string value) {
            shortName = value;
        }

        /// <summary>
        /// Gets whether the browser should or should not display installation shortcuts.
        /// </summary>
        public bool ShowInstallMenuItem {
            get { return showInstallMenuItem; }
        }

        void SetShowInstallMenuItem(bool value) {
            showInstallMenuItem = value;
        }

        public WindowSettings WindowSettings {
            get { return windowSettings; }
        }

        void SetWindowSettings(WindowSettings value) {
            windowSettings = value;
        }
    }
}
