/*
 * Maps cursor names to the static properties of Cursors, matching without regard to case; unknown
 * names throw a FormatException. Those property names are the exclusive standard values, and they
 * are cached the first time StandardValues is read.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;

namespace FirstFloor.XamlSpy.Converters.Windows
{
	internal class CursorConverter : Converter<Cursor>
	{
		/// <summary>
		/// Stays null until StandardValues first fills it.
		/// </summary>
		private string[] standardValues;

		protected override Cursor FromString (string value, Settings settings)
		{
			if (value == null)
				return null;

			Cursor result;
			if (!TypeClassExtensions.TryGetStaticPropertyValue(typeof(Cursors), value, out result, StringComparison.OrdinalIgnoreCase))
				throw CreateInvalidValueFormatException(value);
			return result;
		}

		protected override string ToString (Cursor value, Settings settings)
		{
			return value.ToString();
		}

		public override IEnumerable<string> StandardValues {
			get {
				if (standardValues == null)
					standardValues = TypeClassExtensions.GetStaticPropertyNames(typeof(Cursors), typeof(Cursor)).ToArray();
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
