using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using FirstFloor.XamlSpy.ComponentModel;
using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Writes a live object as XAML: its properties that differ from their defaults as attributes,
    /// object values as property elements, and (when NestFrameworkElements) its visual children as
    /// nested elements, up to the settings' MaxFrameworkElementCount framework elements.
    /// Derived writers choose how elements and properties are written.
    /// </summary>
    public abstract class XamlWriterBase : IDisposable
    {
        private readonly XmlWriter writer;
        private readonly XamlWriterSettings settings;
        private int frameworkElementCount;

        protected XamlWriterBase(XmlWriter writer, XamlWriterSettings settings)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (settings == null)
                throw new ArgumentNullException("settings");

            this.writer = writer;
            this.settings = settings;
        }

        protected abstract bool NestFrameworkElements { get; }
        protected abstract bool IgnoreFrameworkTemplates { get; }
        protected abstract bool IgnoreStyles { get; }

        protected abstract void WriteStartElement(FrameworkElement o);
        protected abstract void WriteEndElement(FrameworkElement o);

        /// <summary>
        /// Opens the property element of an object value; false leaves the property out.
        /// </summary>
        protected abstract bool WritePropertyStartElement(DependencyObject owner, PropertyDefinition property);
        protected abstract void WritePropertyAttribute(PropertyDefinition property, string value);

        protected void WriteStartElementAndName(FrameworkElement o)
        {
            WriteStartElement(o.GetType().DisplayName(), GetXmlns(o.GetType()));
            string name = o.GetName();
            if (name != null)
                writer.WriteAttributeString(Xmlns.PrefixXaml, "Name", Xmlns.Xaml, name);
        }

        protected void WriteStartElement(string localName, string ns)
        {
            writer.WriteStartElement(localName, ns);
        }

        protected void WriteEndElement()
        {
            writer.WriteEndElement();
        }

        protected void WriteAttributeString(string localName, string value)
        {
            writer.WriteAttributeString(localName, value);
        }

        public void WriteObject(DependencyObject o)
        {
            if (o == null)
                throw new ArgumentNullException("o");

            var element = o as FrameworkElement;
            if (element != null)
            {
                frameworkElementCount++;
                WriteStartElement(element);
            }
            else
            {
                WriteStartElement(o.GetType().DisplayName(), GetXmlns(o.GetType()));
            }

            // XmlWriter takes attributes only before any content, so the object values are kept
            // for the property elements that follow.
            var objectValues = new List<KeyValuePair<PropertyDefinition, DependencyObject>>();
            foreach (var property in o.Properties(true).Distinct(new PropertyNameComparer()))
            {
                // A framework element's name is written as x:Name.
                if (property.IsHidden || property.IsReadOnly || IsIgnored(property.PropertyTypeDefinition.Type) || (element != null && property.PropertyName == "Name"))
                    continue;

                object value;
                try
                {
                    value = property.GetValue(o);
                }
                catch (Exception)
                {
                    continue;
                }

                string s;
                if (value == null)
                    continue;
                if (Converters.TryConvertToString(value, out s))
                {
                    if (settings.IncludeDefaultValues || s != property.DefaultValueString)
                        WritePropertyAttribute(property, s);
                }
                else if (value is DependencyObject && !(value is UIElement && NestFrameworkElements) && IsLocalValue(o, property))
                {
                    objectValues.Add(new KeyValuePair<PropertyDefinition, DependencyObject>(property, (DependencyObject)value));
                }
            }

            foreach (var objectValue in objectValues)
            {
                if (WritePropertyStartElement(o, objectValue.Key))
                {
                    WriteObject(objectValue.Value);
                    WriteEndElement();
                }
            }

            if (NestFrameworkElements)
            {
                foreach (var child in o.Elements().OfType<FrameworkElement>())
                {
                    if (frameworkElementCount >= settings.MaxFrameworkElementCount)
                        break;
                    WriteObject(child);
                }
            }

            if (element != null)
                WriteEndElement(element);
            else
                WriteEndElement();
        }

        private bool IsIgnored(Type type)
        {
            return (IgnoreFrameworkTemplates && typeof(FrameworkTemplate).IsAssignableFrom(type))
                || (IgnoreStyles && typeof(Style).IsAssignableFrom(type));
        }

        /// <summary>
        /// Object values are written only where they are set on the object itself; inherited and
        /// default objects would repeat whole object graphs.
        /// </summary>
        private static bool IsLocalValue(DependencyObject o, PropertyDefinition property)
        {
            if (property.DependencyProperty == null)
                return false;
            try
            {
                return o.ReadLocalValue(property.DependencyProperty) != DependencyProperty.UnsetValue;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string GetXmlns(Type type)
        {
            return type.Namespace.StartsWith("Windows.UI.Xaml", StringComparison.Ordinal) ? Xmlns.XamlPresentation : Xmlns.CreateXmlns(type);
        }

        public void Dispose()
        {
            writer.Dispose();
        }
    }
}
