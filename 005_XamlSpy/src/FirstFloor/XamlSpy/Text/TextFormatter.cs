namespace FirstFloor.XamlSpy.Text
{
    /// <summary>
    /// The public name that the build tasks and the desktop side call: it hands on to 002's
    /// TextFormatter, which this assembly compiles by link.
    /// </summary>
    public static class TextFormatter
    {
        public static string Format(string value, params object[] args)
        {
            return FirstFloor.XamlSpy.TextFormatter.Format(value, args);
        }

        public static string FormatQuantity(int quantity, string singular, string plural)
        {
            return FirstFloor.XamlSpy.TextFormatter.FormatQuantity(quantity, singular, plural);
        }

        public static string TrimSingleLine(string value, int maxLength = int.MaxValue)
        {
            return FirstFloor.XamlSpy.TextFormatter.TrimSingleLine(value, maxLength);
        }
    }
}
