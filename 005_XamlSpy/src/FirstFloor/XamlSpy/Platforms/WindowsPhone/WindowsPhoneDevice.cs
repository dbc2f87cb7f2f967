namespace FirstFloor.XamlSpy.Platforms.WindowsPhone
{
	/// <summary>
	/// A phone device or emulator. Its fields are set only through the internal setters.
	/// </summary>
	public class WindowsPhoneDevice
	{
		string id;
		public string Id
		{
			get { return id; }
		}
		internal void SetId(string value)
		{
			id = value;
		}

		string name;
		public string Name
		{
			get { return name; }
		}
		internal void SetName(string value)
		{
			name = value;
		}

		bool isEmulator;
		public bool IsEmulator
		{
			get { return isEmulator; }
		}
		internal void SetIsEmulator(bool value)
		{
			isEmulator = value;
		}

		WindowsPhonePlatform platform;
		public WindowsPhonePlatform Platform
		{
			get { return platform; }
		}
		internal void SetPlatform(WindowsPhonePlatform value)
		{
			platform = value;
		}

		public override string ToString()
		{
			// Returns null when no name has been set.
			return this.Name;
		}
	}
}
