using System;
using System.Collections.Generic;

namespace FirstFloor.XamlSpy.Services.UI.Events
{
    public class ElementSelectedEventArgs : EventArgs
    {
        public ElementSelectedEventArgs(Guid clientId, IEnumerable<Guid> selectionPath)
        {
            this.ClientId = clientId;
            this.SelectionPath = selectionPath;
        }

        public Guid ClientId { get; private set; }

        public IEnumerable<Guid> SelectionPath { get; private set; }
    }
}
