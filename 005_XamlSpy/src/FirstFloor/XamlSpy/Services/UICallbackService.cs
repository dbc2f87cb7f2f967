using System;
using FirstFloor.XamlSpy.Services.UI.Events;

namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// Receives what the apps' UI services tell the inspector ("uic" on the inspector's side): the
    /// element picked in an app, and changes of its tree.
    /// </summary>
    public class UICallbackService : RpcService
    {
        public event EventHandler<ElementSelectedEventArgs> ElementSelected;
        public event EventHandler<TreeChangedEventArgs> TreeChanged;

        public UICallbackService()
            : base(ServiceNames.UICallback)
        {
        }

        /// <summary>
        /// The app with the given id selected an element: the ids of its path in the app's tree.
        /// </summary>
        public void OnElementSelected(Guid clientId, Guid[] selectionPath)
        {
            var handler = this.ElementSelected;
            if (handler != null)
            {
                handler(this, new ElementSelectedEventArgs(clientId, selectionPath));
            }
        }

        /// <summary>
        /// The app's tree was rebuilt (isReset), or elements were removed or got new children.
        /// </summary>
        public void OnTreeChanged(Guid clientId, bool isReset, Guid[] deletedElementIds, Guid[] newParentIds)
        {
            var handler = this.TreeChanged;
            if (handler != null)
            {
                handler(this, new TreeChangedEventArgs(clientId, isReset, deletedElementIds, newParentIds));
            }
        }
    }
}
