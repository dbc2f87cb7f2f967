using System;
using System.Globalization;
using System.IO;
using FirstFloor.XamlSpy.IO;
using Ionic.Zip;

namespace FirstFloor.XamlSpy.Platforms.Packaging {

    /// <summary>
    /// An app package (.xap): a zip file whose entries are the app's files. Like the
    /// <see cref="ZipFileSystem"/>, only the path is kept and every call reopens the archive.
    /// </summary>
    public class Package {
        string filePath;
        Uri source;

        Package(string filePath) {
            this.filePath = filePath;
            this.source = new Uri(filePath);
        }

        /// <summary>
        /// Gets the absolute location of the package file.
        /// </summary>
        public Uri Source {
            get { return source; }
        }

        /// <summary>
        /// Opens the package at the specified path. Throws when the file does not exist or is no zip file.
        /// </summary>
        public static Package Create(string filePath) {
            if (filePath == null) {
                throw new ArgumentNullException("filePath");
            }
            if (!File.Exists(filePath)) {
                throw new FileNotFoundException(String.Format(CultureInfo.InvariantCulture, "The file '{0}' does not exist.", filePath), filePath);
            }
            if (!ZipFile.IsZipFile(filePath)) {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The file '{0}' is not a zip file.", filePath));
            }
            return new Package(Path.GetFullPath(filePath));
        }

        public static bool IsZipFile(string filePath) {
            return File.Exists(filePath) && ZipFile.IsZipFile(filePath);
        }

        /// <summary>
        /// Entry names are matched without regard to case, with either '/' or '\' as the separator.
        /// </summary>
        public bool ContainsEntry(string entryName) {
            using (var zip = ZipFile.Read(filePath)) {
                return zip[entryName] != null;
            }
        }

        /// <summary>
        /// Returns the entry's contents in a stream of its own, which stays readable after the archive is closed.
        /// </summary>
        public Stream OpenRead(string entryName) {
            using (var zip = ZipFile.Read(filePath)) {
                var entry = zip[entryName];
                if (entry == null) {
                    throw new FileNotFoundException(String.Format(CultureInfo.InvariantCulture, "'{0}' could not be located in '{1}'.", entryName, filePath), entryName);
                }
                var result = new MemoryStream();
                entry.Extract(result);
                result.Position = 0;
                return result;
            }
        }

        /// <summary>
        /// Copies the entry to a new folder in the temp storage, under the entry's own file name, and
        /// returns the full path of the copy.
        /// </summary>
        public string ExtractEntryToTempStorage(string entryName) {
            var storage = DiskStorage.RootStorage.CreateSubStorage();
            var fileName = Path.GetFileName(entryName.Replace('\\', '/'));
            using (var input = OpenRead(entryName))
            using (var output = storage.CreateFile(fileName)) {
                input.CopyTo(output);
            }
            return storage.GetFullPath(fileName);
        }
    }
}
