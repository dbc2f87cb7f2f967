using System.Diagnostics;

namespace FirstFloor.XamlSpy.Win32 {
    /// <summary>
    /// Windows' own ways of starting things.
    /// </summary>
    internal static class NativeMethods {
        /// <summary>
        /// Starts a Windows Store app by its place in the shell's apps folder
        /// ("shell:appsfolder\family!app"), as the Start screen does.
        /// </summary>
        public static void LaunchMetroApplication(string applicationId) {
            Process.Start(new ProcessStartInfo("explorer.exe", applicationId) { UseShellExecute = true });
        }
    }
}
