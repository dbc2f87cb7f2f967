using System;
using System.Collections.Generic;

namespace FirstFloor.XamlSpy.Services.UI.Events
{
    public class TreeChangedEventArgs : EventArgs
    {
        public TreeChangedEventArgs(Guid clientId, bool isReset, IEnumerable<Guid> deletedElementIds, IEnumerable<Guid> newParentIds)
        {
            this.ClientId = clientId;
            this.IsReset = isReset;
            this.DeletedElementIds = deletedElementIds;
            this.NewParentIds = newParentIds;
        }

        public Guid ClientId { get; private set; }

        public bool IsReset { get; private set; }

        public IEnumerable<Guid> DeletedElementIds { get; private set; }

        public IEnumerable<Guid> NewParentIds { get; private set; }
    }
}
