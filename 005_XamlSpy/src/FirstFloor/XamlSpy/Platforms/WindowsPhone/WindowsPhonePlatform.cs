using System;

namespace FirstFloor.XamlSpy.Platforms.WindowsPhone
{
	/// <summary>
	/// Production or test platform.
	/// </summary>
	public class WindowsPhonePlatform
	{
		string id;
		/// <summary>
		/// Gets the ID of the platform. Either 'retail' or 'test'.
		/// </summary>
		public string Id
		{
			get { return id; }
		}
		internal void SetId(string value)
		{
			id = value;
		}

		string name;
		/// <summary>
		/// Gets the name of the platform.
		/// </summary>
		public string Name
		{
			get { return name; }
		}
		internal void SetName(string value)
		{
			name = value;
		}

		/// <summary>
		/// A platform version number, compared against the values in WindowsPhoneVersions.
		/// </summary>
		int version;
		/// <summary>
		/// Gets the version of the platform.
		/// </summary>
		public int Version
		{
			get { return version; }
		}
		internal void SetVersion(int value)
		{
			version = value;
		}

		/// <summary>
		/// Stays null until SetDevices is called. The array is exposed directly, not copied.
		/// </summary>
		WindowsPhoneDevice[] devices;
		/// <summary>
		/// Gets the connected devices.
		/// </summary>
		public WindowsPhoneDevice[] Devices
		{
			get { return devices; }
		}
		internal void SetDevices(WindowsPhoneDevice[] value)
		{
			devices = value;
		}
	}
}
