using System;

namespace FirstFloor.XamlSpy.Xaml.Schema {
    /// <summary>
    /// Reads a markup extension from its text: "{Binding Path=Name, Mode=OneWay}" has the type
    /// "Binding", the content "Path=Name, Mode=OneWay" and the first argument "Name" (the value of
    /// a named argument, or a positional one as it stands).
    /// </summary>
    internal class XamlLexer {
        private readonly string text;

        public XamlLexer(string text) {
            if (text == null)
                throw new ArgumentNullException("text");
            this.text = text;
        }

        public XamlMarkupExtension ParseMarkupExtension() {
            string inner = text.Trim();
            if (inner.Length < 2 || inner[0] != '{' || inner[inner.Length - 1] != '}')
                throw new FormatException(string.Format("'{0}' is no markup extension.", text));
            inner = inner.Substring(1, inner.Length - 2).Trim();

            int space = inner.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
            string type = space == -1 ? inner : inner.Substring(0, space);
            string content = space == -1 ? string.Empty : inner.Substring(space + 1).Trim();

            string first = content.Split(',')[0].Trim();
            int equals = first.IndexOf('=');
            if (equals != -1)
                first = first.Substring(equals + 1).Trim();
            return new XamlMarkupExtension(type, content, first.Length == 0 ? null : first);
        }
    }
}
