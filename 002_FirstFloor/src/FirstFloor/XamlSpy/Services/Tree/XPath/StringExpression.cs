/*
 * Holds an XPath string literal; resolving it directly throws NotSupportedException from the base
 * class.
 */
namespace FirstFloor.XamlSpy.Services.Tree.XPath
{
    internal class StringExpression : Expression
    {
        public string Value { get; set; }
    }
}
