using System.ComponentModel.Composition;

namespace FirstFloor.XamlSpy.Presentation.Apps
{
    /// <summary>
    /// The add-app wizard that the explorer's dialog service shows; its pages import it to close it.
    /// </summary>
    [Export(typeof(AddAppWizardViewModelBase))]
    public class AddAppWizardViewModel : AddAppWizardViewModelBase
    {
        public AddAppWizardViewModel()
        {
            this.DisplayName = Strings.Create_Wizard_Title;
        }
    }
}
