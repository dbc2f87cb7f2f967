/*
 * Carries one type id and an array of base type ids under short data-contract names, and
 * enumerates the id followed by the array.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy
{
    [DataContract(Name = "bt")]
    public class BaseTypeDefinitionInfo
    {
        /// <summary>Initializes a new instance of the <see cref = "BaseTypeDefinitionInfo" /> class. </summary>
        public BaseTypeDefinitionInfo()
        {
        }

        [DataMember(Name = "i")]
        public Int32 TypeId { get; set; }

        [DataMember(Name = "b")]
        public Int32[] BaseTypeIds { get; set; }

        public IEnumerable<Int32> BaseAndSelf()
        {
            yield return this.TypeId;

            // The iterator runs lazily, so a null BaseTypeIds throws only after TypeId has been
            // yielded.
            foreach (Int32 baseTypeId in this.BaseTypeIds)
            {
                yield return baseTypeId;
            }
        }
    }
}
