namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Categories of the members that the nodes add themselves.
    /// </summary>
    public static class DisplayCategories
    {
        public const string Connection = "Connection";
        public const string General = "General";
    }
}
