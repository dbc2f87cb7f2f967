/*
 * Maps FontStretch names to the static properties of FontStretches without regard to case and
 * throws on unknown names. Null gives Normal rather than an error. The names are the exclusive
 * standard values, cached on the first read.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;

namespace FirstFloor.XamlSpy.Converters.Windows
{
	internal class FontStretchConverter : Converter<FontStretch>
	{
		/// <summary>
		/// Stays null until StandardValues is first read.
		/// </summary>
		private string[] standardValues;

		protected override FontStretch FromString (string value, Settings settings)
		{
			if (value == null)
				return FontStretches.Normal;

			FontStretch result;
			if (!TypeClassExtensions.TryGetStaticPropertyValue(typeof(FontStretches), value, out result, StringComparison.OrdinalIgnoreCase))
				throw CreateInvalidValueFormatException(value);
			return result;
		}

		protected override string ToString (FontStretch value, Settings settings)
		{
			return value.ToString();
		}

		public override IEnumerable<string> StandardValues {
			get {
				if (standardValues == null)
					standardValues = TypeClassExtensions.GetStaticPropertyNames(typeof(FontStretches), typeof(FontStretch)).ToArray();
				return standardValues;
			}
		}

		public override bool StandardValuesExclusive {
			get {
				return true;
			}
		}
	}
}
