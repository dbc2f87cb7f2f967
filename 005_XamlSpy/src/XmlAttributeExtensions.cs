/*
 * Reads typed values from an element's named attribute and writes values back as attribute text.
 * Each ToXmlString produces text that its matching AttributeValue overload parses, with bool, int
 * and DateTime formatted culture-invariantly.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

/// <summary>
/// The readers fall back to the default only when the attribute is absent; a present but malformed
/// value throws. The Color forms are in ColorConverter2, so that this class loads without WPF.
/// </summary>
internal static class XmlAttributeExtensions
{
    #region Methods

    public static bool AttributeValue(this XElement element, string name, bool defaultValue)
    {
        XAttribute attribute = element.Attribute(name);

        if (attribute != null)
        {
            // Convert.ToBoolean accepts "True" or "false" in any case, with surrounding
            // whitespace. "1" or "yes" throws FormatException.
            return Convert.ToBoolean(attribute.Value, CultureInfo.InvariantCulture);
        }

        return defaultValue;
    }

    public static int AttributeValue(this XElement element, string name, int defaultValue)
    {
        XAttribute attribute = element.Attribute(name);

        if (attribute != null)
        {
            // Throws FormatException for text such as "1.5" and OverflowException beyond the int
            // range.
            return Convert.ToInt32(attribute.Value, CultureInfo.InvariantCulture);
        }

        return defaultValue;
    }

    public static string AttributeValue(this XElement element, string name, string defaultValue)
    {
        XAttribute attribute = element.Attribute(name);

        if (attribute != null)
        {
            // An empty attribute yields the empty string, not the default.
            return attribute.Value;
        }

        return defaultValue;
    }

    public static Uri AttributeValue(this XElement element, string name, Uri defaultValue)
    {
        XAttribute attribute = element.Attribute(name);

        if (attribute != null)
        {
            // The Uri constructor needs an absolute URI, so relative text such as "a/b" throws
            // UriFormatException. For the same reason, a relative Uri written by ToXmlString does
            // not read back.
            return new Uri(attribute.Value);
        }

        return defaultValue;
    }

    public static T AttributeValue<T>(this XElement element, string name, T defaultValue)
    {
        XAttribute attribute = element.Attribute(name);

        if (attribute != null)
        {
            // This overload is chosen when the default's type matches none of the others, such as
            // an enum. Enum.Parse is case-sensitive and accepts names, comma-joined flag names or
            // numbers. It throws ArgumentException when T is not an enum.
            return (T)Enum.Parse(typeof(T), attribute.Value);
        }

        return defaultValue;
    }

    public static DateTime AttributeValue(this XElement element, string name, DateTime defaultValue)
    {
        XAttribute attribute = element.Attribute(name);

        if (attribute != null)
        {
            // Round-trips with ToXmlString's "u" format, for example "2000-01-02 03:04:05Z".
            return DateTime.Parse(attribute.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }

        return defaultValue;
    }

    public static string ToXmlString(this bool value)
    {
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public static string ToXmlString(this int value)
    {
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public static string ToXmlString(this Enum value)
    {
        return value.ToString();
    }

    public static string ToXmlString(this DateTime value)
    {
        // The "u" format writes the value as it is and appends Z without converting it. A local
        // time is therefore written as if it were UTC.
        return value.ToString("u", CultureInfo.InvariantCulture);
    }

    public static string ToXmlString(this Uri value)
    {
        return value.ToString();
    }
    #endregion
}
