using System;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Node for an element of the app's forms tree; selecting it selects its visual in the app.
    /// </summary>
    public class FormsObjectNode
        : RemoteTreeObjectNode,
        IVisualizable
    {
        private readonly FormsObject formsObject;

        public FormsObjectNode(ITreeViewModel owner, FormsObject o)
            : base(owner, o)
        {
            this.formsObject = o;
        }

        public Task<BitmapSource> RenderToBitmapAsync(double maxWidth, double maxHeight)
        {
            return this.formsObject.RenderToBitmapAsync(maxWidth, maxHeight);
        }

        /// <summary>
        /// A failure to select in the app is ignored, so selection in the tree still works.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "IsSelected" && this.IsSelected)
            {
                try
                {
                    this.formsObject.SelectVisual();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
