/*
 * Base of the XPath expression tree. Resolve runs a subclass's ResolveCore over a set of tree
 * nodes and removes duplicates, and Print writes an indented dump for diagnostics.
 */
namespace FirstFloor.XamlSpy.Services.Tree.XPath
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    internal abstract class Expression
    {
        /// <summary>
        /// Distinct makes nodes reached from several context nodes, such as shared ancestors,
        /// appear once. A null from ResolveCore is returned unchanged.
        /// </summary>
        public IEnumerable<T> Resolve<T>(ITreeService<T> service, IEnumerable<T> source, IPredicate predicate = null) where T : class
        {
            var enumerable = this.ResolveCore(service, source, predicate);
            if (enumerable != null)
            {
                return enumerable.Distinct();
            }
            return null;
        }

        protected virtual IEnumerable<T> ResolveCore<T>(ITreeService<T> service, IEnumerable<T> source, IPredicate predicate = null) where T : class
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A null name acts as a wildcard; otherwise the display name must match exactly and
        /// case-sensitively.
        /// </summary>
        protected bool IsMatch<T>(ITreeService<T> service, T o, string value) where T : class
        {
            return value == null || service.GetDisplayName(o).Equals(value, StringComparison.Ordinal);
        }

        public virtual void Print(StringWriter writer, int indent = 0)
        {
            writer.WriteLine("{0}{1}", new string(' ', indent), this.GetType().Name);
        }
    }
}
