namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Texts of the view models (a class, so no namespace of this name may be declared).
    /// </summary>
    internal static class Resources
    {
        public const string Total = "Total";
    }
}
