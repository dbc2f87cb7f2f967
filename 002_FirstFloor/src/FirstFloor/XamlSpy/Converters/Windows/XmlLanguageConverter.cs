using System;
using System.Windows.Markup;

namespace FirstFloor.XamlSpy.Converters.Windows
{
    /// <summary>
    /// Converts <see cref="XmlLanguage"/> from/to <see cref="String"/>.
    /// </summary>
    internal class XmlLanguageConverter : Converter<XmlLanguage>
    {
        /// <summary>
        /// Converts the string to the specified type.
        /// </summary>
        /// <param name="value">The string to convert.</param>
        /// <param name="settings">The settings used during converting.</param>
        /// <returns>Converted value.</returns>
        protected override XmlLanguage FromString(string value, Settings settings)
        {
            // Null input maps to null rather than throwing.
            if (value == null) return null;

            return XmlLanguage.GetLanguage(value);
        }

        /// <summary>
        /// Converts the value to a string.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="settings">The format settings.</param>
        /// <returns>Converted value.</returns>
        protected override string ToString(XmlLanguage value, Settings settings)
        {
            if (value == null) return null;
            // The IETF tag is written, and GetLanguage accepts that same form.
            return value.IetfLanguageTag;
        }
    }
}
