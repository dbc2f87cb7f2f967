namespace FirstFloor.XamlSpy {
	/// <summary>
	/// Specifies the kind of a change in an object tree.
	/// </summary>
	public enum TreeChangeType {
		Add,
		Remove
	}
}
