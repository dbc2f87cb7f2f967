using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

/// <summary>
/// Finds the converter between values of a type and their text: the agent's own converters first,
/// then the type's TypeConverter when it reads text.
/// </summary>
internal static class CollectionValueLookup
{
    private static readonly Dictionary<Type, StandardValueSet> converters = new Dictionary<Type, StandardValueSet>
    {
        { typeof(decimal), new DecimalConverter() },
        { typeof(float), new FloatValueConverter() },
        { typeof(FontFamily), new FontFamilyConverter() },
        { typeof(Type), new TypeNameConverter() },
        { typeof(Duration), new DurationConverter() },
        { typeof(TimeSpan), new TimeSpanConverter() },
        { typeof(Guid), new GuidConverter() },
    };

    public static bool TryGetConverter(Type type, out StandardValueSet converter)
    {
        lock (converters)
        {
            if (!converters.TryGetValue(type, out converter))
            {
                TypeConverter typeConverter = TypeDescriptor.GetConverter(type);
                converter = typeConverter.CanConvertFrom(typeof(string)) && typeConverter.CanConvertTo(typeof(string)) ? new TypeConverterValueSet(typeConverter) : null;
                converters.Add(type, converter);
            }
        }
        return converter != null;
    }

    /// <summary>
    /// The text of a value whose type has a converter; false for other values.
    /// </summary>
    public static bool TryConvertToString(object value, out string text)
    {
        StandardValueSet converter;
        text = null;
        return value != null && TryGetConverter(value.GetType(), out converter) && converter.TryConvertToString(value, out text);
    }
}

/// <summary>
/// Converts through a TypeConverter in the invariant culture; its standard values are the list.
/// </summary>
internal sealed class TypeConverterValueSet : ValueConverter<object>
{
    private readonly TypeConverter converter;

    public TypeConverterValueSet(TypeConverter converter)
    {
        this.converter = converter;
    }

    public override string[] HandledTypeNames
    {
        get
        {
            if (!converter.GetStandardValuesSupported())
            {
                return null;
            }
            var values = new List<string>();
            foreach (object value in converter.GetStandardValues())
            {
                values.Add(converter.ConvertToInvariantString(value));
            }
            return values.ToArray();
        }
    }

    public override bool SupportsStandardValuesSet
    {
        get { return converter.GetStandardValuesSupported() && converter.GetStandardValuesExclusive(); }
    }

    public override object ConvertFromString(string text)
    {
        return converter.ConvertFromInvariantString(text);
    }

    public override string ConvertToString(object value)
    {
        return converter.ConvertToInvariantString(value);
    }
}
