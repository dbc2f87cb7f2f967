namespace FirstFloor.XamlSpy {
    /// <summary>
    /// Where a property value shown in the inspector came from.
    /// </summary>
    public enum PropertyValueSource {
        Unknown,
        Inherited,
        Local,
        LocalBinding,
    }
}
