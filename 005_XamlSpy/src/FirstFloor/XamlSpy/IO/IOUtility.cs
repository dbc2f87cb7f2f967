/*
 * Static path helpers: the app folder under common application data, the install folder read from
 * the 32-bit local-machine registry view, folder creation, and path comparison. GetRelativePath
 * first checks IsBasePathOf, then cuts the base off the full path by length.
 */
using System;
using System.IO;
using Microsoft.Win32;
using FirstFloor.XamlSpy.Win32;

namespace FirstFloor.XamlSpy.IO {
	public partial class IOUtility {
		public static string GetAppDataFolder(string subFolder = null) {
			if (subFolder != null && Path.IsPathRooted(subFolder))
				throw new ArgumentException(ErrorMessages.mr());
			// A null subfolder becomes empty, so the combined path is the app folder itself.
			if (subFolder == null)
				subFolder = string.Empty;
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ResourceStrings.aci(-775515177), subFolder);
			if (!Directory.Exists(folder)) {
				Directory.CreateDirectory(folder);
			}
			return folder;
		}

		public static string GetXamlSpyInstallDir() {
			using (var key = RegistryUtility.OpenLocalMachine32()) {
				string dir;
				// If the value is absent, control falls through to the IOException below.
				if (RegistryUtility.TryGetValue<string>(key, ResourceStrings.aci(-775515160), ResourceStrings.aci(-775515259), out dir, true))
					return dir;
			}
			throw new IOException(ErrorMessages.nb());
		}

		public static void EnsureParentFolderExists(string filePath) {
			EnsureFolderExists(Path.GetDirectoryName(filePath));
		}

		public static void EnsureFolderExists(string folderPath) {
			if (!Directory.Exists(folderPath)) {
				Directory.CreateDirectory(folderPath);
			}
		}

		public static string GetRelativePath(string basePath, string fullPath) {
			if (IsBasePathOf(basePath, fullPath)) {
				if (basePath == fullPath)
					return string.Empty;
				int idx = basePath.Length;
				// An empty base splits into no segments, so it matches any path, and the whole
				// path comes back.
				if (idx == 0)
					return fullPath;
				// Unless basePath ends with one of these two strings, one extra character after
				// the base is skipped.
				if (!basePath.EndsWith(ResourceStrings.aci(-775515222)) && !basePath.EndsWith(ResourceStrings.aci(-775515230)))
					idx++;
				// This guards Substring when fullPath is just the base plus one trailing
				// character.
				if (idx >= fullPath.Length)
					return string.Empty;
				return fullPath.Substring(idx);
			} else {
				throw new ArgumentException(TextFormatter.Format(ErrorMessages.nj(), basePath, fullPath));
			}
		}

		public static bool IsBasePathOf(string basePath, string fullPath) {
			if (basePath == null)
				throw new ArgumentNullException(ResourceStrings.aci(-775512998));
			if (fullPath == null)
				throw new ArgumentNullException(ResourceStrings.aci(-775513007));
			string[] items = basePath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
			string[] fullItems = fullPath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
			// Segments are compared exactly, case-sensitively, with empty ones dropped. For
			// example, "C:\a\" and "C:/a/b" split to [C:, a] and [C:, a, b], which match.
			if (items.Length <= fullItems.Length) {
				for (int i = 0; i < items.Length; i++) {
					if (items[i] != fullItems[i])
						return false;
				}
				return true;
			}
			return false;
		}
	}
}
