/*
 * Places a packaged app's window either at screen center or manually.
 */
namespace FirstFloor.XamlSpy.Platforms.Packaging {
    public enum WindowStartupLocation {
        CenterScreen,
        Manual,
    }
}
