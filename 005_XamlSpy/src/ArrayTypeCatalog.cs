using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Lists the types and array types known to the serializer.
/// </summary>
internal sealed partial class ArrayTypeCatalog {
	public static IEnumerable<Type> GetKnownTypes() {
		// Each exported known type is listed together with its array form so values of either
		// shape can be deserialized; a type that is already an array is not wrapped again.
		foreach( var type in typeof( ArrayTypeCatalog ).Assembly.GetExportedTypes().Where( IsKnownType ) ) {
			if( !type.IsArray ) {
				yield return type.MakeArrayType();
			}
			yield return type;
		}
		// Arrays of primitives and common framework types, which are not exported from this
		// assembly and would otherwise be unknown to the serializer.
		yield return typeof( bool[] );
		yield return typeof( byte[] );
		yield return typeof( char[] );
		yield return typeof( DateTime[] );
		yield return typeof( decimal[] );
		yield return typeof( double[] );
		yield return typeof( Guid[] );
		yield return typeof( short[] );
		yield return typeof( int[] );
		yield return typeof( long[] );
		yield return typeof( sbyte[] );
		yield return typeof( float[] );
		yield return typeof( string[] );
		yield return typeof( TimeSpan[] );
		yield return typeof( ushort[] );
		yield return typeof( uint[] );
		yield return typeof( ulong[] );
		yield return typeof( object[] );
	}
}
