namespace FirstFloor.XamlSpy.ComponentModel
{
    /// <summary>
    /// The categories the property grid groups rows by.
    /// </summary>
    public static class Categories
    {
        public const string Miscellaneous = "Misc";
        public const string Brushes = "Brushes";
        public const string Attached = "Attached Properties";
    }
}
