/*
 * Window chrome choice: single border, none, or borderless with rounded corners.
 */
namespace FirstFloor.XamlSpy.Platforms.Packaging {
    public enum WindowStyle {
        SingleBorderWindow,
        None,
        BorderlessRoundCornersWindow,
    }
}
