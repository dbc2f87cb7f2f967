namespace FirstFloor.XamlSpy
{
    using System.Globalization;
    using System.IO;
    using System.Windows.Markup;
    using System.Xml;

    /// <summary>
    /// Implements helper methods for the <see cref="XamlReader"/> class.
    /// </summary>
    class XamlReaderEx
    {
        /// <summary>
        /// Loads XAML string using a XamlReader (with proper whitespace settings).
        /// </summary>
        /// <param name="xaml">XAML string to load, optionally containing formatting tags.</param>
        /// <param name="o">Optional format strings in the specified xaml.</param>
        /// <returns>Loaded XAML.</returns>
        public static object LoadXaml(string xaml, params object[] o)
        {
            // Formatting happens only when arguments are given. A bare string with literal braces
            // can therefore be passed without escaping them.
            if (o != null && o.Length > 0)
            {
                // The invariant culture keeps numbers inserted into the markup independent of the
                // machine's locale.
                xaml = string.Format(CultureInfo.InvariantCulture, xaml, o);
            }
            using (StringReader input = new StringReader(xaml))
            using (XmlReader reader = XmlReader.Create(input))
            {
                return XamlReader.Load(reader);
            }
        }
    }
}
