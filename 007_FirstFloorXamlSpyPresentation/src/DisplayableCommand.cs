/*
 * Bindable command item. Each settable property raises PropertyChanged with its own name only when
 * the new value differs, so assigning the same value again is silent. ChildCommands is one
 * ObservableCollection created with the object and never replaced, so bindings to it stay attached
 * and see adds and removes. HasChildCommands is a separate flag, not derived from the collection,
 * so it stays false after children are added unless it is set explicitly.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.XamlSpy.Presentation
{
    public class DisplayableCommand : Displayable
    {
        private string _description;
        private ICommand _command;
        private bool _isDefaultCommand;
        private bool _hasChildCommands;
        private readonly ObservableCollection<DisplayableCommand> _childCommands = new ObservableCollection<DisplayableCommand>();

        public DisplayableCommand()
        {
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                // The != operator on strings compares by value, so null and empty count as
                // different and switching between them raises a notification.
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public ICommand Command
        {
            get
            {
                return _command;
            }
            set
            {
                // ICommand is compared by reference, so assigning a different instance with the
                // same behaviour still raises Command.
                if (_command != value)
                {
                    _command = value;
                    OnPropertyChanged("Command");
                }
            }
        }

        public bool IsDefaultCommand
        {
            get
            {
                return _isDefaultCommand;
            }
            set
            {
                if (_isDefaultCommand != value)
                {
                    _isDefaultCommand = value;
                    OnPropertyChanged("IsDefaultCommand");
                }
            }
        }

        public bool HasChildCommands
        {
            get
            {
                return _hasChildCommands;
            }
            set
            {
                if (_hasChildCommands != value)
                {
                    _hasChildCommands = value;
                    OnPropertyChanged("HasChildCommands");
                }
            }
        }

        public ObservableCollection<DisplayableCommand> ChildCommands
        {
            get
            {
                return _childCommands;
            }
        }
    }
}
