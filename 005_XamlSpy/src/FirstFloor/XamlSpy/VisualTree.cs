using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// The visual tree of a remote app. Its events come from the app's visual tree service, which
    /// sends them only while this tree has handlers for them.
    /// </summary>
    public class VisualTree : RemoteTree<VisualObject>
    {
        private EventHandler<VisualObjectEventArgs> selectedVisualChanged;
        private EventHandler<RemoteTreeChangedEventArgs> changed;

        public event EventHandler<VisualObjectEventArgs> SelectedVisualChanged
        {
            add
            {
                if (this.selectedVisualChanged == null)
                    this.Listen("SelectedVisualChanged", true);
                this.selectedVisualChanged += value;
            }
            remove
            {
                this.selectedVisualChanged -= value;
                if (this.selectedVisualChanged == null)
                    this.Listen("SelectedVisualChanged", false);
            }
        }

        public event EventHandler<RemoteTreeChangedEventArgs> Changed
        {
            add
            {
                if (this.changed == null)
                    this.Listen("Changed", true);
                this.changed += value;
            }
            remove
            {
                this.changed -= value;
                if (this.changed == null)
                    this.Listen("Changed", false);
            }
        }

        private void Listen(string eventName, bool listen)
        {
            this.GetAppService<VisualTreeService>().InvokeOneWay(listen ? "RegisterEventListener" : "UnregisterEventListener", eventName);
        }

        /// <summary>
        /// Sets how the app marks the selected visual.
        /// </summary>
        public void SetSelectionSettings(SelectionOptions options, uint color)
        {
            this.GetAppService<VisualTreeService>().InvokeOneWay("SetSelectionSettings", new _SelectionSettings { Options = options, Color = color });
        }

        protected override VisualObject CreateObject(_TreeObject o)
        {
            return new VisualObject(this, o);
        }

        /// <summary>
        /// Raises an event that the app's visual tree service sent: SelectedVisualChanged with the
        /// selected visual (or null) and its ancestors' keys, Changed with the changes.
        /// </summary>
        internal async Task OnEvent(string eventName, object[] args)
        {
            if (eventName == "SelectedVisualChanged")
            {
                var handler = this.selectedVisualChanged;
                if (handler != null)
                {
                    var visual = await this.Factory.CreateObjectAsync((_TreeObject)args[0]);
                    var ancestorKeys = (string[])args[1] ?? new string[0];
                    handler(this, new VisualObjectEventArgs(visual, new ReadOnlyCollection<string>(ancestorKeys)));
                }
            }
            else if (eventName == "Changed")
            {
                var handler = this.changed;
                if (handler != null)
                    handler(this, new RemoteTreeChangedEventArgs(new ReadOnlyCollection<RemoteTreeChange>(args.OfType<_TreeChange>().Select(c => new RemoteTreeChange(c)).ToList())));
            }
        }
    }
}
