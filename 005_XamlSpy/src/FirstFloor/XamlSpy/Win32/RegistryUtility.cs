using Microsoft.Win32;

namespace FirstFloor.XamlSpy.Win32 {
	/// <summary>
	/// Reads settings of installed products from the registry.
	/// </summary>
	public static class RegistryUtility {
		/// <summary>
		/// Opens HKEY_LOCAL_MACHINE in its 32-bit view, where 32-bit installers write, whatever the
		/// bitness of the current process.
		/// </summary>
		public static RegistryKey OpenLocalMachine32() {
			return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
		}

		/// <summary>
		/// Reads a value of a sub key. Returns false when the sub key or the value is missing, or the
		/// value is not of type T.
		/// </summary>
		public static bool TryGetValue<T>(RegistryKey key, string subKeyName, string valueName, out T value, bool expandEnvironmentNames) {
			value = default(T);
			using (RegistryKey subKey = key.OpenSubKey(subKeyName)) {
				if (subKey == null)
					return false;
				object data = subKey.GetValue(valueName, null, expandEnvironmentNames ? RegistryValueOptions.None : RegistryValueOptions.DoNotExpandEnvironmentNames);
				if (!(data is T))
					return false;
				value = (T)data;
				return true;
			}
		}
	}
}
