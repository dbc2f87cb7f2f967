using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace FirstFloor.XamlSpy.Converters.Windows
{
    /// <summary>
    /// Converts <see cref="FontStyle"/> from/to <see cref="String"/>.
    /// </summary>
    internal class FontStyleConverter : Converter<FontStyle>
    {
        /// <summary>
        /// Cached list of FontStyles property names, filled on the first read of StandardValues and
        /// reused afterwards.
        /// </summary>
        private string[] standardValues;

        /// <summary>
        /// Converts the string to the specified type.
        /// </summary>
        /// <param name="value">The string to convert.</param>
        /// <param name="settings">The settings used during converting.</param>
        /// <returns>Converted value.</returns>
        protected override FontStyle FromString(string value, Settings settings)
        {
            // A null string maps to the default style rather than failing, so a cleared value
            // becomes Normal.
            if (value == null) return FontStyles.Normal;

            FontStyle result;
            // The lookup is case-insensitive against the static properties of FontStyles, so
            // "italic" and "Italic" both resolve. Any name not found there is rejected.
            if (!typeof(FontStyles).TryGetStaticPropertyValue<FontStyle>(value, out result, StringComparison.OrdinalIgnoreCase))
                throw CreateInvalidValueFormatException(value);
            return result;
        }

        /// <summary>
        /// Converts the value to a string.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="settings">The format settings.</param>
        /// <returns>Converted value.</returns>
        protected override string ToString(FontStyle value, Settings settings)
        {
            return value.ToString();
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="StandardValuesExclusive"/> is exclusive - only listed values are allowed.
        /// </summary>
        public override bool StandardValuesExclusive
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a collection of the standard text values for this <see cref="T:System.ComponentModel.TypeConverter"/>.
        /// </summary>
        public override IEnumerable<string> StandardValues
        {
            // Built lazily once. Because StandardValuesExclusive is true, these reflected names
            // are the only accepted inputs.
            get { return this.standardValues ?? (this.standardValues = typeof(FontStyles).GetStaticPropertyNames(typeof(FontStyle)).ToArray()); }
        }
    }
}
