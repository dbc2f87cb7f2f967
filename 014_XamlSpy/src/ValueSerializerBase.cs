/*
 * Base reader for an object's property values. Most members throw NotSupportedException unless
 * overridden, and GetPropertyValues forwards to GetProperties. Protected helpers turn a value into
 * a PropertyValue holding text, a XAML type name or a nested ObjectInfo, and build dotted child
 * identifiers. Others convert text back to typed values through CollectionValueLookup converters,
 * and write and read the bracketed "[index]" and "[key]" member names that GetMemberValue
 * resolves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using FirstFloor.XamlSpy;

abstract class ValueSerializerBase : IPropertyValueReader
{
    protected ValueSerializerBase()
    {
    }

    #region IPropertyValueReader interface.

    /// <summary>
    /// Null means this serializer gives no text form.
    /// </summary>
    public virtual string GetValueText(object obj)
    {
        return null;
    }

    public virtual void SetValueText(object obj, string name)
    {
        throw new NotSupportedException();
    }

    public virtual void ApplyValue(object obj, string names)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// The object's own properties; the attached ones only matter to serializers that list them.
    /// </summary>
    public virtual IEnumerable<PropertyValue> GetPropertyValues(ObjectIdentifier id, object value, bool providerOnly)
    {
        return GetProperties(value, id);
    }

    public virtual IEnumerable<PropertyValue> GetProperties(object value, ObjectIdentifier id)
    {
        throw new NotSupportedException();
    }

    public virtual void SetPropertyValue(object obj, string propertyName, string value)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Reads a member by the name it was listed under: "[3]" is the fourth item, "[Key]" the
    /// resource with that key.
    /// </summary>
    public virtual object GetMemberValue(object obj, string member)
    {
        int index;
        string key;
        // The integer form is tried first, so "[3]" is an index while "[Title]" falls through to a
        // resource key. ElementAt throws when the index is out of range.
        if (TryParseBracketedInt(member, out index))
        {
            return BindingPropertyReader.GetItems(obj).ElementAt(index);
        }
        if (TryUnbracket(member, out key))
        {
            return ResourceResolver.GetResources(obj)[key];
        }
        throw new NotSupportedException();
    }

    #endregion IPropertyValueReader interface.
    #region Protected interface.

    /// <summary>
    /// Null gives false with no result. A value with a text form yields that text, unless
    /// showComplex is false and the text equals compareValue, which gives false. A UIElement in a
    /// presentation source is shown by XAML type name. Other dependency objects become an
    /// ObjectInfo with a child id, and anything else goes through BuildObjectInfo.
    /// </summary>
    protected static bool TryBuildPropertyValue(ObjectIdentifier id, string path, object value, string compareValue, bool showComplex, out PropertyValue result)
    {
        result = null;

        if (value == null)
        {
            return false;
        }


        result = new PropertyValue()
        {
            PropertyName = path,
        };


        string simpleText;

        if (CollectionValueLookup.TryConvertToString(value, out simpleText))
        {
            if (!showComplex && simpleText == compareValue)
            {
                result = null;
                return false;
            }
            result.Value = simpleText;
            return true;
        }


        var dependencyObject = value as DependencyObject;
        if (dependencyObject != null)
        {
            if (dependencyObject is UIElement && ElementHelper.HasPresentationSource(dependencyObject))
            {
                TypeMetadata typeMetadata = TypeMetadata.GetOrCreate(value.GetType());
                result.Value = typeMetadata.GetXamlTypeName();
            }
            else
            {
                var objectInfo = XamlInfoExtensions.ToObjectInfo(dependencyObject);

                objectInfo.Id = BuildChildIdentifier(id, path);

                result.Value = objectInfo;
            }

            return true;
        }

        result.Value = BuildObjectInfo(value.GetType(), id, path);

        return true;
    }

    /// <summary>
    /// PropertyPath "Style" with path "Setters" gives "Style.Setters". A null or empty PropertyPath
    /// gives just "Setters". DependencyId is copied unchanged.
    /// </summary>
    protected static ObjectIdentifier BuildChildIdentifier(ObjectIdentifier id, string path)
    {
        var result = new ObjectIdentifier()
        {
            DependencyId = id.DependencyId,
        };
        if (string.IsNullOrEmpty(id.PropertyPath))
        {
            result.PropertyPath = path;
        }
        else
        {
            result.PropertyPath = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", id.PropertyPath, path);
        }
        return result;
    }

    /// <summary>
    /// Dependency object types, and names that start with "clr-namespace:" or "UnknownObject ", are
    /// shown by the C# name of the CLR type instead.
    /// </summary>
    protected static ObjectInfo BuildObjectInfo(Type type, ObjectIdentifier id, string path)
    {
        var typeMetadata = TypeMetadata.GetOrCreate(type);
        var typeName = typeMetadata.GetXamlTypeName();
        if (typeMetadata.IsDependencyObject() || typeName.StartsWith("clr-namespace:") || typeName.StartsWith("UnknownObject "))
        {
            typeName = TypeMemberCollector.GetCSharpName(typeMetadata.GetClrType());
        }
        return new ObjectInfo()
        {
            Id = BuildChildIdentifier(id, path),
            TypeId = typeMetadata.GetId(),
            TypeName = typeName,
        };
    }

    /// <summary>
    /// "(null)" always yields null, and for types where IsNullable() holds an empty string does too; those
    /// types convert against GetNullableUnderlyingType() rather than GetClrType().
    /// </summary>
    protected static object ConvertValue(TypeMetadata typeMetadata, string text)
    {
        if (text == "(null)" || typeMetadata.IsNullable() && string.IsNullOrEmpty(text))
        {
            return null;
        }
        object res;

        var targetType = typeMetadata.GetClrType();
        if (typeMetadata.IsNullable())
        {
            targetType = typeMetadata.GetNullableUnderlyingType();
        }
        // Object targets keep the raw text without using a converter.
        if (targetType == typeof(object))
        {
            return text;
        }
        // Throws ArgumentException when no converter exists for the type or the converter reports
        // failure; exceptions thrown by the converter itself pass through.
        StandardValueSet converter;
        if (!CollectionValueLookup.TryGetConverter(targetType, out converter))
        {
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "No type converter available for {0}.", typeMetadata.GetXamlTypeName()));
        }
        if (!converter.TryConvertFromString(text, out res))
        {
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Failed to convert value '{0}', type '{1}'.", text, typeMetadata.GetXamlTypeName()));
        }
        return res;
    }

    protected static string FormatString(string key)
    {
        // Bracketed, the form TryUnbracket reads back; key "Title" gives "[Title]".
        return string.Format(CultureInfo.InvariantCulture, "[{0}]", key);
    }

    /// <summary>
    /// Uses the same bracketed form, so index 3 gives "[3]", which TryParseBracketedInt reads back.
    /// </summary>
    protected static string FormatInt(int index)
    {
        return string.Format(CultureInfo.InvariantCulture, "[{0}]", index);
    }

    /// <summary>
    /// Needs at least two characters: "[]" yields an empty key, "[" alone fails, and null text
    /// throws.
    /// </summary>
    protected static bool TryUnbracket(string text, out string key)
    {
        if (text == null) throw new ArgumentNullException("text");

        int length = text.Length;
        if (length > 1 && text[0] == '[' && text[length - 1] == ']')
        {
            key = text.Substring(1, length - 2);
            return true;
        }

        key = null;
        return false;
    }

    /// <summary>
    /// index is -1 when the text is not bracketed. Bracketed text that is not an integer makes
    /// int.TryParse set index to 0 and return false. Surrounding whitespace and a sign are
    /// accepted, so "[ -2 ]" gives -2.
    /// </summary>
    protected static bool TryParseBracketedInt(string text, out int index)
    {
        string key;
        if (TryUnbracket(text, out key))
        {
            return int.TryParse(key, NumberStyles.Integer, CultureInfo.InvariantCulture, out index);
        }
        index = -1;
        return false;
    }


    #endregion Protected interface.
}
