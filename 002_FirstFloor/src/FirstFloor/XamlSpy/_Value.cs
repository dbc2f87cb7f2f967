/*
 * Abstract base for serialized values, each one tagged with the id of its type.
 */
using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy
{
	[DataContract]
	public abstract class _Value
	{
		[DataMember(Name="t")]
		public int TypeId { get; set; }
	}
}
