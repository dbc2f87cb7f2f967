/*
 * Node data view model built either from Content or from an Exception, which is stored in the
 * inherited Error property.
 */
using System;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.XamlSpy.Presentation
{
    public class ContentViewModel : NodeDataViewModelBase
    {
        public ContentViewModel(Content content)
        {
        }

        public ContentViewModel(Exception error)
        {
            this.Error = error;
        }
    }
}
