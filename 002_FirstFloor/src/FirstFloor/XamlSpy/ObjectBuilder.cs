using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Xml;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Log;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Constructs UI elements at runtime based on input parameters.
    /// </summary>
    internal class ObjectBuilder
    {
        private readonly LocalTypeDefinition targetTypeDef;
        /// <summary>
        /// Keyed by property name; the empty key stands for the content property.
        /// </summary>
        private readonly Dictionary<string, string> setters = new Dictionary<string, string>();

        public ObjectBuilder(Type targetType)
        {
            if (targetType == null)
                throw new ArgumentNullException("targetType");
            if (targetType.IsGenericType)
                throw new NotSupportedException();
            this.targetTypeDef = targetType.GetTypeDefinition();
        }

        /// <summary>
        /// Sets a value for a property of the object being built.
        /// </summary>
        /// <param name="name">The property name or an empty value to indicate the content property.</param>
        /// <param name="value">The value.</param>
        public void SetValue(string name, string value)
        {
            // Null and empty names both select the content property; setting a name again replaces
            // its earlier value.
            setters[name ?? String.Empty] = value;
        }

        private string GetXmlns(string propertyName)
        {
            var def = targetTypeDef.GetDefinedOrAttachedMemberDefinition(propertyName, false);
            // Null means a property defined on the target type itself, written as a plain
            // attribute.
            if (!def.IsAttached)
                return null;
            return def.DeclaringTypeDefinition.GetXmlns();
        }

        private static bool RepresentsContentProperty(string propertyName)
        {
            return String.IsNullOrEmpty(propertyName);
        }

        /// <summary>
        /// Constructs the object by wrapping the property values in a simple XAML snippet
        /// which is deserialized at runtime, constructing the object graph.
        /// </summary>
        public object CreateInstance()
        {
            var sb = new StringBuilder();
            var s = new XmlWriterSettings
            {
                NamespaceHandling = NamespaceHandling.OmitDuplicates,
                OmitXmlDeclaration = true
            };

            string xaml;
            using (var xw = XmlWriter.Create(sb, s))
            {
                // A WPF Button with Width "10" and content "OK" yields <Button
                // xmlns="…presentation" xmlns:x="…xaml" Width="10">OK</Button>.
                const string wpfns = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
                var xmlns = targetTypeDef.GetXmlns();
                var prefix = xmlns == wpfns ? null : "local";
                xw.WriteStartElement(prefix, targetTypeDef.Name, xmlns);
                xw.WriteAttributeString("xmlns", wpfns); // default namespace declaration required here prevent "root element must have default namespace" exception
                // Declared so that a null value can be written as the {x:Null} markup extension.
                xw.WriteAttributeString("xmlns", "x", null, "http://schemas.microsoft.com/winfx/2006/xaml");
                foreach (var setter in setters)
                {
                    var value = setter.Value ?? "{x:Null}";
                    if (RepresentsContentProperty(setter.Key))
                    {
                        // Content is written as element text. XmlWriter accepts no attribute after
                        // text, so the content is written once the named ones are done.
                        continue;
                    }
                    var prefixedxmlns = GetXmlns(setter.Key);
                    if (prefixedxmlns == null || prefixedxmlns == xmlns)
                    {
                        xw.WriteAttributeString(setter.Key, value);
                        continue;
                    }
                    // Attached properties from another namespace get a prefix that XmlWriter
                    // generates for that namespace.
                    xw.WriteAttributeString(setter.Key, prefixedxmlns, value);
                }
                string content;
                if (setters.TryGetValue(String.Empty, out content))
                    xw.WriteString(content);
                xw.WriteEndElement();
            }
            xaml = sb.ToString();
            try
            {
                return XamlReaderEx.LoadXaml(xaml);
            }
            catch (Exception e)
            {
                LogManager.GetLogger("ObjectBuilder").Error(e, "Failed to load XAML");
                // The failure is logged, then rethrown with the root cause's message and the
                // original exception kept as inner.
                throw new ObjectBuildException(e.GetRootCause().Message, e);
            }
        }

        /// <summary>
        /// Replaces the structural properties of an existing object.
        /// </summary>
        /// <param name="target">The object where the values are set onto.</param>
        public void ApplyTo(object target)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            // The target must share exactly this type definition.
            if (target.GetTypeDefinition() != targetTypeDef)
                throw new ArgumentException(TextFormatter.Format("Object is not of type {0}", targetTypeDef.FullName));
            // A fresh instance is built from the same setters, and its evaluated values are copied
            // across, one set property at a time.
            var source = CreateInstance();
            var t = target as DependencyObject;
            var f = target as FrameworkElement;
            var st = source as DependencyObject;
            var sf = source as FrameworkElement;
            var ms = ServiceProvider.GetService<Services.Members.ObjectMemberService>();
            foreach (var setter in setters)
            {
                string name = setter.Key;
                if (RepresentsContentProperty(name))
                    name = targetTypeDef.ContentPropertyName;
                var def = targetTypeDef.GetDefinedOrAttachedMemberDefinition(name, false);
                // Source and target share one type definition, so t is non-null whenever st is,
                // and f whenever sf is.
                if (st != null && def.DependencyProperty != null)
                {
                    object value = st.GetValue(def.DependencyProperty);
                    // The binding is read from the source first. ClearValue then removes the
                    // target's existing local value or binding before the new one is applied.
                    BindingExpression be = null;
                    if (sf != null)
                        be = sf.GetBindingExpression(def.DependencyProperty);
                    t.ClearValue(def.DependencyProperty);
                    // A bound property gets the same Binding object rather than the value the
                    // source had computed.
                    if (be != null)
                        f.SetBinding(def.DependencyProperty, be.ParentBinding);
                    else
                        t.SetValue(def.DependencyProperty, value);
                }
                else
                {
                    object value;
                    // Members without a dependency property go through the member service; a
                    // member missing on the source throws.
                    if (!ms.TryGetValue(source, name, out value))
                        throw new InvalidOperationException();
                    ms.SetValue(target, name, value);
                }
            }
        }

        public static T CreateInstance<T>(string memberName, string memberValue)
        {
            // Builds from a single property; a null or empty memberName sets the content.
            var builder = new ObjectBuilder(typeof(T));
            builder.SetValue(memberName, memberValue);
            return (T)builder.CreateInstance();
        }
    }
}
