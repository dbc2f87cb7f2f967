using System.IO;

namespace FirstFloor.XamlSpy.IO {
	// The folder helpers of IOUtility (IOUtility.cs holds the rest).
	public partial class IOUtility {
		public static void EnsureParentFolderExists(string filePath) {
			EnsureFolderExists(Path.GetDirectoryName(filePath));
		}

		public static void EnsureFolderExists(string folderPath) {
			if (!Directory.Exists(folderPath)) {
				Directory.CreateDirectory(folderPath);
			}
		}
	}
}
