/*
 * Handles one element of a remote visual tree; each call goes through the tree's VisualTreeService
 * keyed by Id.Key. Rendered images come back as raw bytes and are repacked into 32-bit pixels for
 * a WPF BitmapSource.
 */
namespace FirstFloor.XamlSpy
{
    using FirstFloor.XamlSpy.Services;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public class VisualObject : RemoteTreeObject<VisualObject, VisualTree>
    {
        internal VisualObject(VisualTree tree, _TreeObject model)
            : base(tree, model)
        {
        }

        public void Select()
        {
            // One-way call: nothing is awaited, so the caller gets no sign of success.
            this.Tree.GetAppService<VisualTreeService>().InvokeOneWay("Select", this.Id.Key);
        }

        public async Task<AutomationObject> GetAutomationObjectAsync()
        {
            _TreeObject model = await this.Tree.GetAppService<VisualTreeService>().InvokeAsync<_TreeObject>("GetAutomationObject", this.Id.Key);
            // A null model means there is no automation counterpart, and null is passed on.
            if (model != null)
            {
                AutomationObject element = await this.Tree.GetAppService<AutomationTree>().Factory.CreateObjectAsync(model);
                return element;
            }
            return null;
        }

        public async Task<BitmapSource> RenderToBitmapAsync(double maxWidth, double maxHeight)
        {
            _Bitmap bmp = await this.Tree.GetAppService<VisualTreeService>().InvokeAsync<_Bitmap>("RenderToBitmap", this.Id.Key, maxWidth, maxHeight);
            if (bmp != null)
            {
                // Bgra32 uses 4 bytes per pixel, so a width of 100 gives a stride of 400. The
                // pixels must cover stride × PixelHeight bytes, or Create throws.
                int stride = bmp.PixelWidth * 4;
                int[] pixels = bytes2ints(bmp.Pixels, bmp.IsBgra);
                PixelFormat format = System.Windows.Media.PixelFormats.Bgra32;
                BitmapSource source = BitmapSource.Create(bmp.PixelWidth, bmp.PixelHeight, 96.0, 96.0, format, null, pixels, stride);
                return source;
            }
            return null;
        }

        private static int[] bytes2ints(byte[] bytes, bool isBgra)
        {
            // Integer division drops any bytes short of a full pixel: 10 bytes give 2 pixels.
            int[] result = new int[bytes.Length / 4];
            for (int i = 0; i < result.Length; i++)
            {
                if (isBgra)
                {
                    // Bytes arrive as B, G, R, A and are packed as A<<24 | R<<16 | G<<8 | B. On a
                    // little-endian machine this lies in memory as Bgra32 expects.
                    result[i] = bytes[i * 4 + 3] << 24 | bytes[i * 4 + 2] << 16 | bytes[i * 4 + 1] << 8 | bytes[i * 4];
                }
                else
                {
                    // Here bytes are read as A, R, G, B, giving the same packed integer as the
                    // branch above.
                    result[i] = bytes[i * 4] << 24 | bytes[i * 4 + 1] << 16 | bytes[i * 4 + 2] << 8 | bytes[i * 4 + 3];
                }
            }
            return result;
        }
    }

    public class VisualObjectEventArgs : EventArgs
    {
        private VisualObject _visual;
        private System.Collections.ObjectModel.ReadOnlyCollection<string> _ancestorKeys;

        public VisualObjectEventArgs(VisualObject visual, System.Collections.ObjectModel.ReadOnlyCollection<string> ancestorKeys)
        {
            this.SetVisual(visual);
            this.SetAncestorKeys(ancestorKeys);
        }

        public VisualObject Visual
        {
            get { return _visual; }
        }
        private void SetVisual(VisualObject value)
        {
            _visual = value;
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<string> AncestorKeys
        {
            get { return _ancestorKeys; }
        }
        private void SetAncestorKeys(System.Collections.ObjectModel.ReadOnlyCollection<string> value)
        {
            _ancestorKeys = value;
        }
    }
}
