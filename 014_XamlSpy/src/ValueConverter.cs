/*
 * Base for typed converters to and from text, implementing StandardValueSet. Subclasses override
 * ConvertFromString and ConvertToString, and the object-typed Try methods type-check and delegate
 * to them. Reflection helpers list and look up the public static properties or fields of a type
 * that hold T, for use as named values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

abstract class ValueConverter<T> : StandardValueSet
{
    protected ValueConverter() { }

    #region StandardValueSet interface.

    public virtual string[] HandledTypeNames { get { return null; } }

    public virtual bool SupportsStandardValuesSet
    {
        get { return false; }
    }

    public virtual bool CanConvertFrom
    {
        get { return true; }
    }

    public virtual bool CanConvertTo
    {
        get { return true; }
    }

    /// <summary>
    /// The settings of a value as name/value pairs; none by default.
    /// </summary>
    public virtual IEnumerable<KeyValuePair<string, string>> GetDetails(T value) { return Enumerable.Empty<KeyValuePair<string, string>>(); }

    /// <summary>
    /// Both throw unless overridden, and the Try methods let those exceptions pass through.
    /// </summary>
    public virtual T ConvertFromString(string text) { throw new NotSupportedException(); }
    public virtual string ConvertToString(T value) { throw new NotSupportedException(); }

    /// <summary>
    /// Returns false without converting when value is not a T; a null value is never a T, so it
    /// gives false.
    /// </summary>
    public bool TryConvertToString(object value, out string text)
    {
        text = null;
        if (value is T)
        {
            text = ConvertToString((T)value);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only null text gives false. Any other text is passed on, so a parse failure surfaces as an
    /// exception rather than false.
    /// </summary>
    public bool TryConvertFromString(string text, out object value)
    {
        value = default(T);
        if (text != null)
        {
            value = ConvertFromString(text);
            return true;
        }

        return false;
    }


    /// <summary>
    /// Collects public properties with a static getter whose type is exactly T, or any type when T
    /// is object. With nullAllowed, "(null)" is appended, so two matches give three names.
    /// </summary>
    protected string[] GetStaticPropertyNames(Type enumType, bool nullAllowed)
    {
        var result = enumType.GetProperties().Select(e => new { e, m = e.GetGetMethod() }).Where(e => e.m != null && e.m.IsStatic && (e.e.PropertyType == typeof(T) || typeof(T) == typeof(object))).Select(e => e.e.Name).ToArray();

        if (nullAllowed)
        {
            Array.Resize(ref result, result.Length + 1);
            result[result.Length - 1] = "(null)";
        }

        return result;
    }

    /// <summary>
    /// Calls each public property's getter with no instance and returns the first name whose value
    /// Equals value, or null if none matches.
    /// </summary>
    protected string FindStaticPropertyName(Type enumType, T value)
    {
        return enumType.GetProperties().Where(e => e.GetValue(null, null).Equals(value)).Select(e => e.Name).FirstOrDefault();
    }

    protected string[] GetStaticFieldNames(Type enumType, bool nullAllowed)
    {
        var result = enumType.GetFields().Where(e => e.IsStatic && (e.FieldType == typeof(T) || typeof(T) == typeof(object))).Select(e => e.Name).ToArray();

        if (nullAllowed)
        {
            Array.Resize(ref result, result.Length + 1);
            result[result.Length - 1] = "(null)";
        }

        return result;
    }

    protected string FindStaticFieldName(Type enumType, T value)
    {
        return enumType.GetFields().Where(e => e.GetValue(null).Equals(value)).Select(e => e.Name).FirstOrDefault();
    }

    /// <summary>
    /// Returns default(T) when no public property has that case-sensitive name or its type is not
    /// T.
    /// </summary>
    protected T GetPropertyValue(Type enumType, string text)
    {
        var propertyInfo = enumType.GetProperty(text);
        if (propertyInfo != null)
        {
            if (propertyInfo.PropertyType == typeof(T) || typeof(T) == typeof(object))
            {
                return (T)propertyInfo.GetValue(null, null);
            }
        }
        return default(T);
    }

    /// <summary>
    /// Same rule for public fields: a missing name or another field type gives default(T).
    /// </summary>
    protected T GetFieldValue(Type enumType, string text)
    {
        var fieldInfo = enumType.GetField(text);
        if (fieldInfo != null)
        {
            if (fieldInfo.FieldType == typeof(T) || typeof(T) == typeof(object))
            {
                return (T)fieldInfo.GetValue(null);
            }
        }
        return default(T);
    }

    #endregion StandardValueSet interface.
}
