using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;

namespace FirstFloor.XamlSpy.Presentation.Mui
{
    /// <summary>
    /// Follows the links of the views: a "cmd://" link runs the command exported under that
    /// address (<see cref="CommandAttribute"/>).
    /// </summary>
    [Export]
    public class ComposableLinkNavigator
    {
        [ImportMany]
        private IEnumerable<Lazy<ICommand, ICommandMetadata>> Commands { get; set; }

        /// <summary>
        /// Gets the command exported under the link, or null.
        /// </summary>
        public ICommand GetCommand(Uri uri)
        {
            if (uri == null || this.Commands == null)
            {
                return null;
            }
            var command = this.Commands.FirstOrDefault(c => string.Equals(c.Metadata.CommandUri, uri.OriginalString, StringComparison.OrdinalIgnoreCase));
            return command == null ? null : command.Value;
        }

        /// <summary>
        /// Runs the command of the link when it can execute; returns whether it ran.
        /// </summary>
        public bool Navigate(Uri uri, object parameter = null)
        {
            var command = GetCommand(uri);
            if (command == null || !command.CanExecute(parameter))
            {
                return false;
            }
            command.Execute(parameter);
            return true;
        }
    }
}
