using System.Collections.Generic;

namespace FirstFloor.XamlSpy.Services.Tree.XPath
{
    /// <summary>
    /// The condition of an XPath step, evaluated for a node of the node set the step selected.
    /// </summary>
    internal interface IPredicate
    {
        bool Evaluate<T>(ITreeService<T> service, T node, IList<T> nodeSet) where T : class;
    }
}
