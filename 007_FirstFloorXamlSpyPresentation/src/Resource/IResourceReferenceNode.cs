using FirstFloor.XamlSpy.Xaml;

namespace FirstFloor.XamlSpy.Presentation.Resource
{
	/// <summary>
	/// Provides additional information for <see cref="ResourceReference"/> (<see cref="ResourceDictioanryNode"/>, <see cref="ResourceReferenceNode"/>)
	/// </summary>
	public interface IResourceReferenceNode
	{
		/// <summary>
		/// Gets or sets the display name.
		/// </summary>
		string DisplayName { get; set; }

		/// <summary>
		/// Retrieves display name of the parent <see cref="ResourceDictionaryNode"/> resource key.
		/// </summary>
		string ResourceKeyDisplayName { get; }

		/// <summary>
		/// Gets the file and line of the resource in the source code, if known.
		/// </summary>
		string SourceCodeDisplayName { get; }
	}
}
