/*
 * Serializes a type id together with the ids of its base types. BaseAndSelf yields the type's own
 * id first, then the base ids in stored order.
 */
namespace FirstFloor.XamlSpy
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract(Name = "bt")]
    public class BaseTypeDefinitionInfo
    {
        public BaseTypeDefinitionInfo()
        {
        }

        [DataMember(Name = "i")]
        public int TypeId { get; set; }

        [DataMember(Name = "b")]
        public int[] BaseTypeIds { get; set; }

        public IEnumerable<int> BaseAndSelf()
        {
            yield return this.TypeId;

            // BaseTypeIds must be set before enumerating. This loop runs lazily, only as the
            // caller iterates.
            foreach (var baseTypeId in this.BaseTypeIds)
            {
                yield return baseTypeId;
            }
        }
    }
}
