/*
 * Shared base for property adapters. Subclasses supply reading, writing and listing of non-default
 * values, while clear and remove throw NotSupportedException by default and no content property is
 * reported. Its static helpers turn live values into PropertyValue entries and build
 * backslash-joined property paths. They also deserialize strings through the converter registry,
 * and build and parse the bracketed member keys that collection-style adapters use as property
 * names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls.Primitives;
using System.Globalization;

namespace FirstFloor.XamlSpy.ComponentModel
{
    internal abstract class PropertyAdapterBase : IPropertyAdapter
    {
        /// <summary>
        /// Cap on how many members an adapter lists, as used by CollectionPropertyAdapter.
        /// </summary>
        protected const int MaxMemberCount = 101;

        public abstract IEnumerable<PropertyValue> GetNonDefaultPropertyValues(ObjectIdentifier ownerId, object o, bool includeAttached);
        public abstract object GetPropertyValue(object o, string propertyName);
        public abstract void SetPropertyValue(object o, string propertyName, string value);

        public virtual string GetContentPropertyName(object o)
        {
            return null;
        }

        public virtual void ClearPropertyValue(object o, string propertyName)
        {
            throw new NotSupportedException();
        }

        public virtual void RemoveProperty(object o, string propertyName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns false for null, and for convertible values whose text equals defaultValue unless
        /// forceGetValue is set. For example, false with defaultValue "False" is skipped. Every
        /// other value returns true with result filled.
        /// </summary>
        protected static bool TryCreateNonDefaultPropertyValue(ObjectIdentifier ownerId,
            string propertyName, object actualValue, string defaultValue, bool forceGetValue, out PropertyValue result)
        {
            result = null;
            if (actualValue == null)
                return false;

            result = new PropertyValue() {PropertyName = propertyName};
            string s;
            if (Converters.TryConvertToString(actualValue, out s))
            {
                if (forceGetValue || (s != defaultValue))
                {
                    result.Value = s;
                    return true;
                }
                result = null;
                return false;
            }

            // A non-convertible UIElement for which IsAlive returns true is reported only by its
            // full type name. Other dependency objects get an info object whose id carries the
            // property path.
            var dependencyObject = actualValue as DependencyObject;
            if (dependencyObject != null)
            {
                var uiElement = actualValue as UIElement;
                if (uiElement != null && uiElement.IsAlive())
                {
                    var def = TypeDefinition.GetTypeDefinition(actualValue.GetType());
                    result.Value = def.TypeFullName;
                }
                else
                {
                    var vobject = dependencyObject.CreateInfo();
                    vobject.Id = CreateObjectId(ownerId, propertyName);
                    result.Value = vobject;
                }
                return true;
            }

            // Any other object is described by type and a path id, not by its contents.
            result.Value = CreateObjectInfo(actualValue.GetType(), ownerId, propertyName);
            return true;
        }

        protected static ObjectIdentifier CreateObjectId(ObjectIdentifier ownerId, string propertyName)
        {
            // The DependencyId comes from the owner. Owner path "Style" plus "Setters" gives
            // "Style\Setters", and an empty owner path gives just "Setters".
            var id = new ObjectIdentifier() { DependencyId = ownerId.DependencyId };
            if (string.IsNullOrEmpty(ownerId.PropertyPath))
                id.PropertyPath = propertyName;
            else
                id.PropertyPath = string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", ownerId.PropertyPath, propertyName);
            return id;
        }

        protected static ObjectInfo CreateObjectInfo(Type type, ObjectIdentifier ownerId, string propertyName)
        {
            var def = TypeDefinition.GetTypeDefinition(type);
            var typeName = def.TypeFullName;
            // Dependency-object types and framework types are named with DisplayName instead of
            // the full type name.
            if (def.IsDependencyObject || typeName.StartsWith("Windows.UI.") || typeName.StartsWith("System.Windows."))
                typeName = def.Type.DisplayName();
            return new ObjectInfo()
            {
                Id = CreateObjectId(ownerId, propertyName),
                TypeId = def.TypeId,
                TypeName = typeName,
            };
        }

        protected static object Deserialize(TypeDefinition typeDef, string value)
        {
            // "(null)" always yields null, while an empty string yields null only for nullable
            // types.
            if (value == "(null)" || typeDef.IsNullable && string.IsNullOrEmpty(value))
                return null;
            object instance;
            var type = typeDef.Type;
            // A nullable type is unwrapped so the converter is looked up for its underlying type.
            // Targets typed as object receive the raw string.
            if (typeDef.IsNullable)
                type = typeDef.UnderlyingNullableType;
            if (type == typeof(object))
                return value;
            IConverter converter;
            if (!Converters.TryGetConverter(type, out converter))
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "No type converter found for '{0}'", typeDef.TypeFullName));
            if (!converter.TryConvertFromString(value, out instance))
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not convert '{0}' to type {1}", value, typeDef.TypeFullName));
            return instance;
        }

        protected static string CreateMemberKey(string propertyName)
        {
            return string.Format(CultureInfo.InvariantCulture, "[{0}]", propertyName);
        }

        protected static string CreateMemberKey(int index)
        {
            return string.Format(CultureInfo.InvariantCulture, "[{0}]", index);
        }

        protected static bool TryParseMemberKey(string value, out string key)
        {
            if (value == null) 
                throw new ArgumentNullException("value");

            int l = value.Length;
            // The value needs at least two characters and enclosing brackets: "[3]" gives "3",
            // "[]" gives an empty key, and "3" fails.
            if (l >= 2 && value[0] == '[' && value[l-1] == ']')
            {
                key = value.Substring(1, l - 2);
                return true;
            }

            key = null;
            return false;
        }

        protected static bool TryParseIndexMember(string value, out int index)
        {
            string key;
            if (TryParseMemberKey(value, out key))
                return int.TryParse(key, NumberStyles.Integer, CultureInfo.InvariantCulture, out index);
            index = -1;
            return false;
        }
    }
}
