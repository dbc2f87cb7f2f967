/*
 * Converts values to strings and back by looking up an IConverter for the value's type. Converters
 * for primitives and Windows types are registered at construction. Any other type is resolved on
 * first use by walking its base types, falling back to enum and dependency object converters, and
 * the outcome is cached under the requested type. The Try methods report failure through their
 * return value, while ConvertToString and ConvertFromString throw NotSupportedException instead.
 */
using System;
using System.Collections.Generic;
using SWIC = System.Windows.Input.Cursor;
using SW = System.Windows;
using SWM = System.Windows.Media;
using SWMA = System.Windows.Media.Animation;

using FirstFloor.XamlSpy.Converters;
using FirstFloor.XamlSpy.Converters.Windows;

namespace FirstFloor.XamlSpy.Services
{
  /// <summary>
  /// Provides methods for converting strings to and from .NET types.
  /// </summary>
  internal class ConverterService : IService
  {
    public const string NullValue = "{x:Null}";

    /// <summary>
    /// Cache keyed by exact type; a key may map to null, recording that no converter was found for
    /// that type.
    /// </summary>
    private Dictionary<Type, IConverter> converters = new Dictionary<Type, IConverter>();

    public ConverterService()
    {
      this.RegisterConverter(typeof(bool), new BooleanConverter());
      this.RegisterConverter(typeof(byte), new ByteConverter());
      this.RegisterConverter(typeof(DateTime), new DateTimeConverter());
      this.RegisterConverter(typeof(decimal), new DecimalConverter());
      this.RegisterConverter(typeof(double), new DoubleConverter());
      this.RegisterConverter(typeof(Guid), new GuidConverter());
      this.RegisterConverter(typeof(short), new Int16Converter());
      this.RegisterConverter(typeof(int), new Int32Converter());
      this.RegisterConverter(typeof(long), new Int64Converter());
      this.RegisterConverter(typeof(sbyte), new SByteConverter());
      this.RegisterConverter(typeof(float), new SingleConverter());
      this.RegisterConverter(typeof(string), new StringConverter());
      this.RegisterConverter(typeof(TimeSpan), new TimeSpanConverter());
      this.RegisterConverter(typeof(Type), new TypeClassConverter());
      this.RegisterConverter(typeof(ushort), new UInt16Converter());
      this.RegisterConverter(typeof(uint), new UInt32Converter());
      this.RegisterConverter(typeof(ulong), new UInt64Converter());
      this.RegisterConverter(typeof(Uri), new UriConverter());
      // System.Windows, System.Windows.Media, System.Windows.Media.Animation
      this.RegisterConverter(typeof(SWM.Color), new ColorConverter());
      this.RegisterConverter(typeof(SW.CornerRadius), new CornerRadiusConverter());
      this.RegisterConverter(typeof(SWM.DoubleCollection), new DoubleCollectionConverter());
      this.RegisterConverter(typeof(SW.Duration), new DurationConverter());
      this.RegisterConverter(typeof(SWM.FontFamily), new FontFamilyConverter());
      this.RegisterConverter(typeof(SW.FontWeight), new FontWeightConverter());
      this.RegisterConverter(typeof(SW.GridLength), new GridLengthConverter());
      this.RegisterConverter(typeof(SWM.Matrix), new MatrixConverter());
      this.RegisterConverter(typeof(SWM.Media3D.Matrix3D), new Matrix3DConverter());
      this.RegisterConverter(typeof(SW.Point), new PointConverter());
      this.RegisterConverter(typeof(SWM.PointCollection), new PointCollectionConverter());
      this.RegisterConverter(typeof(SW.Rect), new RectConverter());
      this.RegisterConverter(typeof(SWMA.RepeatBehavior), new RepeatBehaviorConverter());
      this.RegisterConverter(typeof(SW.Size), new SizeConverter());
      this.RegisterConverter(typeof(SW.Thickness), new ThicknessConverter());
      this.RegisterConverter(typeof(SWIC), new CursorConverter());
      this.RegisterConverter(typeof(SW.FontStretch), new FontStretchConverter());
      this.RegisterConverter(typeof(SW.FontStyle), new FontStyleConverter());
      this.RegisterConverter(typeof(SW.TextDecorationCollection), new TextDecorationCollectionConverter());
      this.RegisterConverter(typeof(SW.Markup.XmlLanguage), new XmlLanguageConverter());
    }

    /// <summary>
    /// Searches the type and then each base type, stopping at the first non-null converter; it
    /// returns null when the chain runs out without one.
    /// </summary>
    private IConverter GetConverter(Type type)
    {
      IConverter converter = null;
      for (; type != null; type = type.GetBaseType())
      {
        if (!this.converters.TryGetValue(type, out converter))
        {
          // Enum types get a new EnumConverter bound to that specific enum rather than a shared
          // registration.
          if (type.IsEnum)
          {
            converter = new EnumConverter(type);
          }
          else
          {
            // IEasingFunction is swapped for EasingFunctionBase before the lookup, and because the
            // loop variable is reassigned, the search then continues from EasingFunctionBase's
            // base type.
            if (type == typeof(SWMA.IEasingFunction))
            {
              type = typeof(SWMA.EasingFunctionBase);
            }
            converter = DependencyObjectConverter.GetConverter(type);
          }
        }

        if (converter != null)
        {
          break;
        }
      }

      return converter;
    }

    public void RegisterConverter(Type type, IConverter converter)
    {
      // Registration overwrites an existing entry, so a later call replaces a built-in converter
      // for the same type.
      this.converters[type] = converter;
    }

    public bool TryGetConverter(Type type, out IConverter converter)
    {
      // Nullable value types are looked up by their underlying type, e.g. int? resolves to the
      // Int32Converter.
      Type underlyingType = Nullable.GetUnderlyingType(type);
      if (underlyingType != null)
      {
        type = underlyingType;
      }

      if (this.converters.TryGetValue(type, out converter) == false)
      {
        // The search result is cached even when it is null, so a type without a converter is
        // searched only once and later calls fail straight away; a converter found on a base type
        // is also stored under the derived type.
        converter = this.GetConverter(type);
        this.RegisterConverter(type, converter);
      }
      return (converter != null);
    }

    public string ConvertToString(object value, Settings settings = null)
    {
      string result;
      // A null value succeeds here with a null result, so null is returned instead of throwing.
      if (this.TryConvertToString(value, settings, out result))
      {
        return result;
      }
      else
      {
        throw new NotSupportedException(TextFormatter.Format("Failed to convert value {0} to string", value));
      }
    }

    public bool TryConvertToString(object value, out string result)
    {
      return this.TryConvertToString(value, null, out result);
    }

    public bool TryConvertToString(object value, Settings settings, out string result)
    {
      result = null;

      if (value == null)
      {
        return true;
      }

      IConverter converter;
      // Having a converter is not enough: it must also report CanConvertToString, otherwise false
      // is returned.
      if (this.TryGetConverter(value.GetType(), out converter) && converter.CanConvertToString)
      {
        result = converter.ConvertToString(value, settings);
        return true;
      }

      return false;
    }

    public bool TryConvertToPrimitiveValue(object value, out _PrimitiveValue result)
    {
      return this.TryConvertToPrimitiveValue(value, null, out result);
    }

    public bool TryConvertToPrimitiveValue(object value, Settings settings, out _PrimitiveValue result)
    {
      result = null;

      if (value == null)
      {
        // Null succeeds with a null result rather than a primitive value.
        return true;
      }

      string textValue;
      if (this.TryConvertToString(value, settings, out textValue))
      {
        // The text comes from the same converter lookup as TryConvertToString; the type id comes
        // from the type definition obtained for the value itself.
        LocalTypeDefinition typeDef = value.GetTypeDefinition();
        result = new _PrimitiveValue() { TypeId = typeDef.Id, Value = textValue };
        return true;
      }

      return false;
    }

    public T ConvertFromString<T>(string value, Settings settings = null)
    {
      // Resolves the type definition for T and casts the converted object back to T.
      return (T)this.ConvertFromString(value, typeof(T).GetTypeDefinition(), settings);
    }

    public object ConvertFromString(string value, LocalTypeDefinition typeDef, Settings settings = null)
    {
      object result;
      if (this.TryConvertFromString(value, typeDef, settings, out result))
      {
        return result;
      }
      else
      {
        throw new NotSupportedException(TextFormatter.Format("Failed to convert string {0} to a value of type {1}", value, typeDef.Name));
      }
    }

    public bool TryConvertFromString(string value, LocalTypeDefinition typeDef, out object result)
    {
      return this.TryConvertFromString(value, typeDef, null, out result);
    }

    public bool TryConvertFromString<T>(string value, out T result)
    {
      object temp;
      if (this.TryConvertFromString(value, typeof(T).GetTypeDefinition(), out temp))
      {
        result = (T)temp;
        return true;
      }
      else
      {
        result = default(T);
        return false;
      }
    }

    public bool TryConvertFromString(string value, LocalTypeDefinition typeDef, Settings settings, out object result)
    {
      // The converter lookup uses typeDef.Type, so typeDef is required even when value is null.
      if (typeDef == null)
      {
        throw new ArgumentNullException("typeDef");
      }

      // A null string maps to null only for types whose definition has the IsNullable feature; for
      // other types the null is passed on to the converter.
      if (value == null && typeDef.HasFeature(TypeDefinitionFeatures.IsNullable))
      {
        result = null;
        return true;
      }

      IConverter converter;
      if (this.TryGetConverter(typeDef.Type, out converter) && converter.CanConvertFromString)
      {
        // Whatever the converter returns counts as success; exceptions from the converter are not
        // caught here.
        result = converter.ConvertFromString(value, settings);
        return true;
      }
      else
      {
        result = null;
        return false;
      }
    }
  }
}
