using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

/// <summary>
/// Writes a property from text through the converter of the property's type.
/// </summary>
internal static class PropertyValueWriter
{
    public static void SetPropertyFromText(object target, string propertyName, string text, bool invariant)
    {
        MemberInfoEntry property = TypeMemberCollector.GetMembers(target.GetType(), true).FirstOrDefault(p => p.GetName() == propertyName);
        if (property == null)
        {
            throw new ArgumentException(string.Format("Property {0} not found.", propertyName));
        }
        TypeConverter converter = TypeDescriptor.GetConverter(property.GetPropertyType().GetClrType());
        property.SetValue(target, invariant ? converter.ConvertFromInvariantString(text) : converter.ConvertFromString(text));
    }
}

/// <summary>
/// The style of a value: the value itself when it is a style, else the style of the element.
/// </summary>
internal static class StyleResolver
{
    public static Style GetStyle(object value)
    {
        var style = value as Style;
        if (style != null)
        {
            return style;
        }
        var element = value as FrameworkElement;
        if (element != null)
        {
            return element.Style;
        }
        var contentElement = value as FrameworkContentElement;
        return contentElement != null ? contentElement.Style : null;
    }

    /// <summary>
    /// The key under which the dictionary or one of its merged dictionaries holds the style; null
    /// when it holds none.
    /// </summary>
    public static object GetResourceKey(ResourceDictionary resources, Style style)
    {
        if (resources == null)
        {
            return null;
        }
        foreach (DictionaryEntry entry in resources)
        {
            if (ReferenceEquals(entry.Value, style))
            {
                return entry.Key;
            }
        }
        return resources.MergedDictionaries.Select(d => GetResourceKey(d, style)).FirstOrDefault(k => k != null);
    }
}

/// <summary>
/// The resources of a value: the value itself when it is a dictionary, else the element's.
/// </summary>
internal static class ResourceResolver
{
    public static IDictionary GetResources(object value)
    {
        var dictionary = value as IDictionary;
        if (dictionary != null)
        {
            return dictionary;
        }
        var element = value as FrameworkElement;
        if (element != null)
        {
            return element.Resources;
        }
        var contentElement = value as FrameworkContentElement;
        if (contentElement != null)
        {
            return contentElement.Resources;
        }
        var application = value as Application;
        return application != null ? application.Resources : new Hashtable();
    }
}

/// <summary>
/// The items of a collection value.
/// </summary>
internal static class BindingPropertyReader
{
    public static IEnumerable<object> GetItems(object value)
    {
        var items = value as IEnumerable;
        return items == null || value is string ? Enumerable.Empty<object>() : items.Cast<object>();
    }
}
