using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Xml;

namespace FirstFloor.XamlSpy
{
    internal class DeploymentHelper
    {
        // contains value whether we're in the design mode, avoiding expensive
        // property value resolution most of the time
        private static bool? isInDesignMode;

        // Contains a list of capabilities declared in the app manifest file
        private static string[] capabilities;

        private static IEnumerable<string> LoadCapabilitiesFromManifest(string manifestFileName)
        {
            using (var xml = XmlReader.Create(manifestFileName))
            {
                while(xml.Read())
                {
                    if (xml.NodeType != XmlNodeType.Element || xml.Name != "Capability" || !xml.MoveToAttribute("Name"))
                        continue;
                    yield return xml.Value;
                }
            }
        }

        /// <summary>
        /// Gets an array of capabilities defined in this application.
        /// </summary>
        /// <returns>Array of capabilities.</returns>
        public static string[] GetCapabilities()
        {
            // Created once, and the same instance is returned to every caller.
            if (capabilities == null)
                capabilities = new string[0];
            return capabilities;
        }

        /// <summary>
        /// Checks whether the application has the specified capability.
        /// </summary>
        /// <param name="capability">The demanded capability.</param>
        /// <returns><c>True</c> if the application has the specified capability, <c>false</c> otherwise.</returns>
        public static bool HasCapability(string capability)
        {
            if (capability == null)
                throw new ArgumentNullException("capability");
            // An exact, case-sensitive match against the list.
            return Array.IndexOf(GetCapabilities(), capability) > -1;
        }

        public static bool IsInDesignMode
        {
            get
            {
                // Resolved once per process and cached; GetIsInDesignMode is queried on a
                // throwaway DependencyObject.
                if (isInDesignMode == null)
                    isInDesignMode = System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject());
                return isInDesignMode.Value;
            }
        }

        public static _App DefineMe()
        {
            // Each call creates a new AppId, so two calls describe two distinct apps. The name is
            // the process name, not the assembly name.
            return new _App
                {
                    AppId = Guid.NewGuid(),
                    IsInspectable = true,
                    XamlSpyVersion = typeof(DeploymentHelper).GetAssembly().GetFileVersion(),
                    Name = Process.GetCurrentProcess().ProcessName,
                    Platform = Platform.Wpf,
                    PlatformVersion = GetPlatformVersion()
                };
        }

        private static string GetPlatformVersion()
        {
            var application = Application.Current;
            if (application != null)
            {
                // Read from the application's own assembly: "v4.0.30319" becomes "4.0.30319", a
                // form Version.TryParse accepts.
                var imageRuntimeVersion = application.GetType().Assembly.ImageRuntimeVersion;
                // strip the prefix v from the version string
                if (imageRuntimeVersion == null || !imageRuntimeVersion.StartsWith("v"))
                    return imageRuntimeVersion;
                return imageRuntimeVersion.Substring(1);
            }
            // Null when no Application exists yet.
            return null;
        }
    }
}
