/*
 * Resolves one XPath location step over a tree reached through ITreeService. For each node in the
 * source set it picks the nodes on the chosen axis and keeps those whose display name matches
 * Name. It can also filter them with a predicate. A null context node stands for the position
 * above the roots, so child and descendant axes from null start at the tree's roots. Only element
 * or any-node tests are accepted, and the attribute and namespace axes throw.
 */
namespace FirstFloor.XamlSpy.Services.Tree.XPath
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.XPath;
    using CodePlex.XPathParser;

    internal class AxisExpression : Expression
    {
        public XPathAxis XPathAxis { get; set; }

        public XPathNodeType NodeType { get; set; }

        public string Prefix { get; set; }

        public string Name { get; set; }

        public override void Print(StringWriter writer, int indent = 0)
        {
            writer.WriteLine("{0}Axis {1}, NodeType:{2}, Name:{3}", new string(' ', indent), this.XPathAxis, this.NodeType, this.Name);
        }

        protected override IEnumerable<T> ResolveCore<T>(ITreeService<T> service, IEnumerable<T> source, IPredicate predicate = null)
        {
            // Node tests other than element or node(), such as text or attribute tests, are
            // rejected before any axis is chosen.
            if (this.NodeType != XPathNodeType.Element && this.NodeType != XPathNodeType.All)
            {
                throw new NotSupportedException(TextFormatter.Format("XPath axis of node type {0} is not supported", this.NodeType));
            }

            Func<T, IEnumerable<T>> select = null; 

            if (this.XPathAxis == XPathAxis.Ancestor)
            {
                select = t => t == null ? Enumerable.Empty<T>() : service.GetAncestors(t);
            }
            else if (this.XPathAxis == XPathAxis.AncestorOrSelf)
            {
                select = t => t == null ? Enumerable.Empty<T>() : service.GetAncestorsAndSelf(t);
            }
            else if (this.XPathAxis == XPathAxis.Attribute)
            {
                throw new NotSupportedException(TextFormatter.Format("XPath axis {0} is not supported", "attribute"));
            }
            else if (this.XPathAxis == XPathAxis.Child)
            {
                // From the null context the child axis yields the root objects, so a leading /Name
                // step starts at the top of the tree.
                select = t => t == null ? service.GetRootObjects() : service.GetChildren(t);
            }
            else if (this.XPathAxis == XPathAxis.Descendant)
            {
                select = t => t == null ? service.GetDescendants() : service.GetDescendants(t);
            }
            else if (this.XPathAxis == XPathAxis.DescendantOrSelf)
            {
                // From null, descendant-or-self yields null itself followed by every descendant,
                // the same self-plus-descendants rule used for real nodes.
                select = t => t == null ? EnumerableHelper.GetEnumerable<T>(null).Concat(service.GetDescendants()) : service.GetDescendantsAndSelf(t);
            }
            else if (this.XPathAxis == XPathAxis.Following)
            {
                // Following is taken from the order of GetDescendants(): for the order A,B,C,D and
                // t=B it yields C,D. If t is not found it yields nothing.
                select = t => t == null ? Enumerable.Empty<T>() : service.GetDescendants().SkipWhile(o => !t.Equals(o)).Skip(1);
            }
            else if (this.XPathAxis == XPathAxis.FollowingSibling)
            {
                select = t => t == null ? Enumerable.Empty<T>() : service.GetObjectsAfterSelf(t);
            }
            else if (this.XPathAxis == XPathAxis.Namespace)
            {
                throw new NotSupportedException(TextFormatter.Format("XPath axis {0} is not supported", "namespace"));
            }
            else if (this.XPathAxis == XPathAxis.Parent)
            {
                select = t =>
                {
                    if (t != null)
                    {
                        T parent = service.GetParent(t);
                        if (parent != null)
                        {
                            return EnumerableHelper.GetEnumerable(parent);
                        }
                    }

                    return Enumerable.Empty<T>();
                };
            }
            else if (this.XPathAxis == XPathAxis.Preceding)
            {
                // Preceding takes the nodes before t in that same order and reverses them, nearest
                // first: for A,B,C,D and t=C it yields B,A. If t is absent, every node is
                // returned.
                select = t => t == null ? Enumerable.Empty<T>() : service.GetDescendants().TakeWhile(o => !t.Equals(o)).Reverse();
            }
            else if (this.XPathAxis == XPathAxis.PrecedingSibling)
            {
                // Reversed so that position 1 in a predicate refers to the nearest earlier
                // sibling.
                select = t => t == null ? Enumerable.Empty<T>() : service.GetObjectsBeforeSelf(t).Reverse();
            }
            else if (this.XPathAxis == XPathAxis.Self)
            {
                select = t => EnumerableHelper.GetEnumerable(t);
            }
            else if (this.XPathAxis == XPathAxis.Root)
            {
                // Root yields null instead of a set; Resolve passes the null on, and
                // NodeSetPredicate counts a null result as a match.
                return null;
            }
            else 
            {
                throw new NotSupportedException();
            }

            // A null source is replaced by a set built from null, so the axis lambdas are called
            // with the above-the-roots context.
            if (source == null)
            {
                source = EnumerableHelper.GetEnumerable<T>(null);
            }

            // Without a predicate the result is a flat concatenation of each context node's
            // matching nodes.
            if (predicate == null)
            {
                return from s in source
                       from o in @select(s)
                       where this.IsMatch(service, o, this.Name)
                       select o;
            }

            // Each context node's matches are first collected into their own list, so a positional
            // predicate counts within that list. For child::Button[2], the second matching child
            // of each source node is kept, not the second one overall.
            return from s in source.Select(s => new { node = s, nodeSet = @select(s).Where(o => this.IsMatch(service, o, this.Name)).ToList() }) 
                   from o in s.nodeSet
                   where predicate.Evaluate(service, o, s.nodeSet)
                   select o;
        }
    }
}
