using System;

namespace FirstFloor.XamlSpy.ComponentModel
{
    /// <summary>
    /// A property collection whose owner says when its rows changed (one notice for a batch of
    /// changes), so a grid showing it reads it again.
    /// </summary>
    public class ObservablePropertyCollection : PropertyCollection, INotifyPropertyCollectionChanged
    {
        public event EventHandler CollectionChanged;

        public virtual void OnCollectionChanged()
        {
            var handler = this.CollectionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
