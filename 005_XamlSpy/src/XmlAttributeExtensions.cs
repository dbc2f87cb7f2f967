using System;
using System.Globalization;
using System.Windows.Media;
using System.Xml.Linq;

/// <summary>
/// The readers fall back to the default only when the attribute is absent; a present but malformed
/// value throws.
/// </summary>
internal static class XmlAttributeExtensions
{
    #region Methods

    public static Color GetAttributeColor(this XElement element, string name, Color defaultValue)
    {
        XAttribute attribute = element.Attribute(name);

        if (attribute != null)
        {
            // Accepts any string WPF's ColorConverter accepts, such as a named color or a
            // #AARRGGBB value.
            return (Color)ColorConverter.ConvertFromString(attribute.Value);
        }

        return defaultValue;
    }

    public static bool GetAttributeBool(this XElement element, string name, bool defaultValue)
    {
        XAttribute attribute = element.Attribute(name);

        if (attribute != null)
        {
            return Convert.ToBoolean(attribute.Value, CultureInfo.InvariantCulture);
        }

        return defaultValue;
    }

    public static int GetAttributeInt(this XElement element, string name, int defaultValue)
    {
        XAttribute attribute = element.Attribute(name);

        if (attribute != null)
        {
            return Convert.ToInt32(attribute.Value, CultureInfo.InvariantCulture);
        }

        return defaultValue;
    }

    public static string GetAttributeString(this XElement element, string name, string defaultValue)
    {
        XAttribute attribute = element.Attribute(name);

        if (attribute != null)
        {
            return attribute.Value;
        }

        return defaultValue;
    }

    public static Uri GetAttributeUri(this XElement element, string name, Uri defaultValue)
    {
        XAttribute attribute = element.Attribute(name);

        if (attribute != null)
        {
            return new Uri(attribute.Value);
        }

        return defaultValue;
    }

    public static T GetAttributeEnum<T>(this XElement element, string name, T defaultValue)
    {
        XAttribute attribute = element.Attribute(name);

        if (attribute != null)
        {
            // Parsing is case-sensitive and also accepts numeric strings and comma-separated flag
            // names.
            return (T)Enum.Parse(typeof(T), attribute.Value);
        }

        return defaultValue;
    }

    public static DateTime GetAttributeDate(this XElement element, string name, DateTime defaultValue)
    {
        XAttribute attribute = element.Attribute(name);

        if (attribute != null)
        {
            // Round-trips with FormatDate's "u" format, for example "2000-01-02 03:04:05Z".
            return DateTime.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }

        return defaultValue;
    }

    public static string FormatBool(bool value)
    {
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public static string FormatInt(int value)
    {
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public static string FormatColor(Color value)
    {
        // Gives the #AARRGGBB form, which GetAttributeColor reads back.
        return value.ToString(CultureInfo.InvariantCulture);
    }

    public static string FormatEnum(Enum value)
    {
        return value.ToString();
    }

    public static string FormatDate(DateTime value)
    {
        return value.ToString("u", CultureInfo.InvariantCulture);
    }

    public static string FormatUri(Uri value)
    {
        return value.ToString();
    }
    #endregion
}
