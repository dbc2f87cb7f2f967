using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// Reads attribute values of matching elements from XML content.
/// </summary>
internal sealed class XmlValueReader {
	public static IEnumerable<string> ReadAttributeValues( Stream source ) {
		using( var reader = XmlReader.Create( source ) ) {
			while( reader.Read() ) {
				// Yields the attribute value for every element whose name matches, in document
				// order; elements lacking the attribute are skipped.
				if( reader.NodeType == XmlNodeType.Element && reader.Name == ResourceStrings.GetString( -775515291 ) && reader.MoveToAttribute( ResourceStrings.GetString( -775515890 ) ) ) {
					yield return reader.Value;
				}
			}
		}
	}
}
