using System;
using System.Collections.ObjectModel;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// This carries a batch of tree changes in one event.
    /// </summary>
    public class RemoteTreeChangedEventArgs : EventArgs
    {
        private ReadOnlyCollection<RemoteTreeChange> _changes;

        public RemoteTreeChangedEventArgs(ReadOnlyCollection<RemoteTreeChange> changes)
        {
            // The collection is stored as given, without a copy or a null check.
            this.SetChanges(changes);
        }

        /// <summary>
        /// Gets the set of changes that were made to the nodes.
        /// </summary>
        /// <value>
        /// The set of changes that were made to the nodes; or an empty
        /// collection if no changes were made to the nodes.
        /// </value>
        public ReadOnlyCollection<RemoteTreeChange> Changes => this._changes;

        private void SetChanges(ReadOnlyCollection<RemoteTreeChange> value)
        {
            this._changes = value;
        }
    }
}
