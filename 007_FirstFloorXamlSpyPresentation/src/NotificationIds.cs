namespace FirstFloor.XamlSpy.Presentation
{
	/// <summary>
	/// Provides common notification ids.
	/// </summary>
	public static class NotificationIds
	{
		/// <summary>
		/// Indicates a miscellaneous error.
		/// </summary>
		public const int MiscError = 1;

		/// <summary>
		/// Indicates a debug connection error.
		/// </summary>
		public const int ConnectionError = 2;

		/// <summary>
		/// Indicates a decompile error.
		/// </summary>
		public const int DecompileError = 3;

		/// <summary>
		/// Indicates a file access error.
		/// </summary>
		public const int FileSystemError = 4;

		/// <summary>
		/// Indicates a file service error.
		/// </summary>
		public const int FileServiceError = 5;

		/// <summary>
		/// Indicates an automation error.
		/// </summary>
		public const int AutomationError = 6;

		/// <summary>
		/// Indicates an app error.
		/// </summary>
		public const int AppError = 7;

		/// <summary>
		/// Indicates no debug app could be found.
		/// </summary>
		public const int NoApps = 8;

		/// <summary>
		/// Indicates an update is available.
		/// </summary>
		public const int UpdateAvailable = 9;

		/// <summary>
		/// Indicates the express edition is used.
		/// </summary>
		public const int ExpressEdition = 10;

		/// <summary>
		/// Indicates a progress bar.
		/// </summary>
		public const int Progress = 11;
	}
}
