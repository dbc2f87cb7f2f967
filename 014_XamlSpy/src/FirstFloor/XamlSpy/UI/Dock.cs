
/*
 * Four sides to dock to, numbered 0 to 3 from Left.
 */
namespace FirstFloor.XamlSpy.UI
{
    public enum Dock
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
