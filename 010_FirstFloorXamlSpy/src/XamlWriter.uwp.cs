/*
 * Serializes a UWP DependencyObject tree to an indented XAML string by supplying platform choices
 * to XamlWriterBase. GetXaml builds an XmlWriter over a StringBuilder through CreateWriter, calls
 * WriteObject and returns the text after the writer is disposed. The overrides nest framework
 * elements and skip templates and styles. Complex properties become Owner.Property elements in the
 * presentation namespace, and simple ones become plain attributes.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy
{
    public class XamlWriter : XamlWriterBase
    {
        /// <summary>
        /// The constructor is private, so instances come only from CreateWriter, which supplies the
        /// configured XmlWriter.
        /// </summary>
        XamlWriter(XmlWriter writer, XamlWriterSettings settings) : base(writer, settings)
        { }

        protected override bool NestFrameworkElements
        {
            get { return true; }
        }

        protected override bool IgnoreFrameworkTemplates
        {
            get { return true; }
        }

        protected override bool IgnoreStyles
        {
            get { return true; }
        }

        protected override void WriteStartElement(FrameworkElement o)
        {
            WriteStartElementAndName(o);
        }

        protected override void WriteEndElement(FrameworkElement o)
        {
            WriteEndElement();
        }

        protected override bool WritePropertyStartElement(DependencyObject owner, PropertyDefinition property)
        {
            var ownerDefinition = owner.GetTypeDefinition();
            // The element name joins the owner's display type name and the property name, so owner
            // Grid with RowDefinitions gives Grid.RowDefinitions; invariant culture keeps the
            // format the same on every machine.
            WriteStartElement(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", ownerDefinition.Type.DisplayName(), property.PropertyName), "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            return true;
        }

        protected override void WritePropertyAttribute(PropertyDefinition property, string value)
        {
            WriteAttributeString(property.PropertyName, value);
        }

        public static string GetXaml(DependencyObject o)
        {
            return GetXaml(o, new XamlWriterSettings());
        }

        public static string GetXaml(DependencyObject o, XamlWriterSettings settings)
        {
            // A null root fails here before any writer is created.
            if (o == null)
            {
                throw new ArgumentNullException("o");
            }

            var sb = new StringBuilder();
            // The builder is read only after the using block disposes the writer, so any output
            // still buffered by then is included.
            using (XamlWriter writer = CreateWriter(sb, false, settings))
            {
                writer.WriteObject(o);
            }
            return sb.ToString();
        }

        public static XamlWriter CreateWriter(StringBuilder output, bool newLineOnAttributes, XamlWriterSettings settings)
        {
            var writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;
            writerSettings.NewLineOnAttributes = newLineOnAttributes;
            // Fragment conformance lets the writer emit XAML without requiring a single document
            // root and without an XML declaration.
            writerSettings.ConformanceLevel = ConformanceLevel.Fragment;
            XmlWriter writer = XmlWriter.Create(output, writerSettings);
            return new XamlWriter(writer, settings);
        }
    }
}
