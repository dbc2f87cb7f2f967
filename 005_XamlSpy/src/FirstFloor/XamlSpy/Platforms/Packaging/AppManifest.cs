/*
 * Wraps a package's AppManifest.xaml file for reading and editing. ReadFrom checks that the
 * package has the file, and the constructor loads it through ManifestBase. The constructor
 * requires a Deployment.Parts element and reads the optional out-of-browser settings. Entry point,
 * runtime version and parts are read from the shared Document on each access, and AddAssemblyPart
 * writes into that same document, so ManifestBase.ToByteArray saves the edits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace FirstFloor.XamlSpy.Platforms.Packaging {
    using Xaml;

    /// <summary>
    /// Represents the AppManifest.xaml file.
    /// </summary>
    public class AppManifest : ManifestBase {
        public const string ManifestFileName = "AppManifest.xaml";

        /// <summary>
        /// The Deployment.Parts element. AssemblyParts reads through it and AddAssemblyPart appends
        /// to it.
        /// </summary>
        XElement document;
        OutOfBrowserSettings outOfBrowserSettings;

        AppManifest(Package package)
            : base(package, AppManifest.ManifestFileName) {
            document = Document.Root.Element(XName.Get("Deployment.Parts", Xmlns.ClientDeployment));
            // Also rejects a package that has the file but no Deployment.Parts element.
            if(document == null)
                throw new ArgumentException(string.Format("This build does not contain an '{0}' file.", FileName));
            var oobSettings = Document.Root.Element(XName.Get("Deployment.OutOfBrowserSettings", Xmlns.ClientDeployment));
            // Out-of-browser settings are optional; OutOfBrowserSettings stays null when they are
            // absent.
            if(oobSettings != null) {
                var oobSettingsRoot = oobSettings.Element(XName.Get("OutOfBrowserSettings", Xmlns.ClientDeployment));
                outOfBrowserSettings = new OutOfBrowserSettings(oobSettingsRoot);
            }
        }

        public string EntryPointAssembly {
            get { return (string)Document.Root.Attribute("EntryPointAssembly"); }
            // In LINQ to XML, setting a null value removes the attribute.
            set { Document.Root.SetAttributeValue("EntryPointAssembly", value); }
        }

        public string EntryPointType {
            get { return (string)Document.Root.Attribute("EntryPointType"); }
            set { Document.Root.SetAttributeValue("EntryPointType", value); }
        }

        public Version RuntimeVersion {
            // Parsed on every read; throws if the attribute is missing or malformed.
            get { return new Version((string)Document.Root.Attribute("RuntimeVersion")); }
        }

        public OutOfBrowserSettings OutOfBrowserSettings {
            get { return outOfBrowserSettings; }
        }

        public IEnumerable<AssemblyPart> AssemblyParts {
            // Each enumeration creates new wrappers from the current elements, so parts added
            // later are included.
            get { return document.Elements(XName.Get("AssemblyPart", Xmlns.ClientDeployment)).Select(p => new AssemblyPart(p)); }
        }

        /// <summary>
        /// Used to return data associated with the 'Extensions'-node, and the 'RuntimeExtensions'-node.
        /// See more here: http://msdn.microsoft.com/en-us/library/dd573727(VS.95).aspx 
        /// and http://msdn.microsoft.com/en-us/library/dd708904(VS.95).aspx.
        /// </summary>
        public IEnumerable<ExtensionPart> ExternalParts {
            // Descendants searches the whole document, so ExtensionPart elements under any node
            // are found.
            get { return Document.Descendants(XName.Get("ExtensionPart", Xmlns.ClientDeployment)).Select(p => new ExtensionPart(p)); }
        }

        /// <summary>
        /// Add a new AssemblyPart to this app if the specified AssemblyPart is not already found.
        /// </summary>
        /// <param name="name">The name of the AssemblyPart (without '.dll').</param>
        /// <returns>Returns the existing or newly created AssemblyPart.</returns>
        public AssemblyPart AddAssemblyPart(string name) {
            if(name == null)
                throw new ArgumentNullException("name");
            // Names are compared case-insensitively, so "Foo" matches an existing part named "foo"
            // and nothing is added.
            var result = AssemblyParts.FirstOrDefault(p => string.Compare(p.Name, name, true) == 0);
            if(result == null) {
                // For example, name "Foo" gives Source "Foo.dll".
                var source = string.Format("{0}.dll", name);
                document.Add(
                    new XElement(XName.Get("AssemblyPart", Xmlns.ClientDeployment),
                                 new XAttribute(XName.Get("Name", Xmlns.Xaml), name),
                                 new XAttribute("Source", source)));
                // The returned part is built from the name and source, not from the element that
                // was just added.
                result = new AssemblyPart(name, source);
            }
            return result;
        }

        /// <summary>
        /// Reads an AppManifest.xaml file from the specified package.
        /// </summary>
        public static AppManifest ReadFrom(Package package, bool raiseExceptionIfNotFound) {
            // Checking first means a missing file gives null or FileNotFoundException, as the
            // caller chooses.
            if(package.ContainsEntry(ManifestFileName))
                return new AppManifest(package);
            if(raiseExceptionIfNotFound)
                throw new FileNotFoundException(FirstFloor.XamlSpy.Text.TextFormatter.Format("'{0}' could not be located.", ManifestFileName));
            return null;
        }
    }
}
