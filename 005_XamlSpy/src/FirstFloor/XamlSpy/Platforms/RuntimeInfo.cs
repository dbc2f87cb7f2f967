using System.IO;
using Microsoft.Win32;
using FirstFloor.XamlSpy.Win32;

namespace FirstFloor.XamlSpy.Platforms {
    /// <summary>
    /// A platform runtime installed on this machine.
    /// </summary>
    public class RuntimeInfo {
        private RuntimeInfo(string binFolder) {
            this.BinFolder = binFolder;
        }

        /// <summary>
        /// The installed Silverlight runtime (the Version its installer writes, in its folder under
        /// the 32-bit program files), or null.
        /// </summary>
        public static RuntimeInfo Silverlight {
            get {
                string version;
                using (RegistryKey key = RegistryUtility.OpenLocalMachine32()) {
                    if (!RegistryUtility.TryGetValue(key, @"SOFTWARE\Microsoft\Silverlight", "Version", out version, false))
                        return null;
                }
                string folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86), "Microsoft Silverlight", version);
                return Directory.Exists(folder) ? new RuntimeInfo(folder + Path.DirectorySeparatorChar) : null;
            }
        }

        /// <summary>
        /// The runtime's folder, ending with a separator.
        /// </summary>
        public string BinFolder { get; private set; }
    }
}
