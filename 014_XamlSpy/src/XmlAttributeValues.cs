using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Xml;

/// <summary>
/// Reads attribute values from XML content
/// </summary>
internal static class XmlAttributeValues {

    /// <summary>
    /// True inside a XAML designer, where the agent doesn't start.
    /// </summary>
    public static bool IsInDesignMode() {
        return DesignerProperties.GetIsInDesignMode(new DependencyObject());
    }

    /// <summary>
    /// Returns the Source attribute of every ResourceDictionary element
    /// </summary>
    /// <param name="uri">XML content location</param>
    /// <returns>Enumerator for all found attribute values</returns>
    public static IEnumerable<string> Enumerate(string uri) {
        // Disposing the reader happens only when the caller finishes or disposes the enumerator.
        using (var reader = XmlReader.Create(uri)) {
            while (reader.Read()) {
                // MoveToAttribute leaves the reader on the attribute when found, so Value below is
                // the attribute text.
                if (reader.NodeType != XmlNodeType.Element || reader.Name != "ResourceDictionary" || !reader.MoveToAttribute("Source")) {
                    continue;
                }

                yield return reader.Value;
            }
        }
    }
}
