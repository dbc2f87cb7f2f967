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
        MacOS = 8,
        // The build tasks' names (003, 004): a Windows Store app is a WinRT app; Silverlight 5 and 4
        // apps get a startup class in place of decorated XAML.
        WindowsStore = WinRt,
        Silverlight5 = 9,
        Silverlight4 = 10
    }
}
