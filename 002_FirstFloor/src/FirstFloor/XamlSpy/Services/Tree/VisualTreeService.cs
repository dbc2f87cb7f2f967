/*
 * Uses the RootVisual of every live WPF PresentationSource as the tree's roots; a source without a
 * root visual yields null.
 */
namespace FirstFloor.XamlSpy.Services.Tree
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Linq;

    class VisualTreeService : DependencyObjectTreeService
    {
        public override IEnumerable<DependencyObject> GetRootObjects()
        {
            return PresentationSource.CurrentSources.OfType<PresentationSource>().Select(source => source.RootVisual);
        }
    }
}
