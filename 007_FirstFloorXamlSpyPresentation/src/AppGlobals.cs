namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// What the application is: its name, and whether it runs as a server or from the command line
    /// (then it shows no files of this machine). The view models run in the desktop's window.
    /// </summary>
    internal static class AppGlobals
    {
        public const string ApplicationName = "XAML Spy";

        public static bool IsServerOrCommandLine
        {
            get { return false; }
        }
    }
}
