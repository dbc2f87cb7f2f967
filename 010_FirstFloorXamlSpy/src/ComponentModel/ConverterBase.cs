/*
 * Gives typed converters between T and strings a shared base behind IConverter. The untyped
 * TryConvert methods check their input, then call the typed FromString and ToString, which throw
 * NotSupportedException unless a subclass overrides them. The reflection helpers work on
 * properties of exactly type T declared on a given type, so a converter can list named values, map
 * a value back to its name, or read a value by name.
 */
using System;
using System.Linq;
using System.Reflection;

namespace FirstFloor.XamlSpy.ComponentModel
{
    /// <summary>
    /// Provides a base implementation for property converters.
    /// </summary>
    internal abstract class ConverterBase<T> : IConverter
    {
        public virtual string[] StandardValues
        {
            get { return null; }
        }

        public virtual bool StandardValuesExclusive
        {
            get { return false; }
        }

        public virtual bool CanConvertToString
        {
            get { return true; }
        }

        public virtual bool CanConvertFromString
        {
            get { return true; }
        }

        public virtual T FromString(string value)
        {
            throw new NotSupportedException();
        }

        public virtual string ToString(T value)
        {
            throw new NotSupportedException();
        }

        public bool TryConvertToString(object value, out string result)
        {
            result = null;

            // A null value never passes the is-check, so null yields false with result null, as
            // does a value of another type.
            if (value is T)
            {
                result = this.ToString((T)value);
                return true;
            }

            return false;
        }

        public bool TryConvertFromString(string value, out object result)
        {
            result = default(T);

            // Only a null string fails; any other string, even an empty one, goes to FromString.
            if (value != null)
            {
                result = this.FromString(value);
                return true;
            }

            return false;
        }

        protected string[] GetStaticPropertyNames(Type type, bool includeNull)
        {
            // Matches the property type exactly, so properties of a derived type, or inherited
            // from a base type, are not listed.
            var values = type.GetTypeInfo().DeclaredProperties.Where(property => property.PropertyType == typeof(T)).Select(property => property.Name).ToArray();
            if (includeNull)
            {
                // Grows the array by one and puts the "(null)" entry last, e.g. two names become
                // three.
                Array.Resize(ref values, values.Length + 1);
                values[values.Length - 1] = "(null)";
            }
            return values;
        }

        protected string GetStaticPropertyName(Type type, T value)
        {
            // Compares each value with object.Equals and returns the first matching name, or null
            // when none matches.
            return type.GetTypeInfo().DeclaredProperties.Where(property => property.PropertyType == typeof(T) && Equals(property.GetValue(null, null), value)).Select(property => property.Name).FirstOrDefault();
        }

        protected T GetStaticPropertyValue(Type type, string propertyName)
        {
            var property = type.GetTypeInfo().GetDeclaredProperty(propertyName);
            // A missing property, or one of another type, gives default(T) rather than an error.
            if (property != null && property.PropertyType == typeof(T))
            {
                return (T)property.GetValue(null, null);
            }

            return default(T);
        }
    }
}
