namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Names of the UI frameworks whose trees the explorer shows.
    /// </summary>
    public static class Framework
    {
        public const string Automation = "UI Automation";
        public const string VisualTree = "Visual Tree";
    }
}
