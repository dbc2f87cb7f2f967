/*
 * Yields a type definition's own id first, then each of its base type ids in order, as one flat
 * sequence.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace FirstFloor.XamlSpy
{
    [DataContract(Name = "bt")]
    public partial class BaseTypeDefinitionInfo
    {
        static IEnumerable<int> GetTypeHierarchyIds(BaseTypeDefinitionInfo info)
        {
            yield return info.TypeId;
            foreach (var data in info.BaseTypeIds)
            {
                var base_type_id = data;
                yield return base_type_id;
            }
            }}}
