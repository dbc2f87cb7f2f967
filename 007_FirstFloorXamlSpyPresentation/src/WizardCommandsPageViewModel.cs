/*
 * Backs a wizard page that exposes a list of displayable commands; the list is created once and
 * returned by reference, so callers fill or change it in place.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using FirstFloor.XamlSpy.ApplicationServices;
using FirstFloor.XamlSpy.Services;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.Services.Proxy;

namespace FirstFloor.XamlSpy.Presentation
{
    public class WizardCommandsPageViewModel : WizardPageViewModel
    {
        private List<DisplayableCommand> commands = new List<DisplayableCommand>();

        public WizardCommandsPageViewModel() { }

        public List<DisplayableCommand> Commands
        {
            get { return commands; }
        }
    }
}
