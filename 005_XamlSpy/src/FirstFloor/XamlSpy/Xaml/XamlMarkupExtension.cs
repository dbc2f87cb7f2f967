namespace FirstFloor.XamlSpy.Xaml {
    /// <summary>
    /// A markup extension in an attribute value, "{StaticResource Accent}": its type
    /// ("StaticResource"), the text after the type ("Accent") and its first argument's value.
    /// Empty (default) where a value is no markup extension.
    /// </summary>
    public struct XamlMarkupExtension {
        public static readonly XamlMarkupExtension Empty = new XamlMarkupExtension();

        public XamlMarkupExtension(string extensionType, string content, string firstArgument)
            : this() {
            ExtensionType = extensionType;
            Content = content;
            FirstArgument = firstArgument;
        }

        public string ExtensionType { get; private set; }

        public string Content { get; private set; }

        public string FirstArgument { get; private set; }

        public bool IsEmpty() {
            return ExtensionType == null;
        }

        public override string ToString() {
            if (IsEmpty())
                return string.Empty;
            return string.IsNullOrEmpty(Content) ? "{" + ExtensionType + "}" : "{" + ExtensionType + " " + Content + "}";
        }
    }
}
