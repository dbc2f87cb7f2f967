using Windows.UI.Xaml.Controls;

namespace FirstFloor.XamlSpy.UI.Controls
{
    /// <summary>
    /// Base of the overlay controls. The template ships in this assembly as the resource
    /// Assets.{templateName}Template.xaml; it is applied in the constructor, so the template parts
    /// exist before the derived constructor runs.
    /// </summary>
    public abstract class ControlBase : Control
    {
        protected ControlBase(string templateName)
        {
            this.Template = XamlReaderEx.LoadTemplate(templateName);
            this.ApplyTemplate();
        }
    }
}
