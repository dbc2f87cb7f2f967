/*
 * Tree node for a remote visual object. It can render the object to a bitmap, and when the node
 * becomes selected it also selects the object on the remote side.
 */
using FirstFloor.XamlSpy.Win32;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace FirstFloor.XamlSpy.Presentation
{
    public class VisualObjectNode
        : RemoteTreeObjectNode,
        IVisualizable
    {
        private readonly VisualObject visualObject;

        public VisualObjectNode(ITreeViewModel owner, VisualObject o)
            : base(owner, o)
        {
            this.visualObject = o;
        }

        public Task<BitmapSource> RenderToBitmapAsync(double maxWidth, double maxHeight)
        {
            // Delegates directly, passing the size limits through unchanged.
            return this.visualObject.RenderToBitmapAsync(maxWidth, maxHeight);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "IsSelected")
            {
                // Only becoming selected triggers the remote Select; deselection has no remote
                // effect.
                if (this.IsSelected)
                {
                    try
                    {
                        // Any exception from the remote call is discarded, so a failed Select
                        // never escapes the property-change notification.
                        this.visualObject.Select();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
