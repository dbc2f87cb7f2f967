/*
 * Holds a parsed XPath function call and its argument expressions. It defines no resolution, so
 * resolving it reaches the base ResolveCore and throws NotSupportedException.
 */
namespace FirstFloor.XamlSpy.Services.Tree.XPath
{
    using System.Collections.Generic;
    using System.IO;

    internal class FunctionExpression : Expression
    {
        public string Prefix { get; set; }

        public string Name { get; set; }

        public IList<Expression> Arguments { get; set; }

        public override void Print(StringWriter writer, int indent = 0)
        {
            string indentText = new string(' ', indent);

            writer.WriteLine("{0}Function {1}", indentText, Name);

            writer.WriteLine("{0} Arguments:", indentText);
            // Each argument is printed two spaces deeper than the function header.
            foreach (var item in Arguments)
            {
                item.Print(writer, indent + 2);
            }
        }
    }
}
