/*
 * Extension methods that read one attribute from an XmlReader and turn it into a typed value,
 * returning null whenever the attribute is absent. Booleans, doubles and enums use TryParse and
 * also return null on unparsable text. Brushes, dash arrays, expressions and numbers are passed to
 * other parsers, so their handling of bad text is decided there.
 */
using System;
using System.Globalization;
using System.Xml;
using FirstFloor.XamlSpy.UI.LayoutGrid;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;


namespace FirstFloor.XamlSpy
{
    public static class XmlReaderExtensions
    {
        public static bool? GetAttributeAsBoolean(this XmlReader reader, string name)
        {
            string value = reader.GetAttribute(name);
            if (value != null)
            {
                bool result;
                // bool.TryParse ignores case and surrounding whitespace, so "True" and " false "
                // parse, while "1" or "yes" give null.
                if (bool.TryParse(value, out result))
                {
                    return result;
                }
            }
            return null;
        }

        public static SolidColorBrush GetAttributeAsBrush(this XmlReader reader, string name)
        {
            string value = reader.GetAttribute(name);
            return value == null ? null : ColorHelper.ParseSolidColorBrush(value);
        }

        public static double? GetAttributeAsDouble(this XmlReader reader, string name)
        {
            string value = reader.GetAttribute(name);
            if (value != null)
            {
                double result;
                // With invariant culture and NumberStyles.Float, "1.5e2" gives 150, but "1,5" or
                // "1,000" fail and give null.
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                {
                    return result;
                }
            }
            return null;
        }

        public static DoubleCollection GetAttributeAsDoubleCollection(this XmlReader reader, string name)
        {
            string value = reader.GetAttribute(name);
            if (value != null)
            {
                // The XAML parser reads the dash array by loading a throwaway Line whose
                // StrokeDashArray attribute is built from the value, and that parsed collection is
                // returned.
                var line = (Line)XamlReaderEx.LoadXaml("<Line StrokeDashArray='{0}' xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'/>", value);
                return line.StrokeDashArray;
            }
            return null;
        }

        public static T? GetAttributeAsEnum<T>(this XmlReader reader, string name) where T : struct
        {
            string value = reader.GetAttribute(name);
            if (value != null)
            {
                T result;
                // Enum.TryParse here is case-sensitive and also accepts numeric text, so "2"
                // succeeds even when no member has that value.
                if (Enum.TryParse(value, out result))
                {
                    return result;
                }
            }
            return null;
        }

        internal static ExpressionValue? GetAttributeAsExpression(this XmlReader reader, string name)
        {
            var value = reader.GetAttribute(name);
            // The nullable is constructed explicitly because the conditional needs one type shared
            // by null and the parsed value.
            return value == null ? null : new ExpressionValue?(ExpressionValue.Parse(value));
        }

        internal static Number? GetAttributeAsNumber(this XmlReader reader, string name)
        {
            var value = reader.GetAttribute(name);
            return value == null ? null : new Number?(Number.Parse(value));
        }
    }
}
