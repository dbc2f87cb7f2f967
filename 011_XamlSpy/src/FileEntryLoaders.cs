/*
 * Reads storage files for a file browser: GetEntry builds a metadata record with the file's
 * content type, size, times and path relative to a root folder, and GetPage returns one fixed-size
 * slice of the file's bytes with its total length.
 */
#region Using Directives

using System;
using System.IO;

using System.Threading.Tasks;
using Windows.Storage;

using FirstFloor.XamlSpy;
using FirstFloor.XamlSpy.IO;

#endregion

internal static partial class FileEntryLoaders {
    public static async Task<FileSystemEntry> GetEntry(StorageFolder root, StorageFile file) {
        if (root == null) {
            throw new ArgumentNullException(EncodedStringLookup.Get(-537323649));
        }
        if (file == null) {
            throw new ArgumentNullException(EncodedStringLookup.Get(-537323687));
        }

        string contentType;
        using (var stream = await file.OpenStreamForReadAsync()) {
            // The lambda hands back the already-open stream, which is disposed when this block
            // ends, so it is usable only during this call.
            contentType = MimeMapping.GetMimeType(file.Name, () => stream);
        }

        var properties = await file.GetBasicPropertiesAsync();
        return new FileSystemEntry {
            Path = IOUtility.GetRelativePath(root.Path, file.Path),
            IsFile = true,
            Size = (long)properties.Size,
            ContentType = contentType,
            CreationTime = file.DateCreated.DateTime,
            LastWriteTime = properties.DateModified.DateTime
        };
    }

    public static async Task<FilePage> GetPage(StorageFile file, int pageNumber, int pageSize) {
        using (var stream = await file.OpenStreamForReadAsync()) {
            // Pages are zero-based: with pageSize 100 and a 250-byte file, page 2 skips 200 and
            // reads 50 bytes, while page 3 skips 300 and returns an empty array.
            int skip = pageNumber * pageSize;
            byte[] data = new byte[0];

            if (skip < stream.Length) {
                long size = Math.Min(pageSize, stream.Length - skip);
                data = new byte[size];
                stream.Seek(skip, SeekOrigin.Begin);
                int offset = 0;
                int read;
                // Read can return fewer bytes than requested, so it repeats until the buffer is
                // full or the stream reports its end.
                while (offset < data.Length && (read = stream.Read(data, offset, data.Length - offset)) > 0) {
                    offset += read;
                }
            }

            return new FilePage {
                Data = data,
                TotalFileSize = stream.Length
            };
        }
    }
}
