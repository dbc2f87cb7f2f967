using System;

namespace FirstFloor.XamlSpy {
	/// <summary>
	/// Specifies which object values are matched by a search.
	/// </summary>
	[Flags]
	public enum SearchTargets {
		None = 0,
		DisplayName = 1,
		Name = 2,
		All = DisplayName | Name
	}
}
