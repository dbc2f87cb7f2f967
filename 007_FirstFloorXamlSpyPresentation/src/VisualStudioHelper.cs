using System.Linq;
using FirstFloor.XamlSpy.Win32;

namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Which editions of Visual Studio this machine has.
    /// </summary>
    internal static class VisualStudioHelper
    {
        /// <summary>
        /// The registry keys of the Express editions (for Windows, for Windows Phone, for Web,
        /// for Windows Desktop); each holds a key per installed version.
        /// </summary>
        private static readonly string[] ExpressKeys = { "VSWinExpress", "VPDExpress", "VWDExpress", "WDExpress" };

        public static bool IsAnyInstalledVisualStudioExpress()
        {
            using (var software = RegistryUtility.OpenLocalMachine32().OpenSubKey(@"SOFTWARE\Microsoft"))
            {
                return software != null && ExpressKeys.Any(name =>
                {
                    using (var key = software.OpenSubKey(name))
                    {
                        return key != null && key.SubKeyCount > 0;
                    }
                });
            }
        }
    }
}
