using System;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Base of the data shown for a node (properties, content, statistics), or the error that kept
    /// it from loading.
    /// </summary>
    public abstract class NodeDataViewModelBase : NotifyPropertyChanged
    {
        private Exception error;

        public Exception Error
        {
            get { return this.error; }
            protected set
            {
                if (this.error != value)
                {
                    this.error = value;
                    OnPropertyChanged("Error");
                }
            }
        }
    }
}
