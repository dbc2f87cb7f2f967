using System;

namespace FirstFloor.XamlSpy.Presentation
{
	/// <summary>
	/// Describes what a node provides.
	/// </summary>
	[Flags]
	public enum NodeCapabilities
	{
		/// <summary>
		/// No capabilities.
		/// </summary>
		None = 0,

		/// <summary>
		/// Provides child nodes.
		/// </summary>
		Nodes = 1,

		/// <summary>
		/// Provides properties.
		/// </summary>
		Properties = 2,

		/// <summary>
		/// Provides content.
		/// </summary>
		Content = 4,

		/// <summary>
		/// Provides statistics.
		/// </summary>
		Statistics = 8,

		/// <summary>
		/// Provides everything.
		/// </summary>
		All = Nodes | Properties | Content | Statistics,
	}
}
