using System;
using System.ComponentModel;
using System.Windows.Input;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// A command of the overlay's message bar: it runs the given action and carries the label and
    /// icon its button shows. The label can change while shown, so it raises PropertyChanged.
    /// Both agents' overlays use it (014 compiles this file by link), hence this namespace, which
    /// their callers in FirstFloor.XamlSpy and FirstFloor.XamlSpy.UI both see.
    /// </summary>
    public class RelayCommand : ICommand, INotifyPropertyChanged
    {
        private readonly Action<object> execute;
        private string displayName;

        public RelayCommand(Action<object> execute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            this.execute = execute;
            // Size of the icon when a command does not set one.
            this.IconSize = 18;
        }

        public event EventHandler CanExecuteChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public string DisplayName
        {
            get { return this.displayName; }
            set
            {
                if (this.displayName != value)
                {
                    this.displayName = value;
                    var handler = this.PropertyChanged;
                    if (handler != null)
                        handler(this, new PropertyChangedEventArgs("DisplayName"));
                }
            }
        }

        /// <summary>
        /// Width and height the icon is drawn at.
        /// </summary>
        public double IconSize { get; set; }

        /// <summary>
        /// Path markup of the icon, scaled to IconSize.
        /// </summary>
        public string IconPathData { get; set; }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            this.execute(parameter);
        }
    }
}
