namespace FirstFloor.XamlSpy.Xaml {
    /// <summary>
    /// Xml Namespace and Assembly notation form XAML
    /// </summary>
    public struct ClrNamespace {
        /// <summary>
        /// Xml Namespace.
        /// </summary>
        public string Namespace { get; set; }

        /// <summary>
        /// Assembly name or empty string.
        /// </summary>
        public string Assembly { get; set; }
    }
}
