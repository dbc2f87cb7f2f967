/*
 * Builds a FontFamily directly from its name text and writes back the family's Source. Null stays
 * null, and empty text throws a FormatException. A fixed list of common family names is offered
 * only as suggestions, so any other name is accepted too.
 */
using System;
using System.Windows.Media;
using System.Collections.Generic;

namespace FirstFloor.XamlSpy.Converters.Windows
{
	internal class FontFamilyConverter : Converter<FontFamily>
	{
		protected override FontFamily FromString (string value, Settings settings)
		{
			if (value == null)
				return null;

			if (value.Length == 0)
				throw CreateInvalidValueFormatException(value);

			return new FontFamily(value);
		}

		protected override string ToString (FontFamily value, Settings settings)
		{
			return value.Source;
		}

		public override IEnumerable<string> StandardValues {
			get {
				// A new array is built on every read.
				return new[] {
					"Arial",
					"Arial Black",
					"Arial Unicode MS",
					"Calibri",
					"Cambria",
					"Cambria Math",
					"Comic Sans MS",
					"Candara",
					"Consolas",
					"Constantia",
					"Corbel",
					"Courier New",
					"Georgia",
					"Lucida Sans Unicode",
					"Portable User Interface",
					"Segoe UI",
					"Symbol",
					"Tahoma",
					"Times New Roman",
					"Trebuchet MS",
					"Verdana",
					"Wingdings",
					"Wingdings 2",
					"Wingdings 3",
				};
			}
		}

		public override bool StandardValuesExclusive {
			get {
				return false;
			}
		}
	}
}
