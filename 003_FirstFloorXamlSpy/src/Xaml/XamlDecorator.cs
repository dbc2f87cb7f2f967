using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace FirstFloor.XamlSpy.Xaml {
    /// <summary>
    /// Decorates XAML elements with attributes that store the service settings and the source file path and line number where the element is declared.
    /// </summary>
    public class XamlDecorator {
        XDocument document;
        string filePath;
        XamlDecoratorSettings settings;

        private XamlDecorator(XDocument document, string filePath, XamlDecoratorSettings settings) {
            this.document = document;
            this.filePath = filePath;
            this.settings = settings;
        }

        /// <summary>
        /// WindowsStore, and phone builds with a WindowsStore subplatform, use the "using:"
        /// namespace form. Every other platform uses "clr-namespace:".
        /// </summary>
        private string GetPresentationsFoundationNamespace() {
            string ns = "clr-namespace:System.Windows";
            if(settings.Platform == Platform.WindowsStore || settings.Subplatform == Platform.WindowsStore) {
                ns = "using:System.Windows";
            }
            return ns;
        }

        /// <summary>
        /// Adds necessary metadata to XAML elements.
        /// </summary>
        public void Decorate() {
            // Nothing to decorate.
            if(settings.XamlMetadataOptions == XamlMetadataOptions.None) return;

            string ns = GetPresentationsFoundationNamespace();

            XamlTypeResolver typeResolver = settings.TypeResolver;

            // Create new namespace mapping for the metadata access.
            document.Root.SetAttributeValue(XNamespace.Xmlns + "xamlspy", ns);

            // Decorate with service enable attributes.
            bool decorateService = settings.XamlMetadataOptions.HasFlag(XamlMetadataOptions.SetService);
            bool decorateLineInfo = settings.XamlMetadataOptions.HasFlag(XamlMetadataOptions.SetLineInfo);

            var attrName = XName.Get("XamlSpyService.LineInfo", ns);
            var serviceAttrName = XName.Get("XamlSpyService.Settings", ns);

            // Reflects target framework UI elements
            foreach(var element in document.Descendants()) {
                if(!typeResolver.IsUIElement(element)) continue;

                if(decorateService) {
                    // This check runs only when service decoration is requested and a UI element
                    // exists. A page with no UI elements passes even when settings are null.
                    if(settings.XamlSpyServiceSettings == null) throw new InvalidOperationException(ErrorMessages.ServiceSettingsExpected());

                    element.SetAttributeValue(serviceAttrName, settings.XamlSpyServiceSettings.ToString());
                    decorateService = false;

                    if(!decorateLineInfo) break;
                }

                if(decorateLineInfo) {
                    IXmlLineInfo xmlInfo = element;
                    SourceInfo li = new SourceInfo(filePath, xmlInfo.LineNumber);
                    element.SetAttributeValue(attrName, li.ToString());
                }
            }

            // Adding attributes can move elements onto other lines when the document is saved.
            // Reloading gives the current line numbers that MapLineInfo compares against.
            RecreateContent();

            MapLineInfo(attrName);

        }

        private void RecreateContent() {
            // Reload the decorated document to refresh its line information.
            using(MemoryStream ms = new MemoryStream()) {
                document.Save(ms, SaveOptions.DisableFormatting);
                ms.Seek(0, SeekOrigin.Begin);
                document = XDocument.Load(ms, LoadOptions.PreserveWhitespace | LoadOptions.SetLineInfo);
            }
        }

        private void MapLineInfo(XName lineAttrName) {
            // Insert empty lines so that elements stay on their original source lines.
            int shift = 0;

            foreach(var element in document.Descendants()) {
                IXmlLineInfo info = element;
                XAttribute attr = element.Attribute(lineAttrName);

                if(attr == null) continue;

                SourceInfo li;
                if(!SourceInfo.TryParse((string)attr, out li)) continue;

                // Each element should appear at or after the line it had in the source. For
                // example, an element recorded at line 10 that now sits at line 7, with no shift
                // so far, needs 3 newlines before it. shift carries that 3 to every later element.
                if(li.LineNumber > info.LineNumber + shift) {
                    int diff = li.LineNumber - info.LineNumber - shift;

                    // An array of diff+1 null strings joined with newlines gives exactly diff line
                    // breaks.
                    var newText = new XText(String.Join(Environment.NewLine, new string[diff + 1]));
                    shift += diff;

                    // The padding goes before any whitespace that comes just before the element,
                    // so existing indentation stays next to the element.
                    XNode node = element;
                    while(node.PreviousNode != null && IsEmptyNode(node.PreviousNode))
                        node = node.PreviousNode;

                    node.AddBeforeSelf(newText);
                }
            }
        }

        private static bool IsEmptyNode(XNode node) {
            if(node.NodeType == XmlNodeType.Whitespace || node.NodeType == XmlNodeType.SignificantWhitespace) return true;
            if(node is XText && ((XText)node).Value.Trim().Length == 0) return true;
            return false;
        }

        /// <summary>
        /// Saves decorated XAML document.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void Save(string filePath) {
            using(FileStream fs = File.Create(filePath)) {
                // Indenting is off so the padded newlines and the kept whitespace decide the line
                // layout, and the declaration is left out so the lines are not shifted.
                XmlWriterSettings settings = new XmlWriterSettings {
                    Indent = false,
                    OmitXmlDeclaration = true,
                };

                using(XmlWriter xw = XmlWriter.Create(fs, settings)) {
                    document.Save(xw);
                }
            }
        }

        /// <summary>
        /// Gets the decorated XAML.
        /// </summary>
        /// <returns>The decorated XAML.</returns>
        public string GetXaml() {
            XmlWriterSettings settings = new XmlWriterSettings {
                Indent = false,
                OmitXmlDeclaration = true,
            };

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            using(XmlWriter xw = XmlWriter.Create(sb, settings)) {
                document.Save(xw);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Decorates XAML text.
        /// </summary>
        /// <param name="xaml">Source XAML.</param>
        /// <param name="fileName">The XAML file name.</param>
        /// <param name="settings">Xaml decorator settings to use.</param>
        /// <returns>Decorated XAML source.</returns>
        public static string Decorate(string xaml, string fileName, XamlDecoratorSettings settings) {
            if(xaml == null) throw new ArgumentNullException("xaml");
            if(fileName == null) throw new ArgumentNullException("fileName");
            if(settings == null) throw new ArgumentNullException("settings");

            if(settings.TypeResolver == null) throw new ArgumentException(ErrorMessages.InvalidXamlResolver());

            // Nothing to decorate.
            if(settings.XamlMetadataOptions == XamlMetadataOptions.None) return xaml;

            XamlDecorator decorator = new XamlDecorator(XDocument.Parse(xaml, LoadOptions.PreserveWhitespace | LoadOptions.SetLineInfo), fileName, settings);
            decorator.Decorate();
            return decorator.GetXaml();
        }

        /// <summary>
        /// Decorates XAML file.
        /// </summary>
        /// <param name="sourcePath">The source path.</param>
        /// <param name="targetPath">The target path.</param>
        /// <param name="settings">Xaml decorator settings to use.</param>
        public static void DecorateFile(string sourcePath, string targetPath, XamlDecoratorSettings settings) {
            if(sourcePath == null) throw new ArgumentNullException("sourcePath");
            if(targetPath == null) throw new ArgumentNullException("targetPath");
            if(settings == null) throw new ArgumentNullException("settings");

            if(settings.TypeResolver == null) throw new ArgumentException(ErrorMessages.InvalidXamlResolver());

            // Nothing to decorate.
            if(settings.XamlMetadataOptions == XamlMetadataOptions.None) {
                File.Copy(sourcePath, targetPath, true);
                return;
            }

            XamlDecorator decorator = new XamlDecorator(XDocument.Load(sourcePath, LoadOptions.PreserveWhitespace | LoadOptions.SetLineInfo), sourcePath, settings);
            decorator.Decorate();
            decorator.Save(targetPath);
        }

        /// <summary>
        /// Decorates XAML file with the options and service settings that the settings' Config holds:
        /// the service always, the line info when the config asks for it.
        /// </summary>
        /// <param name="sourcePath">The source path.</param>
        /// <param name="targetPath">The target path.</param>
        /// <param name="uri">The page's path in the project.</param>
        /// <param name="settings">Xaml decorator settings to use; its Config must be set.</param>
        public static void Decorate(string sourcePath, string targetPath, string uri, XamlDecoratorSettings settings) {
            if(uri == null) throw new ArgumentNullException("uri");
            if(settings == null) throw new ArgumentNullException("settings");
            if(settings.Config == null) throw new ArgumentException(ErrorMessages.ConfigExpected());

            settings.XamlMetadataOptions = XamlMetadataOptions.SetService;
            if(settings.Config.General.GenerateXamlSourceCodeLineInfo)
                settings.XamlMetadataOptions |= XamlMetadataOptions.SetLineInfo;
            settings.XamlSpyServiceSettings = XamlSpyServiceSettings.FromConfig(settings.Config, settings.Platform);

            DecorateFile(sourcePath, targetPath, settings);
        }
    }
}
