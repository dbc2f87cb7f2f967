/*
 * Keeps a node only when it is at a given one-based position within its node set.
 */
namespace FirstFloor.XamlSpy.Services.Tree.XPath
{
    using System;
    using System.Collections.Generic;

    internal class PositionPredicate : IPredicate
    {
        private int position;

        public PositionPredicate(int position)
        {
            this.position = position;
        }

        public bool Evaluate<T>(ITreeService<T> service, T node, IList<T> nodeSet) where T : class
        {
            if (node == null)
            {
                return false;
            }

            // With nodeSet [A,B,C] and position 2, only B passes. If a node appears twice, IndexOf
            // reports its first occurrence.
            return nodeSet.IndexOf(node) == this.position - 1;
        }
    }
}
