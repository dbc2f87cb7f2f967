/*
 * Lazily lists a base type definition's ids: its own TypeId comes first, then every entry of
 * BaseTypeIds in array order, with duplicates kept.
 */
namespace FirstFloor.XamlSpy {
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    
    [DataContract(Name="bt")]
    public partial class BaseTypeDefinitionInfo {
        private IEnumerable<int> GetAllTypeIds() {
            yield return this.TypeId;
            int[] baseTypeIds = this.BaseTypeIds;
            int i = 0;
            while ((i < baseTypeIds.Length)) {
                int id = baseTypeIds[i];
                yield return id;
                i = (i + 1);
            }
        }
    }
}
