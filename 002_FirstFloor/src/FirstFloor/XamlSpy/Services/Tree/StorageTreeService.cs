/*
 * Exposes the application's base directory as a single file storage with the id "package". Its
 * roots are the entries that storage lists for an empty path.
 */
namespace FirstFloor.XamlSpy.Services.Tree
{
    using System;
    using System.Collections.Generic;
    using FirstFloor.XamlSpy.IO;

    class StorageTreeService : StorageTreeServiceBase
    {
        private const string IdPackage = "package";

        public override IEnumerable<FileSystemEntry> GetRootObjects()
        {
            return this.GetStorage(IdPackage).GetEntries(string.Empty);
        }

        protected override FileStorage GetStorage(string storageId)
        {
            // A new FileStorage is built on every call, whatever storageId is passed; nothing is
            // cached.
            return new FileStorage
            {
                StorageId = storageId,
                Name = "Package",
                FullPath = AppDomain.CurrentDomain.BaseDirectory,
            };
        }
    }
}
