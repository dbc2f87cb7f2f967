/*
 * The outcome depends only on the literal: every node passes when it is non-empty, and none passes
 * when it is empty or null.
 */
namespace FirstFloor.XamlSpy.Services.Tree.XPath
{
    using System.Collections.Generic;

    internal class StringPredicate : IPredicate
    {
        private string value;

        public StringPredicate(string value)
        {
            this.value = value;
        }

        public bool Evaluate<T>(ITreeService<T> service, T node, IList<T> nodeSet) where T : class
        {
            return !string.IsNullOrEmpty(this.value);
        }
    }
}
