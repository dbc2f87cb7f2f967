using System;
using System.Collections.Generic;
using System.Linq;

namespace FirstFloor.XamlSpy.Converters.Windows
{
    using System.Windows;

    /// <summary>
    /// Converts <see cref="FontWeight"/> from/to <see cref="String"/>.
    /// </summary>
    internal class FontWeightConverter : Converter<FontWeight>
    {
        /// <summary>
        /// Cached list of FontWeights property names, built on the first read of StandardValues.
        /// </summary>
        private string[] standardValues;

        /// <summary>
        /// Converts the string to the specified type.
        /// </summary>
        /// <param name="value">The string to convert.</param>
        /// <param name="settings">The settings used during converting.</param>
        /// <returns>Converted value.</returns>
        protected override FontWeight FromString(string value, Settings settings)
        {
            // A null string yields FontWeights.Normal instead of an error.
            if (value == null) return FontWeights.Normal;

            FontWeight result;
            // Case-insensitive match against the named weights in FontWeights. Anything else,
            // including numeric text, throws here even though the list is not exclusive.
            if (!typeof(FontWeights).TryGetStaticPropertyValue(value, out result, StringComparison.OrdinalIgnoreCase))
                throw CreateInvalidValueFormatException(value);
            return result;
        }

        /// <summary>
        /// Converts the value to a string.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="settings">The format settings.</param>
        /// <returns>Converted value.</returns>
        protected override string ToString(FontWeight value, Settings settings)
        {
            return value.ToString();
        }

        /// <summary>
        /// Gets a collection of the standard text values for this <see cref="T:System.ComponentModel.TypeConverter"/>.
        /// </summary>
        public override IEnumerable<string> StandardValues
        {
            // Reflected once and cached. Later calls return the same array.
            get { return this.standardValues ?? (this.standardValues = typeof(FontWeights).GetStaticPropertyNames(typeof(FontWeight)).ToArray()); }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="StandardValuesExclusive"/> is exclusive - only listed values are allowed.
        /// </summary>
        public override bool StandardValuesExclusive
        {
            // The list is not exclusive, so editors may offer free text beside these names.
            get { return false; }
        }
    }
}
