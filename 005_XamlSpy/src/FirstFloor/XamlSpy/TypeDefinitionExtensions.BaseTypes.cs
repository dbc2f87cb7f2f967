using System;
using System.Collections.Generic;
namespace FirstFloor.XamlSpy {
	public static partial class TypeDefinitionExtensions {
		/// <summary>
		/// Enumerates base types of a specified type, excluding the type itself.
		/// </summary>
		/// <param name="type">Declaring type.</param>
		/// <returns>Enumerator of base types.</returns>
		public static IEnumerable<TypeDefinition> GetBaseTypes( this TypeDefinition type ) {
			// Checked when enumeration starts rather than at the call, because the method is an
			// iterator.
			if( type == null ) {
				throw new ArgumentNullException( "type" );
			}
			// Starts at the base, so a type without a base yields an empty sequence.
			for( type = type.BaseTypeDefinition; type != null; type = type.BaseTypeDefinition ) {
				yield return type;
			}
		}
		/// <summary>
		/// Enumerates a specified type and its base types.
		/// </summary>
		/// <param name="type">Declaring type.</param>
		/// <returns>Enumerator of the type and its base types.</returns>
		public static IEnumerable<TypeDefinition> EnumerateBaseTypes( this TypeDefinition type ) {
			if( type == null ) {
				throw new ArgumentNullException( "type" );
			}
			// Yields the type itself first, then each base type, ending at the root.
			for( ; type != null; type = type.BaseTypeDefinition ) {
				yield return type;
			}
		}
	}
}
