namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Values are explicit. Silverlight is zero, so an unset value reads as Silverlight.
    /// </summary>
    public enum Platform
    {
        Silverlight = 0,
        WindowsPhone = 1,
        WinRt = 2,
        Wpf = 3,
        Xbox360 = 4,
        XboxOne = 5,
        Android = 6,
        IOS = 7,
        MacOS = 8
    }
}
