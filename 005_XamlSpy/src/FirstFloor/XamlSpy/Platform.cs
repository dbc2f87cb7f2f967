namespace FirstFloor.XamlSpy {
	public enum Platform {
		Silverlight,
		Windows,
		WindowsPhone,
		Wpf,
		Android,
		iOS
	}
}
