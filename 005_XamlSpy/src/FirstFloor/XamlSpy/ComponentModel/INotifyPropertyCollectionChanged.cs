/*
 * Signals collection changes through a plain EventHandler that carries no change details.
 */
using System;

namespace FirstFloor.XamlSpy.ComponentModel {
    public interface INotifyPropertyCollectionChanged {
        event EventHandler CollectionChanged;
    }
}
