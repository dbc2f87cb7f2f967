/*
 * Two-member unit enum, where Pixel is the zero default.
 */
namespace FirstFloor.XamlSpy.UI.LayoutGrid
{
    enum NumberUnit
    {
        Pixel,
        Percentage
    }
}
