/*
 * Exposes a list of remote applications read-only; only this assembly can create one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FirstFloor.XamlSpy
{
    public class RemoteAppCollection : ReadOnlyCollection<RemoteApp>
    {
        internal RemoteAppCollection(IList<RemoteApp> source) : base(source)
        {

        }
    }
}
