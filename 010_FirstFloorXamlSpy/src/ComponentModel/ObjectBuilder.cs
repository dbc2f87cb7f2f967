/*
 * Builds an object of a given type by writing a small XAML document for it and parsing that
 * document. Setters are collected first through SetProperty and are only turned into XAML when
 * CreateInstance runs. ApplyToInstance uses that parsed object as a scratch copy and moves each
 * collected value from it onto an existing object of exactly the same type. The static SetProperty
 * bundles all three steps for a single property change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy.ComponentModel {
    /// <summary>
    /// Provides a way to create and configure objects.
    /// </summary>
    internal class ObjectBuilder {
        /// <summary>
        /// Resolved once in the constructor and used for both the XAML element name and the exact
        /// type check in ApplyToInstance.
        /// </summary>
        private TypeDefinition targetTypeDef;
        /// <summary>
        /// Setters are kept in the order they were added, and both CreateInstance and
        /// ApplyToInstance walk them in that order.
        /// </summary>
        private List<XPropertySetter> setters = new List<XPropertySetter>();
        /// <summary>
        /// Initializes a new instance of the ObjectBuilder class.
        /// </summary>
        public ObjectBuilder(Type targetType) {
            if (targetType == null)
                throw new ArgumentNullException("targetType");
            targetTypeDef = TypeDefinition.GetTypeDefinition(targetType);
        }

        /// <summary>
        /// Specifies a property to set.
        /// </summary>
        /// <param name="name">The name of the property to set.</param>
        /// <param name="value">The requested string representation of the property.</param>
        public void SetProperty(string name, string value, bool isPrimitiveValue) {
            // Only records the setter; nothing is parsed or validated until CreateInstance or
            // ApplyToInstance runs.
            this.SetProperty(new XPropertySetter { 
                Name = name, 
                Value = value,
                IsPrimitiveValue = isPrimitiveValue,
            } );
        }

        /// <summary>
        /// Specifies a property to set.
        /// </summary>
        /// <param name="setter">The property setter to apply.</param>
        public void SetProperty(XPropertySetter setter) {
            if (setter == null)
                throw new ArgumentNullException("setter");
            setters.Add(setter);
        }

        /// <summary>
        /// Creates a new instance and applies the specified settings to it.
        /// </summary>
        /// <returns>The configured object instance.</returns>
        public object CreateInstance() {
            var sb = new StringBuilder();
            // OmitDuplicates stops namespaces that are already in scope from being declared again,
            // and OmitXmlDeclaration keeps the output a bare XAML fragment with no XML header.
            var settings = new XmlWriterSettings { NamespaceHandling = NamespaceHandling.OmitDuplicates, OmitXmlDeclaration = true };
            using (var w = XmlWriter.Create(sb, settings)) {
                string name = targetTypeDef.Type.Name;
                string xmlns = Xmlns.CreateXmlns(targetTypeDef.Type);
                string prefix = "local";
                // Types from the core presentation namespace are written unprefixed; any other
                // type gets the "local" prefix bound to its own namespace.
                if (xmlns == "http://schemas.microsoft.com/winfx/2006/xaml/presentation")
                    prefix = null;

                // Create the root element              
                w.WriteStartElement(prefix, name, xmlns);
                if (prefix != null)
                    w.WriteAttributeString("xmlns", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");

                // Apply each setter
                foreach (var setter in setters) {
                    // A null value means "clear", so it is written nowhere; ApplyToInstance
                    // handles the clear on the target.
                    if (setter.Value == null)
                        continue;
                    if (setter.Name == null) {
                        // A setter with no name is written as the root element's raw content,
                        // which ApplyToInstance later maps to the target's content property.
                        w.WriteRaw(setter.Value);
                    } else {
                        // A dotted name such as "Grid.Row" marks an attached property. It must
                        // match an entry in the scanned attached-property list, and its namespace
                        // comes from the owner type.
                        bool isAttached = setter.Name.IndexOf('.') != -1;
                        string nsPrefix = null;
                        if (isAttached) {                            
                            var p = PropertyAdapters.ObjectAdapter.AttachedProperties.FirstOrDefault(px => px.PropertyName == setter.Name);
                            if (p == null)
                                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not find attached property {0}", setter.Name));                            
                            nsPrefix = Xmlns.CreateXmlns(p.OwnerTypeDefinition.Type);
                        }

                        if (setter.IsPrimitiveValue) {
                            // Primitive values become attributes. For example, a Button with a
                            // setter named Width and value "100" produces <Button
                            // xmlns="...presentation" Width="100" />.
                            w.WriteAttributeString(setter.Name, nsPrefix, setter.Value);
                        } else {
                            // Non-primitive values become property elements. A Button's Content
                            // gives <Button.Content>…raw…</Button.Content> in the Button's own
                            // namespace, while an attached name is used as written.
                            string localName = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", name, setter.Name);
                            if (isAttached)
                                localName = setter.Name;
                            else
                                nsPrefix = xmlns;

                            w.WriteStartElement(localName, nsPrefix);
                            w.WriteRaw(setter.Value);
                            w.WriteEndElement();
                        }
                    }
                }

                w.WriteEndElement();
            }
            // Read only after the using block has ended, so the writer has been disposed and all
            // of its output has reached the StringBuilder.
            var xaml = sb.ToString();
            var o = XamlReaderEx.LoadXaml(xaml); 
            return o;           
        }

        /// <summary>
        /// Applies the configured object settings to the specified instance.
        /// </summary>
        /// <param name="target">The instance to apply changes to.</param>
        public void ApplyToInstance(object target) {
            if (target == null)
                throw new ArgumentNullException("target");
            // Exact runtime type match is required, so a subclass of the target type is rejected.
            if (target.GetType() != targetTypeDef.Type)
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Target is not of type {0}", targetTypeDef.TypeFullName));

            var instance = CreateInstance();
            var adapter = PropertyAdapters.ObjectAdapter;
            foreach (var setter in setters) {
                // An unnamed setter stands for raw content, so it is resolved to the target's
                // content property.
                string propertyName = setter.Name ?? adapter.GetContentPropertyName(target);
                var p = adapter.GetProperty(instance, propertyName);
                if (p == null)
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Property {0} not found", propertyName));

                var dobj = instance as DependencyObject;
                if (p.DependencyProperty != null && dobj != null) {
                    var targetDobj = (DependencyObject)target;
                    // A null value was skipped when the XAML was built, so it is applied here by
                    // clearing the target's value.
                    if (setter.Value == null) {
                        targetDobj.ClearValue(p.DependencyProperty);
                    } else {
                        // The value is read as a local value and then cleared on the scratch
                        // instance before being set on the target, so the scratch object stops
                        // holding the value that the target now takes.
                        var dpValue = dobj.ReadLocalValue(p.DependencyProperty);
                        dobj.ClearValue(p.DependencyProperty);
                        targetDobj.SetValue(p.DependencyProperty, dpValue);
                    }
                } else if (p.PropertyInfo != null) {
                    // A plain CLR property with no dependency property is copied by reflection,
                    // reading from the scratch instance and writing to the target.
                    object value = p.PropertyInfo.GetValue(instance);
                    p.PropertyInfo.SetValue(target, value);
                } else {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Could not set value for property {0}", propertyName));
                }
            }
        }

        /// <summary>
        /// Sets a single property on the specified instance.
        /// </summary>
        public static void SetProperty(object target, string propertyName, string propertyValue, bool isPrimitiveValue) {
            if (target == null)
                throw new ArgumentNullException("target");
            // The builder is made from the target's own runtime type, so the exact type check in
            // ApplyToInstance always passes.
            var builder = new ObjectBuilder(target.GetType());
            builder.SetProperty(propertyName, propertyValue, isPrimitiveValue);
            builder.ApplyToInstance(target);
        }      
    }
}
