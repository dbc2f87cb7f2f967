/*
 * XPath predicate that passes when the node's member service can read a member with the given
 * name. A null name passes every node.
 */
using System.Collections.Generic;

namespace FirstFloor.XamlSpy.Services.Tree.XPath
{
    internal class AttributePredicate : IPredicate
    {
        private readonly string attributeName;

        public AttributePredicate(string attributeName)
        {
            this.attributeName = attributeName;
        }

        public bool Evaluate<T>(ITreeService<T> service, T node, IList<T> nodeSet)
            where T : class
        {
            if (this.attributeName == null)
                return true;

            object value;
            // Only whether the read succeeds matters; the value is discarded.
            return node.GetMemberService().TryGetValue(node, this.attributeName, out value);
        }
    }
}
