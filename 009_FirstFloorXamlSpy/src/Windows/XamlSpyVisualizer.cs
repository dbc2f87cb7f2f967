using System.ComponentModel.Composition;
using App.Views;
using FirstFloor.XamlSpy.Presentation;

namespace FirstFloor.XamlSpy.Windows
{
    /// <summary>
    /// The visualizer tool window's content: the desktop's visualizer view (the selected visual as the
    /// app draws it, zoomed and moved in a zoom panel) over the shared view model.
    /// </summary>
    public class XamlSpyVisualizer : XamlSpyControlBase
    {
        private readonly VisualizerView view = new VisualizerView();

        public XamlSpyVisualizer()
        {
            Content = this.view;
        }

        [Import]
        VisualizerViewModel ViewModel { get; set; }

        public override void OnImportsSatisfied()
        {
            this.view.SetViewModel(ViewModel);
        }
    }
}
