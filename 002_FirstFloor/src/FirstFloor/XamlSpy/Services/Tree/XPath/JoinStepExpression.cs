namespace FirstFloor.XamlSpy.Services.Tree.XPath
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Path composition left/right: the nodes from Left become the source for Right.
    /// </summary>
    internal class JoinStepExpression : Expression
    {
        public Expression Left { get; set; }

        public Expression Right { get; set; }

        public override void Print(StringWriter writer, int indent = 0)
        {
            string indentText = new string(' ', indent);

            writer.WriteLine("{0}JoinStep", indentText);

            writer.WriteLine("{0} Left:", indentText);
            this.Left.Print(writer, indent + 2);

            writer.WriteLine("{0} Right:", indentText);
            this.Right.Print(writer, indent + 2);
        }

        protected override IEnumerable<T> ResolveCore<T>(ITreeService<T> service, IEnumerable<T> source, IPredicate predicate)
        {
            // Left may return null for a root step, which Right then treats as the null root
            // context.
            var set = this.Right.Resolve(service, this.Left.Resolve(service, source));

            // If next expression is a predicate on a function expression, we apply the predicate when the whole join step is executed,
            // otherwise step in the by step expressions will be executed each with a full context.
            if (predicate != null)
            {
                // Materialised once, so every node is tested against the same complete set, for
                // example for positions across the whole join.
                var nodeSet = set.ToList();
                return set.Where(t => predicate.Evaluate(service, t, nodeSet));
            }

            return set;
        }
    }
}
