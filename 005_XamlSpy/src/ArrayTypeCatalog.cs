using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using FirstFloor.XamlSpy.Networking;

/// <summary>
/// Writes and reads the messages of the object generation's wire: a 4-byte little-endian length,
/// then the message as DataContract XML. The known types are listed below.
/// </summary>
internal sealed partial class ArrayTypeCatalog {
	private DataContractSerializer serializer;
	private object syncRoot = new object();

	public ArrayTypeCatalog() {
		this.serializer = new DataContractSerializer( typeof( object ), GetKnownTypes() );
	}

	public byte[] SerializeWithLengthPrefix( object o ) {
		if( o == null )
			throw new ArgumentNullException( "o" );

		using( var ms = new MemoryStream() ) {
			// reserve 4 bytes for the length
			ms.Seek( 4, SeekOrigin.Begin );
			lock( this.syncRoot ) {
				this.serializer.WriteObject( ms, o );
			}

			var size = (int)ms.Position - 4;
			ms.Seek( 0, SeekOrigin.Begin );
			ms.Write( BitConverter.GetBytes( size ), 0, 4 );
			return ms.ToArray();
		}
	}

	/// <summary>
	/// Reads the messages that the received data completes; a message split over several
	/// receives is collected in the state. The handler gets each message and its size.
	/// </summary>
	public void ParseMessages( byte[] data, ReceiveState state, Action<object, long> messageHandler ) {
		if( data == null )
			throw new ArgumentNullException( "data" );
		if( state == null )
			throw new ArgumentNullException( "state" );

		int position = 0;
		while( position < data.Length ) {
			if( !state.MessageSize.HasValue ) {
				int count = Math.Min( data.Length - position, 4 - state.MessageSizeBuffer.Count );
				state.MessageSizeBuffer.AddRange( data.Skip( position ).Take( count ) );
				position += count;

				if( state.MessageSizeBuffer.Count == 4 ) {
					state.MessageSize = BitConverter.ToUInt32( state.MessageSizeBuffer.ToArray(), 0 );
					state.MessageSizeBuffer.Clear();
				}
			}
			else {
				int count = (int)Math.Min( data.Length - position, state.MessageSize.Value - state.MessageBuffer.Length );
				state.MessageBuffer.Write( data, position, count );
				position += count;
			}

			if( state.MessageSize.HasValue && state.MessageBuffer.Length == state.MessageSize.Value ) {
				long size = state.MessageSize.Value;
				object message;
				state.MessageBuffer.Seek( 0, SeekOrigin.Begin );
				lock( this.syncRoot ) {
					message = this.serializer.ReadObject( state.MessageBuffer );
				}
				state.Clear();
				messageHandler( message, size );
			}
		}
	}

	/// <summary>
	/// The transfer classes (named with a leading '_'): this assembly holds the P2P generation's
	/// contracts too, some of the same short names.
	/// </summary>
	private static bool IsKnownType( Type type ) {
		return type.Name.StartsWith( "_" ) && Attribute.IsDefined( type, typeof( DataContractAttribute ), false );
	}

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
