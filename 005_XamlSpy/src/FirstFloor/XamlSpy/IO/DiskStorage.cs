/*
 * Manages scratch folders under the system temp path. The static root folder is created, or
 * cleaned if it already exists, when the root instance is built. The root hands out sub-storages
 * named by new GUIDs, by given names or by ids, and each sub-storage constructor creates its
 * folder at once. Each storage resolves relative paths beneath its own folder to create files and
 * folders.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace FirstFloor.XamlSpy.IO {
	public class DiskStorage {
		private readonly string _RootDir;

		private DiskStorage() {
			_RootDir = Path.Combine(Path.GetTempPath(), ResourceStrings.aci(-775513012));
			if (Directory.Exists(_RootDir)) {
				// An existing root is kept and only swept of old entries in the background, so the
				// constructor does not wait on deletions.
				this.ClearAsync();
			} else {
				Directory.CreateDirectory(_RootDir);
			}
		}

		private DiskStorage(DiskStorage root, string dir) {
			_RootDir = Path.Combine(root._RootDir, dir);
			Directory.CreateDirectory(_RootDir);
		}

		private static readonly DiskStorage _Root = new DiskStorage();
		public static DiskStorage RootStorage { get { return _Root; } }

		/// <summary>
		/// The full path of this storage's folder.
		/// </summary>
		public string Folder { get { return _RootDir; } }

		public void ClearAsync() {
			// Entries are listed now, on the calling thread; only the deletion runs on a task, and
			// nothing awaits or observes it.
			var directories = Directory.GetDirectories(_RootDir);
			var files = Directory.GetFiles(_RootDir);
			// don't delete last 12 hours
			var after = DateTime.Now.AddHours(-12);
			Task.Factory.StartNew(() => {
				foreach (var dir in directories) {
					try {
						// An entry that is locked or denied is skipped, so one failure does not
						// stop the rest of the sweep.
						if (Directory.GetLastWriteTime(dir) < after)
							Directory.Delete(dir, true);
					} catch (IOException) {
					} catch (UnauthorizedAccessException) {
					}
				}
				foreach (var file in files) {
					try {
						if (File.GetLastWriteTime(file) < after)
							File.Delete(file);
					} catch (IOException) {
					} catch (UnauthorizedAccessException) {
					}
				}
			}, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
		}

		/// <summary>
		/// For example, GetNewName(".png") gives a fresh GUID string followed by ".png", so the
		/// extension must carry its own dot.
		/// </summary>
		public string GetNewName(string extension = null) {
			var name = Guid.NewGuid().ToString();
			if (extension != null)
				return name + extension;
			return name;
		}

		public DiskStorage CreateSubStorage() {
			return new DiskStorage(this, GetNewName());
		}

		public DiskStorage CreateSubStorage(string folderName) {
			return new DiskStorage(this, folderName);
		}

		/// <summary>
		/// The sub-storage of the id: the same folder for the same id, in this run and the next.
		/// </summary>
		public DiskStorage GetOrCreateSubStorage(Guid id) {
			return new DiskStorage(this, id.ToString());
		}

		public string GetFullPath(string relativePath) {
			// Rooted paths are rejected because Path.Combine would return them unchanged and leave
			// this folder.
			if (Path.IsPathRooted(relativePath))
				throw new ArgumentException(ErrorMessages.bzv());
			return Path.Combine(_RootDir, relativePath);
		}

		public Stream CreateFile(string relativeFilePath) {
			var fullPath = GetFullPath(relativeFilePath);
			IOUtility.EnsureParentFolderExists(fullPath);
			// clear readonly flags
			if (File.Exists(fullPath)) {
				File.SetAttributes(fullPath, FileAttributes.Normal);
			}
			// File.Create truncates a file that already exists.
			return File.Create(fullPath);
		}

		public void CreateFolder(string relativeFolderPath) {
			Directory.CreateDirectory(GetFullPath(relativeFolderPath));
		}

		public void WriteAllText(string relativeFilePath, string contents) {
			// Disposing the writer also closes the stream that CreateFile returned.
			using (var writer = new StreamWriter(CreateFile(relativeFilePath))) {
				writer.Write(contents);
			}
		}
	}
}
