/*
 * Maps runtime types to IConverter instances that turn values into display strings and parse
 * strings back. A static table is filled once with converters for primitives and common XAML value
 * types. TryGetConverter extends the table on demand with an EnumConverter for enum types or a
 * DependencyObjectConverter, and it caches every lookup result, misses included.
 * TryConvertToString and TryConvertFromString both walk from a type up through its base types and
 * use the first converter that applies, so a type without its own entry borrows the nearest
 * ancestor's.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace FirstFloor.XamlSpy.ComponentModel
{
    static class Converters
    {
        public const string NullValue = "(null)";

        /// <summary>
        /// Shared by every call and growing at run time; a null value records that a type has no
        /// converter.
        /// </summary>
        static Dictionary<Type, IConverter> converters = new Dictionary<Type, IConverter>();

        static Converters()
        {
            RegisterConverter(typeof(bool), new BooleanConverter());
            RegisterConverter(typeof(byte), new ByteConverter());
            RegisterConverter(typeof(Windows.UI.Color), new ColorConverter());
            RegisterConverter(typeof(Windows.UI.Xaml.CornerRadius), new CornerRadiusConverter());
            RegisterConverter(typeof(DateTime), new DateTimeConverter());
            RegisterConverter(typeof(decimal), new DecimalConverter());
            RegisterConverter(typeof(Windows.UI.Xaml.Media.DoubleCollection), new DoubleCollectionConverter());
            RegisterConverter(typeof(double), new DoubleConverter());
            RegisterConverter(typeof(Windows.UI.Xaml.Duration), new DurationConverter());
            RegisterConverter(typeof(Windows.UI.Xaml.Media.FontFamily), new FontFamilyConverter());
            RegisterConverter(typeof(Windows.UI.Text.FontWeight), new FontWeightConverter());
            RegisterConverter(typeof(Windows.UI.Xaml.GridLength), new GridLengthConverter());
            RegisterConverter(typeof(short), new Int16Converter());
            RegisterConverter(typeof(int), new Int32Converter());
            RegisterConverter(typeof(long), new Int64Converter());
            RegisterConverter(typeof(Windows.UI.Xaml.Media.Media3D.Matrix3D), new Matrix3DConverter());
            RegisterConverter(typeof(Windows.UI.Xaml.Media.Matrix), new MatrixConverter());
            RegisterConverter(typeof(Windows.UI.Xaml.Media.PointCollection), new PointCollectionConverter());
            RegisterConverter(typeof(Windows.Foundation.Point), new PointConverter());
            RegisterConverter(typeof(Windows.Foundation.Rect), new RectConverter());
            RegisterConverter(typeof(Windows.UI.Xaml.Media.Animation.RepeatBehavior), new RepeatBehaviorConverter());
            RegisterConverter(typeof(sbyte), new SByteConverter());
            RegisterConverter(typeof(float), new SingleConverter());
            RegisterConverter(typeof(Windows.Foundation.Size), new SizeConverter());
            RegisterConverter(typeof(string), new StringConverter());
            RegisterConverter(typeof(Windows.UI.Xaml.Thickness), new ThicknessConverter());
            RegisterConverter(typeof(TimeSpan), new TimeSpanConverter());
            RegisterConverter(typeof(Type), new TypeTypeConverter());
            RegisterConverter(typeof(ushort), new UInt16Converter());
            RegisterConverter(typeof(uint), new UInt32Converter());
            RegisterConverter(typeof(ulong), new UInt64Converter());
            RegisterConverter(typeof(Uri), new UriConverter());
            RegisterConverter(typeof(Windows.UI.Xaml.Media.Animation.TransitionCollection), new TransitionCollectionConverter());
        }

        /// <summary>
        /// Uses the indexer, so registering a type a second time replaces the earlier converter
        /// instead of throwing, and a null converter is stored as is.
        /// </summary>
        public static void RegisterConverter(Type type, IConverter converter)
        {
            converters[type] = converter;
        }

        public static bool TryGetConverter(Type type, out IConverter converter)
        {
            // A hit returns the cached entry even when it is null, so a type already found to have
            // no converter is not searched again.
            if (!converters.TryGetValue(type, out converter))
            {                
                if (type.GetTypeInfo().IsEnum)
                {
                    converter = new EnumConverter(type);
                }
                else
                {
                    // Returns null for UIElement types, for non-DependencyObject types and for
                    // types with no instantiable candidates; that null is cached by the next step.
                    converter = DependencyObjectConverter.GetConverter(type);
                }

                RegisterConverter(type, converter);
            }

            // False both for a cached miss and for a fresh one.
            return converter != null;
        }

        public static bool TryConvertToString(object value, out string result)
        {
            result = null;
            // Null counts as a successful conversion with a null result.
            if (value == null)
            {
                return true;
            }

            // Example: for an enum value the first step hits the enum type itself and gets an
            // EnumConverter. For a type with no entry, the loop moves on to its base type and
            // caches a null entry for each type that yields nothing. Converters that report
            // CanConvertToString as false, such as DependencyObjectConverter, are skipped without
            // ending the search.
            for (Type type = value.GetType(); type != null; type = type.GetTypeInfo().BaseType)
            {
                IConverter converter;
                if (TryGetConverter(type, out converter) && converter.CanConvertToString)
                {
                    // The first usable converter decides the outcome; a failure here is returned
                    // without trying further base types.
                    return converter.TryConvertToString(value, out result);
                }
            }

            return false;
        }

        public static bool TryConvertFromString<T>(string value, out T result)
        {
            // Unlike the to-string walk, this loop does not check CanConvertFromString: each
            // converter found is asked to parse, and a false answer moves the search on to the
            // next base type.
            for (Type type = typeof(T); type != null; type = type.GetTypeInfo().BaseType)
            {
                IConverter converter;
                object temp;
                if (TryGetConverter(type, out converter) && converter.TryConvertFromString(value, out temp))
                {
                    // The cast assumes the converter produced a value assignable to T.
                    result = (T)temp;
                    return true;
                }
            }

            result = default(T);
            return false;
        }
    }
}
