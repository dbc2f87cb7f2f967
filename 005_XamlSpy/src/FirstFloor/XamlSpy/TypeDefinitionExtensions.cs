/*
 * Walks a type's inheritance chain for type checks and id lists. The TypeDefinition walks are lazy
 * iterators that follow BaseTypeDefinition one level at a time, which can fetch each base on first
 * access. The id walk reads only the model's stored id array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FirstFloor.XamlSpy
{
    public static partial class TypeDefinitionExtensions
    {
        public static IEnumerable<TypeDefinition> GetBaseTypeDefinitions(this TypeDefinition typeDef)
        {
            // Recursion stops at the first type whose BaseTypeDefinition is null. For a chain C →
            // B → A, calling this on C yields B, then A.
            if (typeDef.BaseTypeDefinition != null)
            {
                yield return typeDef.BaseTypeDefinition;
                foreach (var item in TypeDefinitionExtensions.GetBaseTypeDefinitions(typeDef.BaseTypeDefinition))
                {
                    yield return item;
                }
            }
        }

        public static IEnumerable<TypeDefinition> GetBaseTypeDefinitionsAndSelf(this TypeDefinition typeDef)
        {
            yield return typeDef;
            foreach (var item in TypeDefinitionExtensions.GetBaseTypeDefinitions(typeDef))
            {
                yield return item;
            }
        }

        public static bool IsOfType(this TypeDefinition typeDef, string fullTypeName)
        {
            if (typeDef == null)
            {
                throw new ArgumentNullException("typeDef");
            }

            if (fullTypeName == null)
            {
                throw new ArgumentNullException("fullTypeName");
            }

            // The type itself is checked first, so a type matches its own full name. fullTypeName
            // must use the Namespace:Name form of FullName.
            return typeDef.GetBaseTypeDefinitionsAndSelf().Any(i => i.FullName == fullTypeName);
        }

        /// <summary>
        /// Yields the id of the type, then the ids of its base types, nearest first.
        /// </summary>
        internal static IEnumerable<int> GetBaseTypeIdsAndSelf(this _TypeDefinition typeDef)
        {
            // A null BaseTypeIds counts as empty. Id 5 with BaseTypeIds [3, 1] yields 5, 3, 1.
            return new[] { typeDef.Id }.Concat(typeDef.BaseTypeIds ?? new int[0]);
        }
    }
}
