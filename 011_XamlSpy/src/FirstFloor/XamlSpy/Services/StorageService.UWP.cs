/*
 * Describes three storage roots and writes bytes into a file under one of them. It returns the
 * file's root-relative path and reports whether the file counted as new or replaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Windows.ApplicationModel.Appointments;
using Windows.Storage;
using FirstFloor.XamlSpy.IO;

namespace FirstFloor.XamlSpy.Services {
	partial class StorageService {
		IEnumerable<VirtualFileSystemInfo> GetRoots() {
			yield return CreateRootInfo(0, EncodedStringLookup.Get(-537328925), long.MaxValue, long.MaxValue);
			// The roaming root's first size value is the quota times 1024; the other two roots
			// pass long.MaxValue for both values.
			yield return CreateRootInfo(1, EncodedStringLookup.Get(-537328913), (long)ApplicationData.Current.RoamingStorageQuota * 1024L, 0L);
			yield return CreateRootInfo(2, EncodedStringLookup.Get(-537328935), long.MaxValue, long.MaxValue);
		}

		public async Task<string> CopyFrom(int rootIndex, string dstPath, byte[] replaceContent, CreationCollisionOption option) {
			var root = FileEntryLoaders.GetRootFolder(rootIndex);
			var directory = Path.GetDirectoryName(dstPath);
			var folder = await FileEntryLoaders.GetFolderAsync(root, directory);
			var fname = Path.GetFileName(dstPath);
			// Depending on option, this may open an existing file rather than create a new one.
			var file = await folder.CreateFileAsync(fname, option);
			bool isNotReplacement = false;
			using (var s = await file.OpenStreamForWriteAsync()) {
				// A zero-length stream counts as an insertion; an existing file with content
				// counts as a replacement.
				isNotReplacement = s.Length == 0;
				// The write appends after any existing bytes instead of overwriting them.
				s.Seek(0, SeekOrigin.End);
				s.Write(replaceContent, 0, replaceContent.Length);
			}
			// The same relative path is passed to the insert or replace notification and returned
			// to the caller.
			var virtualPath = IOUtility.GetRelativePath(root.Path, file.Path);
			if (isNotReplacement){
				FileInserted(rootIndex, virtualPath);
			}
			else
				FileReplaced(rootIndex, virtualPath);
			return virtualPath;
		}
	}
}
