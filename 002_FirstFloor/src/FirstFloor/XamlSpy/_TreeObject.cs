/*
 * Tree node data contract that extends _Object with a descendant count, a leaf flag, source info
 * text and a depth.
 */
using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy
{
	[DataContract(Name="to")]
	public class _TreeObject : _Object
	{
		[DataMember(Name="c")]
		public int DescendantCount { get; set; }

		[DataMember(Name="l")]
		public bool IsLeaf { get; set; }

		[DataMember(Name="s")]
		public string SourceInfo { get; set; }

		[DataMember(Name="d")]
		public int Depth { get; set; }
	}
}
