using FirstFloor.XamlSpy.Configuration;

namespace FirstFloor.XamlSpy.Platforms {
    /// <summary>
    /// Whether Silverlight apps are spied in the browser, their entry point rewritten as they load
    /// (the settings' Browser.RewriteEntrypoint), rather than by starting them with the spy.
    /// </summary>
    public class BrowserMode {
        public static readonly BrowserMode Instance = new BrowserMode();

        private BrowserMode() {
        }

        public bool IsEnabled {
            get { return Config.Load().Browser.RewriteEntrypoint; }
        }
    }
}
