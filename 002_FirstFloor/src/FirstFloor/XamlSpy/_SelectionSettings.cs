/*
 * Selection options and a packed uint color, serialized under short contract and member names.
 */
using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy
{
	[DataContract(Name="s")]
	public class _SelectionSettings
	{
		[DataMember(Name="o")]
		public SelectionOptions Options { get; set; }

		[DataMember(Name="c")]
		public uint Color { get; set; }
	}
}
