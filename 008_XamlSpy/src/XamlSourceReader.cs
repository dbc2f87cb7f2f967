/*
 * Parses the XML at source lazily and yields a matching attribute's value from each matching
 * element. The reader is disposed when enumeration finishes or the enumerator is disposed.
 */
using System.Collections.Generic;
using System.Xml;

internal static class XamlSourceReader {
	
	public static IEnumerable<string> GetAttributeValues(string source) {
		using (XmlReader reader = System.Xml.XmlReader.Create(source)) {
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.Element && reader.Name == StringResources.ym(-1524104969)) {
					if (reader.MoveToAttribute(StringResources.ym(-1524104986))) {
						yield return reader.Value;
					}
				}
			}
		}
	}
}
