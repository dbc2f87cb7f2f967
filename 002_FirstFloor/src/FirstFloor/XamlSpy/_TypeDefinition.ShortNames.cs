/*
 * Data contract describing a type by id, base type ids, name, namespace and assembly name,
 * together with its standard value strings, their exclusivity and feature flags.
 */
using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy
{
	[DataContract(Name="td")]
	public class _TypeDefinition
	{
		[DataMember(Name="i")]
		public int Id { get; set; }

		[DataMember(Name="b")]
		public int[] BaseTypeIds { get; set; }

		[DataMember(Name="t")]
		public string Name { get; set; }

		[DataMember(Name="n")]
		public string Namespace { get; set; }

		[DataMember(Name="a")]
		public string AssemblyFullName { get; set; }

		[DataMember(Name="v")]
		public string[] StandardValues { get; set; }

		[DataMember(Name="x")]
		public bool StandardValuesExclusive { get; set; }

		[DataMember(Name="f")]
		public TypeDefinitionFeatures Features { get; set; }

		/// <summary>
		/// Joins the namespace and the name; for example, "System" and "Int32" give "System.Int32",
		/// and a null namespace leaves a leading dot.
		/// </summary>
		public override string ToString ()
		{
			return Namespace + "." + Name;
		}
	}
}
