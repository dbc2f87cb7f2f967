using System;

namespace FirstFloor.XamlSpy {
	/// <summary>
	/// Specifies how a selected object is highlighted.
	/// </summary>
	[Flags]
	public enum SelectionOptions {
		None = 0,
		Browsing = 1,
		Animate = 2,
		Stroke = 4,
		Fill = 8,
		Inverted = 16,
		Tooltip = 32,
		Default = Stroke | Inverted
	}
}
