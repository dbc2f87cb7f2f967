/*
 * Reads the Name attribute of each Capability element in the app manifest and caches the result,
 * so callers can ask whether a capability is declared. GetCapabilities reads the file on its first
 * call and then reuses the array. HasCapability matches names exactly and case-sensitively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace FirstFloor.XamlSpy {
    public static class DeploymentHelper {
        private static string[] capabilities;

        /// <summary>
        /// The reader stays open until the lazy sequence is fully enumerated; GetCapabilities
        /// drains it at once with ToArray.
        /// </summary>
        static IEnumerable<string> LoadCapabilitiesFromManifest(string manifestFileName) {
            using (XmlReader reader = XmlReader.Create(manifestFileName)) {
                while (reader.Read()) {
                    if (reader.NodeType == System.Xml.XmlNodeType.Element && reader.LocalName == "Capability") {
                        if (reader.MoveToAttribute("Name")) {
                            yield return reader.Value;
                        }
                    }
                }
            }
        }

        public static string[] GetCapabilities() {
            // An empty array still counts as loaded, so a manifest with no capabilities is read
            // only once.
            if (capabilities == null) {
                capabilities = LoadCapabilitiesFromManifest("AppxManifest.xml").ToArray();
            }
            return capabilities;
        }

        public static bool HasCapability(string capability) {
            if (capability == null)
                throw new ArgumentNullException("capability");
            var capabilities = GetCapabilities();
            return capabilities.Contains(capability);
        }
    }
}
