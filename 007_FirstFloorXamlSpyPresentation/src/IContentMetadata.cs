namespace FirstFloor.XamlSpy.Presentation
{
	/// <summary>
	/// Exposes the metadata of a content page.
	/// </summary>
	public interface IContentMetadata
	{
		/// <summary>
		/// Gets the resource URI of the content page.
		/// </summary>
		string ContentUri { get; }
	}
}
