using System;

namespace FirstFloor.XamlSpy {
	/// <summary>
	/// Describes features of a remote type.
	/// </summary>
	[Flags]
	public enum TypeDefinitionFeatures {
		None = 0,
		IsNullable = 1,
		IsDynamic = 2,
		IsPrimitive = 4,
		IsVisual = 8
	}
}
