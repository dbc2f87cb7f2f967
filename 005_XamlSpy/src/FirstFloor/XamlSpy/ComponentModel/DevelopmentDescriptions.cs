using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FirstFloor.XamlSpy.Platforms;

namespace FirstFloor.XamlSpy.ComponentModel
{
    /// <summary>
    /// The descriptions of a platform assembly's properties, read from the documentation file
    /// (Assembly.xml) beside its reference assembly in the platform's SDK.
    /// </summary>
    public class DevelopmentDescriptions
    {
        private readonly Dictionary<string, string> summaries;

        private DevelopmentDescriptions(Dictionary<string, string> summaries)
        {
            this.summaries = summaries;
        }

        /// <summary>
        /// Null where the SDK or the assembly's documentation isn't installed.
        /// </summary>
        public static DevelopmentDescriptions Create(Platform platform, string platformVersion, string assemblyName)
        {
            if (assemblyName == null)
            {
                return null;
            }

            string folder = GetReferenceAssembliesPath(platform, platformVersion);
            string file = folder == null ? null : Path.Combine(folder, assemblyName + ".xml");
            if (file == null || !File.Exists(file))
            {
                return null;
            }

            var members = XDocument.Load(file).Descendants("member");
            var summaries = new Dictionary<string, string>();
            foreach (var member in members.Where(m => m.Element("summary") != null))
            {
                summaries[(string)member.Attribute("name")] = string.Join(" ", member.Element("summary").Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
            }
            return new DevelopmentDescriptions(summaries);
        }

        /// <summary>
        /// The summary of the owner type's property, or null where the file has none.
        /// </summary>
        public string GetPropertyText(TypeDefinitionInfo owner, string propertyName)
        {
            string text;
            return this.summaries.TryGetValue("P:" + owner.FullTypeName + "." + propertyName, out text) ? text : null;
        }

        private static string GetReferenceAssembliesPath(Platform platform, string platformVersion)
        {
            Version version;
            Version.TryParse(platformVersion, out version);
            switch (platform)
            {
                case Platform.Wpf:
                    return SdkInfo.GetNetFramework40ReferenceAssembliesPath();
                case Platform.Silverlight:
                    return SdkInfo.GetSilverlightReferenceAssembliesPath(version);
                case Platform.WindowsPhone:
                    return version == null ? null : SdkInfo.GetWindowsPhoneReferenceAssembliesPath(version.Major, version.Minor);
                default:
                    return null;
            }
        }
    }
}
