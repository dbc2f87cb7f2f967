using System;
using System.Collections.Generic;
using System.Windows.Media.Animation;

namespace FirstFloor.XamlSpy.Converters.Windows
{
    /// <summary>
    /// Converts <see cref="RepeatBehavior"/> from/to <see cref="String"/>.
    /// </summary>
    internal class RepeatBehaviorConverter : Converter<RepeatBehavior>
    {
        /// <summary>
        /// The keyword for RepeatBehavior.Forever. It is handled directly, before the XAML parser
        /// is used.
        /// </summary>
        private const string Forever = "Forever";

        /// <summary>
        /// Converts the string to the specified type.
        /// </summary>
        /// <param name="value">The string to convert.</param>
        /// <param name="settings">The settings used during converting.</param>
        /// <returns>Converted value.</returns>
        protected override RepeatBehavior FromString(string value, Settings settings)
        {
            // A null string gives the default RepeatBehavior rather than failing.
            if (value == null) return new RepeatBehavior();
            // An empty string is rejected before it reaches the XAML builder.
            if (value.Length == 0) throw CreateInvalidValueFormatException(value);

            // The check is case-insensitive, so "forever" is accepted too.
            if (value.Equals(Forever, StringComparison.OrdinalIgnoreCase)) return RepeatBehavior.Forever;

            try
            {
                // Counts such as "3x" and durations are parsed by setting the property on a
                // Storyboard through XAML.
                return ObjectBuilder.CreateInstance<Storyboard>("RepeatBehavior", value).RepeatBehavior;
            }
            catch (ObjectBuildException ex)
            {
                // Parser failures surface as a format error that keeps the cause.
                throw CreateInvalidValueFormatException(value, ex);
            }
        }

        /// <summary>
        /// Converts the value to a string.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="settings">The format settings.</param>
        /// <returns>Converted value.</returns>
        protected override string ToString(RepeatBehavior value, Settings settings)
        {
            // Formatting uses the culture from settings, so separators in durations follow it.
            return value.ToString(settings.CultureInfo);
        }

        /// <summary>
        /// Gets a collection of the standard text values for this <see cref="T:System.ComponentModel.TypeConverter"/>.
        /// </summary>
        public override IEnumerable<string> StandardValues
        {
            // http://msdn.microsoft.com/en-us/library/ms754984.aspx
            get { yield return Forever; }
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
