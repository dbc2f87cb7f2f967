/*
 * Flags for copying a file locally, optionally as a writable copy.
 */
using System;

namespace FirstFloor.XamlSpy.IO {
    [Flags]
    public enum LocalFileOptions {
        None = 0,
        CreateLocalCopy = 1,
        CreateWritableLocalCopy = 2
    }
}
