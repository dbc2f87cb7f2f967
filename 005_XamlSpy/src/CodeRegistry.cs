using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Holds code entries as public fields.
/// </summary>
internal sealed class CodeRegistry {
	public IEnumerable<CodeEntry> GetEntries() {
		// Every declared public instance field is cast to CodeEntry, so adding a field of any
		// other type makes enumeration throw.
		foreach( var field in typeof( CodeRegistry ).GetFields( BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public ) ) {
			yield return (CodeEntry)field.GetValue( this );
		}
	}
}
