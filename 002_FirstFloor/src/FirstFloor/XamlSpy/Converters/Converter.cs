/*
 * Base for all typed converters: subclasses implement FromString and ToString, and the public
 * object entry points and the explicit IConverter<T> members wrap them. Calls from the object
 * methods go through IConverter<T> to the abstract methods, so the CanConvert checks and the
 * fallback to Settings.Current apply on every path. StandardValues and StandardValuesExclusive
 * describe suggested text values, and by default there are none.
 */
using System;
using System.Collections.Generic;

namespace FirstFloor.XamlSpy.Converters
{
	internal abstract class Converter<T> : IConverter<T>, IConverter
	{
		protected abstract T FromString (string value, Settings settings);
		protected abstract string ToString (T value, Settings settings);

		public virtual IEnumerable<string> StandardValues {
			get {
				return null;
			}
		}

		public virtual bool StandardValuesExclusive {
			get {
				return false;
			}
		}

		public virtual bool CanConvertToString {
			get {
				return true;
			}
		}

		public virtual bool CanConvertFromString {
			get {
				return true;
			}
		}

		/// <summary>
		/// Null is returned before the cast, because casting null to a value-type T would throw; a
		/// value of another type throws InvalidCastException.
		/// </summary>
		public string ConvertToString (object value, Settings settings = null)
		{
			if (value == null)
				return null;

			return ((IConverter<T>)this).ConvertToString((T)value, settings);
		}

		public object ConvertFromString (string value, Settings settings = null)
		{
			return ((IConverter<T>)this).ConvertFromString(value, settings);
		}

		protected FormatException CreateInvalidValueFormatException (string value, Exception innerException = null)
		{
			var typeName = TypeClassExtensions.GetDisplayName(typeof(T), false);
			return new FormatException(TextFormatter.Format("Value {0} is not a valid {1} value", value, typeName), innerException);
		}

		string IConverter<T>.ConvertToString (T value, Settings settings)
		{
			// This is checked before the null test, so a one-way converter throws even for null.
			if (!CanConvertToString)
				throw new NotSupportedException();

			if (value == null)
				return null;

			return ToString(value, settings ?? Settings.Current);
		}

		T IConverter<T>.ConvertFromString (string value, Settings settings)
		{
			if (!CanConvertFromString)
				throw new NotSupportedException();

			return FromString(value, settings ?? Settings.Current);
		}
	}
}
