/*
 * Data contract for one tree change: the node key, its ancestor keys, the change type, the
 * affected count, a new index and an optional new node.
 */
using System;
using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy
{
	[DataContract(Name="tc")]
	public class _TreeChange
	{
		[DataMember(Name="a")]
		public string[] AncestorKeys { get; set; }

		[DataMember(Name="p")]
		public string Key { get; set; }

		[DataMember(Name="t")]
		public TreeChangeType Type { get; set; }

		[DataMember(Name="c")]
		public int AffectedCount { get; set; }

		[DataMember(Name="i")]
		public int NewIndex { get; set; }

		[DataMember(Name="o")]
		public _TreeObject NewObject { get; set; }
	}
}
