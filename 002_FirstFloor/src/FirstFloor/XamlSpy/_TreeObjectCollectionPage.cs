/*
 * One page of tree objects as a data contract: the page number and size, the total count, a parent
 * key and this page's items.
 */
using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy
{
	[DataContract(Name="toc")]
	public class _TreeObjectCollectionPage
	{
		[DataMember(Name="p")]
		public int Page { get; set; }

		[DataMember(Name="s")]
		public int PageSize { get; set; }

		[DataMember(Name="c")]
		public int TotalCount { get; set; }

		[DataMember(Name="pp")]
		public string ParentKey { get; set; }

		[DataMember(Name="i")]
		public _TreeObject[] Items { get; set; }
	}
}
