#region Using Directives

using System.Collections.Generic;
using System.IO;
using System.Xml;

#endregion

internal static class XmlReaderExtensions {
    /// <summary>Returns the name attributes of the container elements in the specified XML.</summary>
    /// <param name="stream">The XML to read.</param>
    /// <returns>The container names in document order.</returns>
    public static IEnumerable<string> GetContainerNames(Stream stream) {
        // The reader is disposed only when the enumeration finishes or is disposed, since this is
        // an iterator.
        using (var reader = XmlReader.Create(stream)) {
            while (reader.Read()) {
                // The match on "container" is case-sensitive and ignores namespaces; containers
                // without a name attribute are skipped.
                if (reader.NodeType != XmlNodeType.Element || reader.Name != "container" || !reader.MoveToAttribute("name")) {
                    continue;
                }

                yield return reader.Value;
            }
        }
    }
}
