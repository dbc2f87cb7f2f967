/*
 * Evaluates a bracketed XPath filter by turning its condition into an IPredicate and passing it
 * down to the step it qualifies, which applies it per context node. The kind of condition decides
 * the predicate. A number selects by position and a string by whether it is non-empty. A bare
 * attribute axis gives an AttributePredicate on its name. Anything else is tested by whether it
 * yields nodes.
 */
namespace FirstFloor.XamlSpy.Services.Tree.XPath
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.XPath;

    internal class PredicateExpression : Expression
    {
        public Expression Node { get; set; }

        public Expression Condition { get; set; }

        /// <summary>
        /// Stored and printed only; resolution does not read it.
        /// </summary>
        public bool ReverseStep { get; set; }

        public override void Print(StringWriter writer, int indent = 0)
        {
            string indentText = new string(' ', indent);

            writer.WriteLine("{0}Predicate, IsReverseStep:{1}", indentText, this.ReverseStep);

            writer.WriteLine("{0} Node:", indentText);
            this.Node.Print(writer, indent + 2);

            writer.WriteLine("{0} Condition:", indentText);
            this.Condition.Print(writer, indent + 2);
        }

        protected override IEnumerable<T> ResolveCore<T>(ITreeService<T> service, IEnumerable<T> source, IPredicate predicate)
        {
            // The predicate is not applied here but handed to Node's Resolve. That lets
            // AxisExpression or JoinStepExpression evaluate it against the correct node set.
            var p = this.CreatePredicate();
            return this.Node.Resolve(service, source, p);
        }

        private IPredicate CreatePredicate()
        {
            // [3] becomes PositionPredicate(3), which keeps the third matching node of each
            // context.
            NumberExpression numberExpression = this.Condition as NumberExpression;
            if (numberExpression != null)
            {
                return new PositionPredicate (numberExpression.IntValue);
            }

            // A string condition does not look at the node: StringPredicate passes every node when
            // the string is non-empty.
            StringExpression stringExpression = this.Condition as StringExpression;
            if (stringExpression != null)
            {
                return new StringPredicate(stringExpression.Value);
            }

            AxisExpression axisExpression = this.Condition as AxisExpression;
            if (axisExpression != null && axisExpression.NodeType == XPathNodeType.Attribute)
            {
                return new AttributePredicate(axisExpression.Name);
            }

            // Other conditions, such as [Button] or [@Width > 5], are resolved per node by
            // NodeSetPredicate. It keeps the node when the sub-expression yields anything or
            // returns null.
            return new NodeSetPredicate(this.Condition);
        }
    }
}
