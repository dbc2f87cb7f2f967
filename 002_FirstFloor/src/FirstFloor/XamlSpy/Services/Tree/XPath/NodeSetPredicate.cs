/*
 * Keeps a node when a sub-expression, resolved with that node as its only context, yields
 * anything.
 */
namespace FirstFloor.XamlSpy.Services.Tree.XPath
{
    using System.Collections.Generic;
    using System.Linq;

    internal class NodeSetPredicate : IPredicate
    {
        private Expression expression;

        public NodeSetPredicate(Expression expression)
        {
            this.expression = expression;
        }

        public bool Evaluate<T>(ITreeService<T> service, T node, IList<T> nodeSet) where T : class
        {
            var set = this.expression.Resolve(service, EnumerableHelper.GetEnumerable(node));
            // A null result, such as one from a root step, counts as true.
            return set == null || set.Any();
        }
    }
}
