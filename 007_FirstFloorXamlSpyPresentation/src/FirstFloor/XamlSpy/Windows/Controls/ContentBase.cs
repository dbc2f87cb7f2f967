using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace FirstFloor.XamlSpy.Windows.Controls
{
    /// <summary>
    /// Base of the content pages; a page takes its view model from its imports once composition
    /// has satisfied them.
    /// </summary>
    public abstract class ContentBase : UserControl, IPartImportsSatisfiedNotification
    {
        public virtual void OnImportsSatisfied()
        {
        }
    }
}
