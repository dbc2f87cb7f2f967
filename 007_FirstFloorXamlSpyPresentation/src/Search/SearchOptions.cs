using System;

namespace FirstFloor.XamlSpy.Presentation.Search
{
	/// <summary>
	/// Configures the search.
	/// </summary>
	[Flags]
	public enum SearchOptions
	{
		/// <summary>
		/// No options.
		/// </summary>
		None = 0,

		/// <summary>
		/// Include the underlying package in the search
		/// </summary>
		IncludePackage = 1,

		/// <summary>
		/// Include the isolated storage files in the search
		/// </summary>
		IncludeStorage = 2,

		/// <summary>
		/// Include the user interface in the search
		/// </summary>
		IncludeUserInterface = 4,

		/// <summary>
		/// Include resource files in the search
		/// </summary>
		IncludeResources = 8,

		/// <summary>
		/// Include everything in the search
		/// </summary>
		All = IncludePackage | IncludeStorage | IncludeUserInterface | IncludeResources,
	};
}
