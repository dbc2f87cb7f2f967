using System;
using System.Windows.Input;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// A command of the overlay, with the name its button shows.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;

        public RelayCommand(Action<object> execute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public string DisplayName { get; set; }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }

    internal static class SelectionSettingsExtensions
    {
        /// <summary>
        /// The brush of the selection colour, ARGB with alpha in the high byte.
        /// </summary>
        public static System.Windows.Media.SolidColorBrush GetSelectionBrush(this SelectionSettings settings)
        {
            uint color = settings.Color;
            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)(color >> 24), (byte)(color >> 16), (byte)(color >> 8), (byte)color));
        }
    }
}
