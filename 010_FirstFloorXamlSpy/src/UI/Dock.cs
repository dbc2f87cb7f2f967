namespace FirstFloor.XamlSpy.UI
{
    /// <summary>
    /// The edge of the view a ruler is docked to.
    /// </summary>
    public enum Dock
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
