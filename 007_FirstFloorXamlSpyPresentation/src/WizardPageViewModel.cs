/*
 * Base view model for one wizard page, exposing commands and a flag for the page's view to bind
 * to. By default the apply command is named from Strings.ApplyCmdName, can never execute and does
 * nothing, and the refresh command is null. Derived pages replace these commands through the
 * setters, each of which notifies only when the value actually changes.
 */
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.XamlSpy.Presentation
{
    public abstract class WizardPageViewModel : Displayable
    {
        private DisplayableCommand _applyCommand;
        private DisplayableCommand _refreshCommand;
        private bool _showExpressEditionMessage;

        public WizardPageViewModel()
        {
            // A placeholder whose can-execute always returns false, so a bound Apply button stays
            // disabled until a page assigns a real command.
            _applyCommand = new DisplayableCommand()
            {
                DisplayName = Strings.ApplyCmdName,
                Command = new RelayCommand(
                    (arg) => { }, (arg) => false)
            };
        }

        public DisplayableCommand ApplyCommand
        {
            get { return _applyCommand; }
            set
            {
                // Compared by reference; assigning the same instance again raises no notification.
                if (_applyCommand != value)
                {
                    _applyCommand = value;
                    OnPropertyChanged("ApplyCommand");
                }
            }
        }

        public DisplayableCommand RefreshCommand
        {
            get { return _refreshCommand; }
            set
            {
                if (_refreshCommand != value)
                {
                    _refreshCommand = value;
                    OnPropertyChanged("RefreshCommand");
                }
            }
        }

        /// <summary>
        /// Bound by views to show or hide a message; this class never sets it, so it stays false
        /// unless a derived page or caller sets it.
        /// </summary>
        public bool ShowExpressEditionMessage
        {
            get { return _showExpressEditionMessage; }
            set
            {
                if (_showExpressEditionMessage != value)
                {
                    _showExpressEditionMessage = value;
                    OnPropertyChanged("ShowExpressEditionMessage");
                }
            }
        }
    }
}
