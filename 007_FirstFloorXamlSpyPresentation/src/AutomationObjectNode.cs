using System;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Node for an automation element; selecting it selects its visual in the app.
    /// </summary>
    public class AutomationObjectNode
        : RemoteTreeObjectNode,
        IVisualizable
    {
        private readonly AutomationObject automationObject;

        public AutomationObjectNode(ITreeViewModel owner, AutomationObject o)
            : base(owner, o)
        {
            this.automationObject = o;
        }

        public Task<BitmapSource> RenderToBitmapAsync(double maxWidth, double maxHeight)
        {
            return this.automationObject.RenderToBitmapAsync(maxWidth, maxHeight);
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
                    this.automationObject.SelectVisual();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
