using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Ionic.Zip;

namespace FirstFloor.XamlSpy.IO {
	// The file system helpers of IOUtility: opening a folder or zip file as a virtual file system,
	// and the rules of the local file search.
	public partial class IOUtility {
		/// <summary>
		/// A folder opens as a LocalFileSystem, a zip file (a .xap, an .appx) as a read-only
		/// ZipFileSystem.
		/// </summary>
		public static IVirtualFileSystem CreateFileSystem(string path, bool readOnly, LogicalFileSystemType logicalType) {
			if (path == null)
				throw new ArgumentNullException("path");
			if (Directory.Exists(path))
				return new LocalFileSystem(path, readOnly, logicalType);
			if (File.Exists(path) && ZipFile.IsZipFile(path))
				return new ZipFileSystem(path, logicalType);
			throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "'{0}' is neither a folder nor a zip file.", path));
		}

		/// <summary>
		/// The folder or file at the path, or null where there is none.
		/// </summary>
		public static FileSystemInfo GetFolderOrFileInfo(string fullPath) {
			if (Directory.Exists(fullPath))
				return new DirectoryInfo(fullPath);
			if (File.Exists(fullPath))
				return new FileInfo(fullPath);
			return null;
		}

		/// <summary>
		/// The path with " (2)", " (3)"... before its extension, the first that is free.
		/// </summary>
		public static string GetUniqueFilePath(string path) {
			string folder = Path.GetDirectoryName(path);
			string name = Path.GetFileNameWithoutExtension(path);
			string extension = Path.GetExtension(path);
			for (int i = 2; ; i++) {
				string candidate = Path.Combine(folder, string.Format(CultureInfo.InvariantCulture, "{0} ({1}){2}", name, i, extension));
				if (!File.Exists(candidate) && !Directory.Exists(candidate))
					return candidate;
			}
		}

		/// <summary>
		/// A name for a new folder or file: not empty, no characters a file name can't hold.
		/// </summary>
		public static void VerifyValidFileName(string name) {
			if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1 || name == "." || name == "..")
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid name for a folder or file.", name));
		}

		/// <summary>
		/// Wildcards (* and ?) matched, in any case, against the entry's name, or against its path
		/// below the scope where the expression has a folder part ("Data\*.xml"). The scope itself
		/// never matches.
		/// </summary>
		public static bool MatchesPattern(string expression, string path, string scope) {
			string relativePath = scope != null && IsBasePathOf(scope, path) ? GetRelativePath(scope, path) : Path.GetFileName(path);
			if (string.IsNullOrEmpty(relativePath))
				return false;
			bool withFolder = expression.IndexOfAny(new[] { '\\', '/' }) != -1;
			string text = withFolder ? relativePath.Replace('\\', '/') : Path.GetFileName(relativePath);
			string pattern = "^" + Regex.Escape(expression.Replace('\\', '/')).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
			return Regex.IsMatch(text, pattern, RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// A file within the sizes, and an entry not accessed, written or created before the given
		/// times; a condition that is null holds for all.
		/// </summary>
		public static bool MatchesContentConditions(long? maxSize, long? minSize, DateTime? lastAccessTime, DateTime? lastWriteTime, DateTime? creationTime, string path) {
			var info = GetFolderOrFileInfo(path);
			if (info == null)
				return false;
			var file = info as FileInfo;
			if (file != null && ((maxSize.HasValue && file.Length > maxSize.Value) || (minSize.HasValue && file.Length < minSize.Value)))
				return false;
			return (!lastAccessTime.HasValue || info.LastAccessTime >= lastAccessTime.Value)
				&& (!lastWriteTime.HasValue || info.LastWriteTime >= lastWriteTime.Value)
				&& (!creationTime.HasValue || info.CreationTime >= creationTime.Value);
		}

		/// <summary>
		/// A hidden folder (".git", a hidden system folder) is folded: the search doesn't enter it,
		/// unless it is the one named as the exception.
		/// </summary>
		public static bool IsFolderFolding(string folderPath, string exception) {
			var info = new DirectoryInfo(folderPath);
			if (exception != null && string.Equals(info.Name, exception, StringComparison.OrdinalIgnoreCase))
				return false;
			return info.Name.StartsWith(".", StringComparison.Ordinal) || (info.Attributes & FileAttributes.Hidden) != 0;
		}
	}
}
