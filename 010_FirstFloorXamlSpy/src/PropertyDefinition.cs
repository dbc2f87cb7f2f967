/*
 * Describes one inspectable property of a XAML type and reads or writes it on live objects. The
 * two internal Create factories build definitions from reflection. A static DependencyProperty
 * member with static Get/Set companion methods becomes an attached property named Owner.Name. An
 * ordinary CLR property is paired with its Name+"Property" dependency property when its declaring
 * type has one. Each factory then computes IsHidden and tries to read a default value from the
 * dependency property metadata. GetValue tries the dependency property first and falls back to the
 * CLR PropertyInfo, while SetValue chooses one of the two with no fallback.
 */
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.Globalization;
using System.Linq;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;


namespace FirstFloor.XamlSpy {
    public sealed class PropertyDefinition {
		/// <summary>
		/// Backing field for DependencyProperty; while it is null, GetValue and SetValue go through
		/// PropertyInfo instead.
		/// </summary>
		private DependencyProperty dp;
		private static Func<PropertyInfo, DependencyProperty> dependencyPropertySelector;

        // The types that don't support this dependency property
        private List<System.Type> excludeTypes = new List<System.Type>();

        /// <summary>
        /// Private so that definitions only come from the Create factories, which are the only code
        /// filling the private setters.
        /// </summary>
        private PropertyDefinition() {}

        /// <summary>
        /// Attached properties are named Owner.Name, for example "Grid.Row", and CLR properties use
        /// the bare name; PropertyNameComparer compares definitions by this value alone.
        /// </summary>
        public string PropertyName { get; private set; }
        public string PropertyCategory { get; private set; }
        public string PropertyDescription { get; set; }
        public TypeDefinition PropertyTypeDefinition { get; private set; }
        /// <summary>
        /// Null for attached definitions, so they can only be read and written through
        /// DependencyProperty.
        /// </summary>
        public PropertyInfo PropertyInfo { get; private set; }
        public TypeDefinition OwnerTypeDefinition { get; private set; }
        public bool IsAttached { get; private set; }
        /// <summary>
        /// True for an attached property without a static Set method, or for a CLR property without
        /// a setter; SetValue then throws before touching the object.
        /// </summary>
        public bool IsReadOnly { get; private set; }
        public bool IsContentProperty { get; private set; }
	    /// <summary>
	    /// DefaultValue can be set while this stays false, when the default could not be converted
	    /// to a string.
	    /// </summary>
	    public bool HasDefaultValue { get; private set; }
        public object DefaultValue { get; private set; }
        public string DefaultValueString { get; private set; }
        public DependencyProperty DependencyProperty {
			get {
				return dp;
			}
			set {
				dp = value;
            }
        }
        public bool IsHidden { get; private set; }

        public object GetValue(object obj) {
            if (obj == null) {
                throw new ArgumentNullException("obj");
            }

            if (DependencyProperty != null) {
                DependencyObject dependencyObject = obj as DependencyObject;
                if (dependencyObject != null) {
                    try {
                        return dependencyObject.GetValue(DependencyProperty);
                    } catch (System.Exception) {
                        // After a dependency read throws, execution continues below; an attached
                        // definition has no PropertyInfo, so it ends in the
                        // InvalidOperationException.
                        if (IsAttached) {
                            ExcludeType(obj.GetType());
                        }
                        // fall back to one of the other options
                    }
                }
            }

            if (PropertyInfo != null) {
				// A write-only CLR property reads as null instead of throwing.
				if (!PropertyInfo.CanRead) {
					return null;
				}
                return PropertyInfo.GetValue(obj);
            }
            throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Could not get value for property '{0}'", PropertyName));
        }

        public void SetValue(object obj, object value) {
            if (obj == null) {
                throw new ArgumentNullException("obj");
            }
            if (IsReadOnly) {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Property {0} is read-only", PropertyName));
            }

            // Unlike GetValue there is no fallback here: with a DependencyProperty set, a target
            // that is not a DependencyObject throws even if PropertyInfo could write it, and
            // exceptions from DependencyObject.SetValue propagate to the caller.
            if (DependencyProperty != null) {
                DependencyObject dependencyObject = obj as DependencyObject;
                if (dependencyObject != null) {
                    dependencyObject.SetValue(DependencyProperty, value);
                    return;
                }

                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Cannot set dependency property '{0}' on an object that is not a dependency object", PropertyName));
            }

            if (PropertyInfo != null) {
                PropertyInfo.SetValue(obj, value);
                return;
            }

            throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Could not set value for property '{0}'", PropertyName));
        }

        /// <summary>
        /// Relies on PropertyTypeDefinition, which both factories always set.
        /// </summary>
        public sealed override string ToString() {
            return String.Format(CultureInfo.InvariantCulture, "Name = \"{0}\" FullTypeName = \"{1}\"", PropertyName, PropertyTypeDefinition.TypeFullName);
        }

        /// <summary>
        /// Returns null when a DependencyProperty-typed member has neither a static Get{Name} nor a
        /// static Set{Name} method on its declaring type.
        /// </summary>
        internal static PropertyDefinition Create(PropertyInfo propertyInfo) {
            TypeInfo declaringTypeInfo = propertyInfo.DeclaringType.GetTypeInfo();
            PropertyDefinition retval;
            // check if this is dependency property with static Getter/Setter
            if (propertyInfo.PropertyType == typeof(DependencyProperty)) {
                // Does the type have static methods called GetPropertyName and SetPropertyName
                string propertyName = propertyInfo.Name;
                // Example: "RowProperty" declared on Grid gives "Row", so the lookups below search
                // Grid's own methods for static GetRow and SetRow, and the definition is named
                // "Grid.Row".
                if (propertyName.EndsWith("Property")) {
                    propertyName = propertyName.Substring(0, propertyName.Length - "Property".Length);
                }
			    // Only methods declared on this exact type are searched, and the first one with a
			    // matching name wins whatever its parameters.
			    var getMethod = declaringTypeInfo.DeclaredMethods.Where(m => m.Name == string.Format("Get{0}", propertyName) && m.IsStatic).FirstOrDefault();
                var setMethod = declaringTypeInfo.DeclaredMethods.Where(m => m.Name == string.Format("Set{0}", propertyName) && m.IsStatic).FirstOrDefault();
                Type type;
                // The getter's return type becomes the property type; with only a setter the type
                // is unknown, so object is used.
                if (getMethod != null) {
                    type = getMethod.ReturnType;
                } else if (setMethod != null) {
                    type = typeof(object);
                } else {
                    // not a valid attached property definition since both Get{Name} and/or Set{Name} do not exist
                    return null;
                }

                // The DependencyProperty value is read from the static member, so propertyInfo
                // must be static here.
                retval = new PropertyDefinition {
                    PropertyName = String.Format("{0}.{1}", declaringTypeInfo.Name, propertyName),
                    PropertyTypeDefinition = TypeDefinition.GetTypeDefinition(type),
                    PropertyInfo = null,
                    OwnerTypeDefinition = TypeDefinition.GetTypeDefinition(propertyInfo.DeclaringType),
                    IsAttached = true,
                    IsReadOnly = setMethod == null,
                    DependencyProperty = (DependencyProperty)propertyInfo.GetValue(null)
                };
            } else {
                // The dependency property comes only from a static property named Name+"Property"
                // declared on the same type, for example Width to WidthProperty; without one it is
                // null and all access uses reflection.
                retval = new PropertyDefinition {
                    PropertyName = propertyInfo.Name,
                    PropertyTypeDefinition = TypeDefinition.GetTypeDefinition(propertyInfo.PropertyType),
                    PropertyInfo = propertyInfo,
                    OwnerTypeDefinition = TypeDefinition.GetTypeDefinition(propertyInfo.DeclaringType),
                    IsAttached = false,
                    IsReadOnly = !propertyInfo.CanWrite,
                    DependencyProperty = declaringTypeInfo.DeclaredProperties
                        .Where(p => p.PropertyType == typeof(DependencyProperty)
                            && p.GetMethod != null
                            && p.GetMethod.IsStatic
                            && p.Name == propertyInfo.Name + "Property")
                        .Select(p => (DependencyProperty)p.GetValue(null))
                        .FirstOrDefault()
                };
            }

            // Clearing ManipulationMode's dependency property sends reads and writes through
            // PropertyInfo, and TrySetDefaultValue then finds nothing to look up, so no default is
            // recorded.
            if (retval.DependencyProperty == UIElement.ManipulationModeProperty) {
                // hide this
                retval.DependencyProperty = null;
            }

            // Both steps read the fields set above, so they must run after the definition is
            // filled in.
            retval.IsHidden = GetHiddenState(retval);
            TrySetDefaultValue(retval);

            return retval;
        }

        /// <summary>
        /// Applies the same attached-property rules as the PropertyInfo path, but reads the
        /// DependencyProperty from a static field; the ManipulationMode exclusion is not applied
        /// here.
        /// </summary>
        internal static PropertyDefinition Create(FieldInfo fieldInfo) {
            TypeInfo declaringTypeInfo = fieldInfo.DeclaringType.GetTypeInfo();

            // Does the type have static methods called GetFieldName and SetFieldName
            string propertyName = fieldInfo.Name;
            if (propertyName.EndsWith("Property", StringComparison.Ordinal)) {
                propertyName = propertyName.Substring(0, propertyName.Length - "Property".Length);
            }
            var getMethod = declaringTypeInfo.DeclaredMethods.Where(method => method.IsStatic && method.Name == string.Format(CultureInfo.InvariantCulture, "Get{0}", propertyName)).FirstOrDefault();
            var setMethod = declaringTypeInfo.DeclaredMethods.Where(method => method.IsStatic && method.Name == string.Format(CultureInfo.InvariantCulture, "Set{0}", propertyName)).FirstOrDefault();

            Type type;
            if (getMethod != null) {
                type = getMethod.ReturnType;
            } else if (setMethod != null) {
                type = typeof(object);
            } else {
                return null;
            }


            var retval = new PropertyDefinition {
                PropertyName = String.Format(CultureInfo.InvariantCulture, "{0}.{1}", declaringTypeInfo.Name, propertyName),
                PropertyTypeDefinition = TypeDefinition.GetTypeDefinition(type),
                PropertyInfo = null,
                OwnerTypeDefinition = TypeDefinition.GetTypeDefinition(fieldInfo.DeclaringType),
                IsAttached = true,
                IsReadOnly = setMethod == null,
                DependencyProperty = (DependencyProperty)fieldInfo.GetValue(null)
            };

            retval.IsHidden = GetHiddenState(retval);

            TrySetDefaultValue(retval);

            return retval;
        }

        /// <summary>
        /// A definition is hidden when it is an indexer, when its owner is
        /// System.MarshalByRefObject, when it is ResourceDictionary's Size, or when a
        /// dependency-object owner has a property typed RoutedEvent or CoreDispatcher or a subtype
        /// of them.
        /// </summary>
        private static bool GetHiddenState(PropertyDefinition propertyDefinition) {
            string ownerTypeFullName = propertyDefinition.OwnerTypeDefinition.TypeFullName;
            string propertyTypeFullName = propertyDefinition.PropertyTypeDefinition.TypeFullName;
            string propertyName = propertyDefinition.PropertyName;
            // filter out indexers
			if (propertyDefinition.PropertyInfo != null && propertyDefinition.PropertyInfo.GetIndexParameters().Length > 0) {
                // Indexers need index arguments, which GetValue never passes; attached definitions
                // have no PropertyInfo and skip this test.
                return true;
            }
            if (ownerTypeFullName == "System.MarshalByRefObject") {
                return true;
            }
            if (ownerTypeFullName == "Windows.UI.Xaml.ResourceDictionary") {
                if (propertyName == "Size") {
                    return true;
                }
            }
            // filter out properties that do not make sense
            bool isDependencyObject = propertyDefinition.OwnerTypeDefinition.IsDependencyObject;
            // Owners that are not dependency objects are never hidden because of their property
            // type.
            if (isDependencyObject) {
                TypeDefinition propertyType = propertyDefinition.PropertyTypeDefinition;
                return typeof(RoutedEvent).IsAssignableFrom(propertyType) ||
                    typeof(CoreDispatcher).IsAssignableFrom(propertyType);
            }

            return false;
        }

        private static void TrySetDefaultValue(PropertyDefinition propertyDefinition) {
            // Any exception in here is swallowed, leaving the definition without a default value.
            if (propertyDefinition.DependencyProperty != null) {
                try {
                    // GetMetadata might throw for attached dependency properties if the attached property
                    // is not used in the specified type, so no default value is determined for them
                    if (propertyDefinition.IsAttached) {
                        return;
                    }

                    // The default comes from the metadata registered for FrameworkElement, not
                    // from the property's actual owner type.
                    Type ownerType = typeof(FrameworkElement);
                    PropertyMetadata metadata = propertyDefinition.DependencyProperty.GetMetadata(ownerType);
                    var defaultValueObject = metadata.DefaultValue;
                    // A null default leaves DefaultValue, HasDefaultValue and DefaultValueString
                    // all unset.
                    if (defaultValueObject != null) {
                        propertyDefinition.DefaultValue = defaultValueObject;
					    string defaultValueString;
					    // DefaultValue is kept even when conversion fails, but HasDefaultValue
					    // only becomes true once a string form exists.
					    if (FirstFloor.XamlSpy.ComponentModel.Converters.TryConvertToString(defaultValueObject, out defaultValueString)) {
                            propertyDefinition.HasDefaultValue = true;
							propertyDefinition.DefaultValueString = defaultValueString;
						}
                    }
                } catch (System.Exception)
                {
                }
            }
        }

        public bool IsOwnerSupported(object o) {
            if (o == null) {
                throw new ArgumentNullException("o");
            }
            return true;
        }

        private void ExcludeType(System.Type type) {
        }
    }

    /// <summary>
    /// Because only names are compared, an attached "Grid.Row" and a CLR "Row" are different, while
    /// two CLR properties with the same name on different owners are equal.
    /// </summary>
    public class PropertyNameComparer : System.Collections.Generic.EqualityComparer<PropertyDefinition> {
        #region EqualityComparer<PropertyDefinition> Members

        public override bool Equals(PropertyDefinition x, PropertyDefinition y) {
            // Two nulls are equal, and a null is never equal to a non-null definition.
            if (x == null && y == null) {
                return true;
            }
            if (x == null || y == null) {
                return false;
            }
            return (x.PropertyName == y.PropertyName);
        }

        /// <summary>
        /// Hashes the same PropertyName that Equals compares, so equal definitions share a hash; a
        /// null argument throws.
        /// </summary>
        public override int GetHashCode(PropertyDefinition obj) {
            if (obj == null) {
                throw new ArgumentNullException("obj");
            }
            return obj.PropertyName.GetHashCode();
        }

        #endregion
    }
}
