/*
 * Bit flags for what an app manager supports: querying activated or installed apps, and loading
 * from disk.
 */
using System;

namespace FirstFloor.XamlSpy.Platforms {
    [Flags]
    public enum AppManagerCapabilities {
        None = 0,
        QueryActivatedApps = 1,
        QueryInstalledApps = 2,
        LoadFromDisk = 4,
    }
}
