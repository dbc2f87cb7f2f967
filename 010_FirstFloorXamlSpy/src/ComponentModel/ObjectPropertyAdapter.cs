/*
 * Reads, writes and lists properties of arbitrary objects through reflection-built
 * PropertyDefinitions, including attached properties. Attached properties are found lazily on
 * first access by scanning the assembly that defines Typography and every .dll or .exe in the app
 * package, except the spy's own assembly. The result is cached for later calls. Listing merges
 * ordinary and attached properties, reads the current and local values, and tags where a value
 * comes from. Writing either deserializes the string directly or sends it through ObjectBuilder as
 * XAML.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml;
using Windows.ApplicationModel;
using Windows.Storage;
using System;

namespace FirstFloor.XamlSpy.ComponentModel {
    /// <summary>
    /// Provides access to properties and attached properties on any object.
    /// </summary>
    internal class ObjectPropertyAdapter : PropertyAdapterBase {
        /// <summary>
        /// Stays null until AttachedProperties is first read and then holds the scan result for the
        /// lifetime of this adapter.
        /// </summary>
        private PropertyDefinition[] attachedProperties;

        /// <summary>
        /// Gets the attached properties of all loaded types.
        /// </summary>
        public PropertyDefinition[] AttachedProperties {
            get {
                if (attachedProperties == null) {
                    var list = new List<PropertyDefinition>();
                    foreach (var t in GetAttachedPropertyOwnerTypes())
                        list.AddRange(t.AttachedProperties());
                    attachedProperties = list.ToArray();
                }
                return attachedProperties;
            }
        }

        private IEnumerable<Assembly> GetLoadedAssemblies() {
            // The assembly that defines Typography is always returned first, ahead of the package
            // files.
            yield return typeof(Typography).GetTypeInfo().Assembly;
            var folder = Package.Current.InstalledLocation;
            var files = folder.GetFilesAsync().AsTask();
            // The iterator cannot await, so the folder listing is awaited by blocking here.
            files.Wait();
            foreach (var file in files.Result) {
                if (file.FileType == ".dll" || file.FileType == ".exe") {
                    // Removes the extension, so "Foo.dll" becomes the assembly name "Foo".
                    string name = file.Name.Substring(0, file.Name.Length - file.FileType.Length);
                    Assembly assembly;
                    try {
                        assembly = Assembly.Load(new AssemblyName { Name = name });
                    } catch (Exception) {
                        // Files that are not managed assemblies, such as native libraries, are skipped.
                        continue;
                    }
                    // The assembly containing XamlSpyClient is left out of the scan.
                    if (assembly == typeof(XamlSpyClient).GetTypeInfo().Assembly)
                        continue;
                    yield return assembly;
                }
            }            
        }

        private IEnumerable<Type> GetAttachedPropertyOwnerTypes() {
            foreach (var a in GetLoadedAssemblies()) {
                foreach (var t in a.GetExportedTypesSafe()) {
                    var ti = t.GetTypeInfo();
                    // Non-class types and constructed generic types are skipped. Each remaining
                    // class is passed to AttachedProperties(), which may yield nothing for it.
                    if (!ti.IsClass || t.IsConstructedGenericType)
                        continue;
                    yield return t;
                }    
            }                            
        }

        public override IEnumerable<PropertyValue> GetNonDefaultPropertyValues(ObjectIdentifier ownerId, object o, bool includeAttached) {
            var properties = o.GetType().Properties(true);
            if (includeAttached && o is UIElement)
                properties = properties.Concat(AttachedProperties);

            // Duplicates are removed by name, and the first occurrence wins, so an ordinary
            // property hides an attached one with the same name.
            properties = properties.Distinct(new PropertyNameComparer());

            foreach (var property in properties) {
                if (property.IsHidden || !property.IsOwnerSupported(o))
                    continue;
                
                object value = null;
                try {
                    // A getter that throws leaves the value null instead of stopping the listing.
                    value = property.GetValue(o);
                } catch (Exception) {
                }

                object localValue = null;                
                var dependencyObject = o as DependencyObject;
                // Read-only properties and non-DependencyObjects keep localValue null, which
                // counts as having no local value.
                if (dependencyObject != null && property.DependencyProperty != null && !property.IsReadOnly) {
                    try {
                        localValue = dependencyObject.ReadLocalValue(property.DependencyProperty);
                    } catch (Exception) {
                    }
                }
                bool hasLocalValue = (localValue != null) && (localValue != DependencyProperty.UnsetValue);
                PropertyValue propValue;
                if (!TryCreateNonDefaultPropertyValue(ownerId, property.PropertyName, value, property.DefaultValueString, hasLocalValue, out propValue))
                    continue;

                // UnsetValue with a current value that differs from the default is tagged
                // Inherited. Any other non-null local value is tagged Local. A null localValue
                // leaves the source as TryCreateNonDefaultPropertyValue set it.
                if (property.DependencyProperty != null) {
                    if (localValue == DependencyProperty.UnsetValue) {
                        if (value != null && !value.Equals(property.DefaultValue))
                            propValue.Source = PropertyValueSource.Inherited;
                    } else if (localValue != null) {
                        propValue.Source = PropertyValueSource.Local;
                    }
                }
                yield return propValue;
            }
        }

        /// <summary>
        /// Returns the first property marked as the content property, or null when the type has
        /// none.
        /// </summary>
        public override string GetContentPropertyName(object o) {
            var td = TypeDefinition.GetTypeDefinition(o.GetType());
            var prop = td.Properties.FirstOrDefault(p => p.IsContentProperty);
            if (prop != null)
                return prop.PropertyName;
            return null;
        }

        public override object GetPropertyValue(object o, string propertyName) {
            var p = GetProperty(o, propertyName);
            return p.GetValue(o);
        }

        public override void SetPropertyValue(object o, string propertyName, string value) {
            var p = GetProperty(o, propertyName);
            IConverter c;

            // The literal "(null)" or one of the converter's standard values is deserialized and
            // set directly. Any other string goes through ObjectBuilder as an attribute, for
            // example Width="100", which is parsed as XAML and then copied onto o.
            if(value == "(null)" || 
                (Converters.TryGetConverter(p.PropertyTypeDefinition.Type, out c) && 
                  c.StandardValues != null &&
                  c.StandardValues.Contains(value))) {
                    
                object deserializedValue = Deserialize(p.PropertyTypeDefinition, value);
                p.SetValue(o, deserializedValue);
            } else {
                ObjectBuilder.SetProperty(o, propertyName, value, true);
            }                                    
        }

        public override void ClearPropertyValue(object o, string propertyName) {
            var dp = o as DependencyObject;
            // Clearing needs a DependencyObject target and a dependency property; anything else
            // throws NotSupportedException.
            if (dp == null)
                throw new NotSupportedException("Clear value only supported on dependency objects");
            var p = GetProperty(o, propertyName);
            if (p.DependencyProperty == null)
                throw new NotSupportedException("Clear value only supported for dependency properties");
            dp.ClearValue(p.DependencyProperty);
        }

        public PropertyDefinition GetProperty(object o, string propertyName) {
            // A dotted name such as "Grid.Row" is looked up only in the attached list, and any
            // other name only in the object's own properties. A missing name throws instead of
            // returning null.
            var props = propertyName.Contains(".") ? AttachedProperties : o.GetType().Properties(true);
            var p = props.FirstOrDefault(px => px.PropertyName == propertyName);
            if (p == null)
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Property '{0}' not found", propertyName));
            return p;
        }                
    }
}
