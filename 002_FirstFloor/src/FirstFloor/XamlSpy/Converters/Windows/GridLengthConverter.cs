using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace FirstFloor.XamlSpy.Converters.Windows
{
    /// <summary>
    /// Converts GridLength from XML strings.
    /// </summary>
    internal class GridLengthConverter : Converter<GridLength>
    {
        /// <summary>
        /// Converts the string to the specified type.
        /// </summary>
        /// <param name="value">The XML string.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>
        /// Converted value.
        /// </returns>
        protected override GridLength FromString(string value, Settings settings)
        {
            // A null string gives the default GridLength rather than an error.
            if (value == null) return new GridLength();
            // An empty string is rejected up front instead of being passed to the XAML parser.
            if (value.Length == 0) throw CreateInvalidValueFormatException(value);

            try
            {
                // Parsing is delegated by building a ColumnDefinition with Width set from the
                // text. This reuses the platform parser, so "Auto", "2*" and "100" all follow XAML
                // rules.
                return ObjectBuilder.CreateInstance<ColumnDefinition>("Width", value).Width;
            }
            catch (ObjectBuildException ex)
            {
                // Build failures are rewrapped as a format error, and the original is kept as the
                // inner exception.
                throw CreateInvalidValueFormatException(value, ex);
            }
        }

        /// <summary>
        /// Converts an object to a string. By default calls ToString() on the object (if not null)
        /// </summary>
        /// <param name="value">The object to convert</param>
        /// <param name="settings">The settings.</param>
        /// <returns>
        /// String representation of the value.
        /// </returns>
        protected override string ToString(GridLength value, Settings settings)
        {
            return value.ToString();
        }

        /// <summary>
        /// Gets a collection of the standard text values for this <see cref="T:System.ComponentModel.TypeConverter"/>.
        /// </summary>
        public override IEnumerable<string> StandardValues
        {
            // Only "Auto" is offered, because star and pixel lengths have no fixed names.
            get { yield return "Auto"; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="StandardValuesExclusive"/> is exclusive - only listed values are allowed.
        /// </summary>
        public override bool StandardValuesExclusive
        {
            get { return false; }
        }
    }
}
