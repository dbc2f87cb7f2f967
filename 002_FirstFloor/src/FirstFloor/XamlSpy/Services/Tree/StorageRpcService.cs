/*
 * Returns one page of a storage entry's bytes over RPC. StorageTreeService turns the key into a
 * stream, the requested slice is copied out, and the full stream length is sent back too, so the
 * caller can work out how many pages exist.
 */
using System;
using System.IO;
using System.Windows;
using FirstFloor.XamlSpy.IO;

namespace FirstFloor.XamlSpy.Services.Tree {
    class StorageRpcService : NamedService, IRpcService {
        [System.Reflection.Obfuscation(Feature = "renaming")]
        public _FilePage ReadFilePage(string key, int pageIndex, int pageSize) {
            if (pageIndex < 0)
                throw new ArgumentOutOfRangeException("pageIndex");
            if (pageSize < 1)
                throw new ArgumentOutOfRangeException("pageSize");
            using (var stream = ServiceProvider.GetService<StorageTreeService>().OpenRead(key)) {
                // Example: pageIndex 2 and pageSize 100 on a 250-byte stream give skip 200 and a
                // 50-byte array. A skip at or past the end returns an empty array.
                var skip = pageIndex * pageSize;
                var data = new byte[0];
                if (skip < stream.Length) {
                    data = new byte[Math.Min(pageSize, stream.Length - skip)];
                    stream.Seek(skip, SeekOrigin.Begin);
                    int offset = 0;
                    int read;
                    // Read may return fewer bytes than asked for, so the loop keeps going until
                    // the array is full or the stream ends.
                    while (offset < data.Length && (read = stream.Read(data, offset, data.Length - offset)) > 0) {
                        offset += read;
                    }
                }
                return new _FilePage {Data = data, TotalFileSize = stream.Length};
            }
        }
    }
}
