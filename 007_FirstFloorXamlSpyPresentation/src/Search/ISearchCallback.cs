namespace FirstFloor.XamlSpy.Presentation.Search
{
	/// <summary>
	/// Search process callback.
	/// </summary>
	public interface ISearchCallback
	{
		/// <summary>
		/// Gets a value indicating whether the search has been cancelled by the user.
		/// </summary>
		bool Cancel { get; }

		/// <summary>
		/// Notification for a text searching in a file section.
		/// </summary>
		/// <param name="filepath">The path of the file being processed.</param>
		/// <param name="section">The file section or null if the file does not support segments.</param>
		void NotifyProgress(string filepath, string section);
	}
}
