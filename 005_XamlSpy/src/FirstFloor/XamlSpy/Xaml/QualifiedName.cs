namespace FirstFloor.XamlSpy.Xaml {
    /// <summary>
    /// A XAML name with its prefix: "x:Key" has prefix "x" and local name "Key".
    /// </summary>
    public class QualifiedName {
        public string Prefix { get; set; }

        public string LocalName { get; set; }

        public override string ToString() {
            return Prefix == null ? LocalName : Prefix + ":" + LocalName;
        }
    }
}
