/*
 * Holds a parsed $variable reference; it has no resolution, so resolving one throws
 * NotSupportedException.
 */
namespace FirstFloor.XamlSpy.Services.Tree.XPath
{
    internal class VariableExpression : Expression
    {
        public string Prefix { get; set; }

        public string Name { get; set; }
    }
}
