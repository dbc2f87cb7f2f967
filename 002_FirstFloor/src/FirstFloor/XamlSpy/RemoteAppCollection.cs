using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FirstFloor.XamlSpy
{
    internal class RemoteAppCollection : ReadOnlyCollection<RemoteApp>
    {
        /// <summary>
        /// Wraps the given list without copying it, so later changes to that list show through.
        /// </summary>
        internal RemoteAppCollection(IList<RemoteApp> source) : base(source)
        {

        }
    }
}
