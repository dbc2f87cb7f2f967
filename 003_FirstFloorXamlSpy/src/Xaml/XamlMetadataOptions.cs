namespace FirstFloor.XamlSpy.Xaml {

	/// <summary>
	/// Controls which servies the XamlMetadataAttribute should provide.
	/// </summary>
	[System.Flags]
	public enum XamlMetadataOptions
	{
		/// <summary>
		/// Provides no services.
		/// </summary>
		None = 0,
		/// <summary>
		/// Provides a member which sets the service provider.
		/// </summary>
		SetService = 1,
		/// <summary>
		/// Provides a method which will set the document line info using the provider passed to the SetService method.
		/// </summary>
		SetLineInfo = 2,
		/// <summary>
		/// Provides all supported metadata.
		/// </summary>
		All = 3
	}
}
