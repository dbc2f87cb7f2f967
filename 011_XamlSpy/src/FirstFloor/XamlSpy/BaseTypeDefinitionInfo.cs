using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy {
	[DataContract(Name="bt")]
	public partial class BaseTypeDefinitionInfo {
		/// <summary>
		/// The type's own id comes first, followed by each base id in stored order.
		/// </summary>
		IEnumerable<int> GetTypeIds() {
			yield return TypeId;
			foreach (int typeId in BaseTypeIds)
				yield return typeId;
		}
	}
}
