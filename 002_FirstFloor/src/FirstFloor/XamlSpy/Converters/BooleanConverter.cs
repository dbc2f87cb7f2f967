/*
 * Converts bools to and from the text True and False, which are its only allowed values. Parsing
 * ignores case, and it turns null or any other text, such as "yes" or "1", into false instead of
 * throwing.
 */
using System;
using System.Collections.Generic;

namespace FirstFloor.XamlSpy.Converters
{
	internal class BooleanConverter : Converter<bool>
	{
		protected override bool FromString (string value, Settings settings)
		{
			if (value == null)
				return false;

			if (bool.TrueString.Equals(value, StringComparison.OrdinalIgnoreCase))
				return true;

			return false;
		}

		protected override string ToString (bool value, Settings settings)
		{
			return value ? bool.TrueString : bool.FalseString;
		}

		public override IEnumerable<string> StandardValues {
			get {
				yield return bool.TrueString;
				yield return bool.FalseString;
			}
		}

		public override bool StandardValuesExclusive {
			get {
				return true;
			}
		}
	}
}
