/*
 * Traversal and query helpers built only on ITreeService members, so any tree service gets them.
 * Descendant walks use an explicit stack and push children in reverse, so they pop in their
 * original order. This gives a depth-first pre-order without recursion, while ancestors follow
 * GetParent upward. Sibling lookup, text search, XPath path building and selection, and XAML
 * output sit on top of these and hand off to SearchMatchFunctions, the XPath parser and
 * XamlWriter. Methods written with yield run their argument checks only when enumeration starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using FirstFloor.XamlSpy.Services.Tree.XPath;
using CodePlex.XPathParser;

namespace FirstFloor.XamlSpy.Services.Tree
{
    public static class TreeServiceExtensions
    {
        /// <summary>
        /// Yields the parent first and the root last, leaving out o, and stops when GetParent
        /// returns null. Because this is an iterator, a null service or o throws only once the
        /// result is enumerated.
        /// </summary>
        public static IEnumerable<T> GetAncestors<T>(this ITreeService<T> service, T o)
            where T : class
        {
            if (service == null)
                throw new ArgumentNullException("service");

            if (o == null)
                throw new ArgumentNullException("o");

            while ((o = service.GetParent(o)) != null)
                yield return o;
            yield break;
        }

        /// <summary>
        /// o comes first, so the last item is the topmost ancestor, which GetRoot relies on.
        /// </summary>
        public static IEnumerable<T> GetAncestorsAndSelf<T>(this ITreeService<T> service, T o)
            where T : class
        {
            if (service == null)
                throw new ArgumentNullException("service");

            if (o == null)
                throw new ArgumentNullException("o");

            yield return o;

            foreach (var ancestor in service.GetAncestors(o))
                yield return ancestor;

            yield break;
        }

        /// <summary>
        /// Includes the root objects themselves, unlike the overloads that take a single object.
        /// </summary>
        public static IEnumerable<T> GetDescendants<T>(this ITreeService<T> service)
            where T : class
        {
            if (service == null)
                throw new ArgumentNullException("service");

            return service.GetDescendantsAndSelf(service.GetRootObjects());
        }

        /// <summary>
        /// Example: for A with children B and C, and D under B, this yields B, D, C but not A. The
        /// children of o are read eagerly here, and o itself is not null-checked.
        /// </summary>
        public static IEnumerable<T> GetDescendants<T>(this ITreeService<T> service, T o)
            where T : class
        {
            if (service == null)
                throw new ArgumentNullException("service");

            var stack = new Stack<T>(service.GetChildren(o).Reverse());
            return service.GetDescendants(stack);
        }

        /// <summary>
        /// A null key means the whole forest, roots included. A key that resolves to nothing
        /// returns null rather than an empty sequence, which callers treat as "not found".
        /// </summary>
        public static IEnumerable<T> GetDescendants<T>(this ITreeService<T> service, string key)
            where T : class
        {
            if (service == null)
                throw new ArgumentNullException("service");

            if (key == null)
                return service.GetDescendants();

            var o = service.GetObject(key);
            return (o == null) ? null : service.GetDescendants(o);
        }

        /// <summary>
        /// Same walk as above but starting at o itself, so for the A example it yields A, B, D, C.
        /// </summary>
        public static IEnumerable<T> GetDescendantsAndSelf<T>(this ITreeService<T> service, T o)
            where T : class
        {
            if (service == null)
                throw new ArgumentNullException("service");

            if (o == null)
                throw new ArgumentNullException("o");

            var stack = new Stack<T>();
            stack.Push(o);
            return service.GetDescendants(stack);
        }

        /// <summary>
        /// Yields the descendants of each source object in source order, leaving out the source
        /// objects themselves. The nested reverses keep the first source's first child on top of
        /// the stack.
        /// </summary>
        public static IEnumerable<T> GetDescendants<T>(this ITreeService<T> service, IEnumerable<T> source)
            where T : class
        {
            if (service == null)
                throw new ArgumentNullException("service");

            if (source == null)
                throw new ArgumentNullException("source");

            var stack = new Stack<T>();

            foreach (var o in source.Reverse())
                foreach (var child in service.GetChildren(o).Reverse())
                    stack.Push(child);

            return service.GetDescendants(stack);
        }

        public static IEnumerable<T> GetDescendantsAndSelf<T>(this ITreeService<T> service, IEnumerable<T> source)
            where T : class
        {
            if (service == null)
                throw new ArgumentNullException("service");

            if (source == null)
                throw new ArgumentNullException("source");

            var stack = new Stack<T>(source.Reverse());
            return service.GetDescendants(stack);
        }

        /// <summary>
        /// Shared lazy walk: each pop yields a node and then pushes its children in reverse.
        /// Children are therefore read only when the enumeration reaches their parent.
        /// </summary>
        private static IEnumerable<T> GetDescendants<T>(this ITreeService<T> service, Stack<T> stack)
            where T : class
        {
            while (stack.Count > 0)
            {
                var o = stack.Pop();
                yield return o;

                foreach (var child in service.GetChildren(o).Reverse())
                    stack.Push(child);
            }

            yield break;
        }

        /// <summary>
        /// Yields the topmost nodes that pass the filter and never looks below a match; a node that
        /// fails is replaced by its children. For A with B matching and D under B also matching,
        /// only B is returned.
        /// </summary>
        public static IEnumerable<T> FilterDeep<T>(this ITreeService<T> service, IEnumerable<T> source, Func<T, bool> filter)
            where T : class
        {
            if (service == null)
                throw new ArgumentNullException("service");

            if (source == null)
                throw new ArgumentNullException("source");

            if (filter == null)
                throw new ArgumentNullException("filter");

            var stack = new Stack<T>(source.Reverse());

            while (stack.Count > 0)
            {
                var o = stack.Pop();
                if (filter.Invoke(o))
                {
                    yield return o;
                }
                else
                {
                    foreach (var child in service.GetChildren(o).Reverse())
                        stack.Push(child);
                }
            }

            yield break;
        }

        /// <summary>
        /// Returns the topmost ancestor of o, or o itself when it has no parent.
        /// </summary>
        public static T GetRoot<T>(this ITreeService<T> service, T o)
            where T : class
        {
            return service.GetAncestorsAndSelf(o).LastOrDefault();
        }

        /// <summary>
        /// Returns the number of ancestors: 0 for a root, 1 for its children.
        /// </summary>
        public static int GetDepth<T>(this ITreeService<T> service, T o)
            where T : class
        {
            return service.GetAncestors(o).Count();
        }

        /// <summary>
        /// Siblings come from the root objects when o has no parent. The comparison is by
        /// reference, and if o is not among the siblings, all of them are returned.
        /// </summary>
        public static IEnumerable<T> GetObjectsBeforeSelf<T>(this ITreeService<T> service, T o)
            where T : class
        {
            if (service == null)
                throw new ArgumentNullException("service");

            if (o == null)
                throw new ArgumentNullException("o");

            var parent = service.GetParent(o);
            var siblings = (parent == null) ? service.GetRootObjects() : service.GetChildren(parent);

            return siblings.TakeWhile(c => c != o);
        }

        /// <summary>
        /// Returns the siblings after o, in order. If o is not found among them, the result is
        /// empty.
        /// </summary>
        public static IEnumerable<T> GetObjectsAfterSelf<T>(this ITreeService<T> service, T o)
            where T : class
        {
            if (service == null)
                throw new ArgumentNullException("service");

            if (o == null)
                throw new ArgumentNullException("o");

            var parent = service.GetParent(o);
            var siblings = (parent == null) ? service.GetRootObjects() : service.GetChildren(parent);

            return siblings.SkipWhile(c => c != o).Skip(1);
        }

        /// <summary>
        /// Unlike GetObject, an unknown key throws ArgumentException with the key in the message.
        /// </summary>
        public static T GetRequiredObject<T>(this ITreeService<T> service, string key)
            where T : class
        {
            if (service == null)
                throw new ArgumentNullException("service");

            if (key == null)
                throw new ArgumentNullException("key");

            var target = service.GetObject(key);
            if (target == null)
                throw new ArgumentException(TextFormatter.Format("Could not find object {0}", key));

            return target;
        }

        /// <summary>
        /// A blank or whitespace term throws ArgumentNullException, and the term is trimmed before
        /// matching. The match function is chosen once from the three flags. The filter is lazy, so
        /// matches are computed as the result is enumerated.
        /// </summary>
        public static IEnumerable<T> Search<T>(this ITreeService<T> service, string searchTerm, string key, bool matchCase, bool matchWholeWord, bool useRegex, SearchTargets targets)
            where T : class
        {
            if (service == null)
                throw new ArgumentNullException("service");

            if (String.IsNullOrWhiteSpace(searchTerm))
                throw new ArgumentNullException("searchTerm");

            searchTerm = searchTerm.Trim();
            var matchFunc = SearchMatchFunctions.GetMatchFunction(matchCase, matchWholeWord, useRegex);

            var nodes = service.GetDescendants(key);

            if (nodes == null)
                throw new ArgumentException(TextFormatter.Format("Could not find object {0}", key));

            return nodes.Where(o => service.IsSearchMatch(o, searchTerm, targets, matchFunc));
        }

        private static bool IsSearchMatch<T>(this ITreeService<T> service, T o, string searchTerm, SearchTargets targets, Func<string, string, bool> matchFunc)
            where T : class
        {
            // "*" matches every node, provided at least one target flag is set.
            if ((searchTerm == "*") && (targets != SearchTargets.None))
                return true;

            if ((targets & SearchTargets.DisplayName) > 0)
            {
                var displayName = service.GetDisplayName(o);
                if (matchFunc(displayName, searchTerm))
                    return true;
            }

            // The display name is tried first. When the Name flag is set, the name's match result
            // is the final answer.
            if ((targets & SearchTargets.Name) > 0)
            {
                var name = service.GetName(o);
                return matchFunc(name, searchTerm);
            }

            return false;
        }

        /// <summary>
        /// Builds a path from the root down to o, with one "/DisplayName" step per level. A step
        /// gets a 1-based index only when earlier siblings share its runtime type. For a Grid root
        /// whose children are Button, TextBox, Button, the last child gives "/Grid/Button[2]" and
        /// the first gives "/Grid/Button". The count uses GetType, while the step text uses
        /// GetDisplayName.
        /// </summary>
        public static string GetXPathExpression<T>(this ITreeService<T> service, T o)
            where T : class
        {
            if (service == null)
                throw new ArgumentNullException("service");

            var converter = ServiceProvider.GetService<ConverterService>();

            var sb = new StringBuilder();
            foreach (var ancestor in service.GetAncestorsAndSelf(o).Reverse())
            {
                var ancestorLocalIndex =
                    service.GetObjectsBeforeSelf(ancestor)
                        .Where(sibling => sibling.GetType() == ancestor.GetType())
                        .Count();

                sb.Append('/');
                sb.Append(service.GetDisplayName(ancestor));

                if (ancestorLocalIndex > 0)
                    sb.AppendFormat("[{0}]", converter.ConvertToString(ancestorLocalIndex + 1));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the first match of XPathSelectObjects, or null when there is none.
        /// </summary>
        public static T XPathSelectObject<T>(this ITreeService<T> service, string expression, T o = null)
            where T : class
        {
            if (service == null)
                throw new ArgumentNullException("service");

            return service.XPathSelectObjects(expression, o).FirstOrDefault();
        }

        public static IEnumerable<T> XPathSelectObjects<T>(this ITreeService<T> service, string expression, T o = null)
            where T : class
        {
            if (service == null)
                throw new ArgumentNullException("service");

            if (expression == null)
                throw new ArgumentNullException("expression");

            // Parses the expression into an AST, with XPathExpressionBuilder as the builder. The
            // expression and a printed dump of the AST are then written to debug output.
            var parser = new XPathParser<Expression>();
            var ast = parser.Parse(expression, new XPathExpressionBuilder());

            var sb = new StringBuilder();
            sb.AppendLine(expression);
            using (var writer = new System.IO.StringWriter(sb))
            {
                ast.Print(writer, 0);
            }
            System.Diagnostics.Debug.WriteLine(sb.ToString());

            // With no context object, source stays null; otherwise it wraps o. The AST then
            // resolves against the service from that source.
            IEnumerable<T> source = null;
            if (o != null)
                source = EnumerableHelper.GetEnumerable(o);

            return ast.Resolve(service, source);
        }

        public static string GetXaml<T>(this ITreeService<T> service, T o)
            where T : class
        {
            if (service == null)
                throw new ArgumentNullException("service");

            if (o == null)
                throw new ArgumentNullException("o");

            // Produces indented output with no XML declaration and drops repeated namespace
            // declarations.
            var settings = new XmlWriterSettings
                {
                    Indent = true,
                    NamespaceHandling = NamespaceHandling.OmitDuplicates,
                    OmitXmlDeclaration = true
                };
            var sb = new StringBuilder();
            // Disposing the writer flushes it into sb, which has to happen before sb is read.
            using (var writer = XmlWriter.Create(sb, settings))
            {
                var xamlWriter = new XamlWriter<T>(service, writer);
                xamlWriter.WriteObject(o);
            }

            return sb.ToString();
        }
    }
}
