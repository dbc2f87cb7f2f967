using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace FirstFloor.XamlSpy.Converters.Windows
{
    /// <summary>
    /// Converts <see cref="TextDecorationCollection"/> from/to <see cref="String"/>.
    /// </summary>
    internal class TextDecorationCollectionConverter : Converter<TextDecorationCollection>
    {
        /// <summary>
        /// Cached property names of TextDecorations, built on first use.
        /// </summary>
        private string[] standardValues;

        /// <summary>
        /// Converts the string to the specified type.
        /// </summary>
        /// <param name="value">The string to convert.</param>
        /// <param name="settings">The settings used during converting.</param>
        /// <returns>Converted value.</returns>
        protected override TextDecorationCollection FromString(string value, Settings settings)
        {
            // Null input gives a null collection.
            if (value == null) return null;

            TextDecorationCollection result;
            // Only the named collections, such as Underline, are accepted, and matching is
            // case-insensitive. Combinations are not parsed.
            if (!typeof(TextDecorations).TryGetStaticPropertyValue(value, out result, StringComparison.OrdinalIgnoreCase))
                throw CreateInvalidValueFormatException(value);
            return result;
        }

        /// <summary>
        /// Converts the value to a string.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="settings">The format settings.</param>
        /// <returns>Converted value.</returns>
        protected override string ToString(TextDecorationCollection value, Settings settings)
        {
            if (value == null) return null;

            // The value is mapped back to a property name when it matches one.
            string result = typeof(TextDecorations).GetStaticPropertyName(value);
            // The fallback is the default ToString. That text is not in the exclusive list and
            // will not parse back.
            if (result == null) result = value.ToString();
            return result;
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
            // Reflected once. The list is exclusive, so these are the only valid inputs.
            get { return this.standardValues ?? (this.standardValues = typeof(TextDecorations).GetStaticPropertyNames(typeof(TextDecorationCollection)).ToArray()); }
        }
    }
}
