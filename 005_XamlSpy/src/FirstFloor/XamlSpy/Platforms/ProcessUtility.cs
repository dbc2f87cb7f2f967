using System.Diagnostics;
using FirstFloor.XamlSpy.Configuration;

namespace FirstFloor.XamlSpy.Platforms {
    /// <summary>
    /// How a program is started.
    /// </summary>
    public class ProcessStartData {
        public string FileName { get; set; }

        public string Arguments { get; set; }

        public bool Hidden { get; set; }

        public bool UseShellExecute { get; set; }
    }

    /// <summary>
    /// Starts programs and the browser.
    /// </summary>
    public static class ProcessUtility {
        public static Process StartProcess(ProcessStartData data) {
            var info = new ProcessStartInfo(data.FileName, data.Arguments ?? string.Empty) {
                UseShellExecute = data.UseShellExecute,
                CreateNoWindow = data.Hidden,
                WindowStyle = data.Hidden ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal
            };
            return Process.Start(info);
        }

        /// <summary>
        /// Opens the page, or file, in the program this machine opens it with; null opens the home
        /// page of the settings (Browser).
        /// </summary>
        public static void StartBrowser(string url) {
            StartProcess(new ProcessStartData { FileName = url ?? Config.Load().Browser.HomePageUrl, UseShellExecute = true });
        }
    }
}
