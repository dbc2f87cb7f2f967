/*
 * Handles a comparison whose left side is an attribute axis and whose right side is a number or
 * string literal. It turns the comparison into an AttributeValuePredicate and keeps only the
 * source nodes that satisfy it. Operands of any other shape throw NotSupportedException. The
 * operator itself is not checked and is handed to the predicate as it stands.
 */
namespace FirstFloor.XamlSpy.Services.Tree.XPath
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.XPath;
    using CodePlex.XPathParser;

    internal class OperatorExpression : Expression
    {
        public XPathOperator Operator { get; set; }

        public Expression Left { get; set; }

        public Expression Right { get; set; }

        public override void Print(StringWriter writer, int indent = 0)
        {
            string indentText = new string(' ', indent);

            writer.WriteLine("{0}Operator {1}", indentText, this.Operator);

            writer.WriteLine("{0} Left:", indentText);
            this.Left.Print(writer, indent + 2);
   
            writer.WriteLine("{0} Right:", indentText);
            this.Right.Print(writer, indent + 2);
        }

        /// <summary>
        /// Being an iterator, this runs only when the result is enumerated. So the
        /// NotSupportedException for other operand shapes surfaces at enumeration, not at the
        /// Resolve call.
        /// </summary>
        protected override IEnumerable<T> ResolveCore<T>(ITreeService<T> service, IEnumerable<T> source, IPredicate predicate)
        {
            var p = this.CreatePredicate();
            if (p == null)
            {
                throw new NotSupportedException();
            }

            foreach (var t in source)
            {
                // Each node is tested on its own with no node set, so the comparison cannot depend
                // on position.
                if (p.Evaluate(service, t, null))
                {
                    yield return t;
                }
            }
        }

        private IPredicate CreatePredicate()
        {
            AxisExpression axisExpression = this.Left as AxisExpression;
            if (axisExpression != null && axisExpression.NodeType == XPathNodeType.Attribute)
            {
                NumberExpression numberExpression = this.Right as NumberExpression;
                if (numberExpression != null)
                {
                    // The number goes through DoubleValue, so a literal that double.Parse rejects
                    // throws here.
                    return new AttributeValuePredicate(axisExpression.Name, numberExpression.DoubleValue, this.Operator);
                }

                StringExpression stringExpression = this.Right as StringExpression;
                if (stringExpression != null)
                {
                    return new AttributeValuePredicate(axisExpression.Name, stringExpression.Value, this.Operator);
                }
            }

            return null;
        }
    }
}
