/*
 * A parentless leaf node that pairs a label with a command and the command's caption.
 */
using System.ComponentModel;
using System.Windows.Input;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.XamlSpy.Presentation {
	public class TextWithCommandNode : Node {
    ICommand command;
    string commandDisplayName;

		/// <summary>
		/// The node is enabled and has no capabilities; the command and its caption can only be set
		/// here, since both setters are private.
		/// </summary>
		public TextWithCommandNode(string displayName, ICommand command, string commandDisplayName)
			: base(null) {
			this.DisplayName = displayName;
      this.Command = command;
			this.CommandDisplayName = commandDisplayName;
			this.IsEnabled = true;

      this.Capabilities = NodeCapabilities.None;
		}

		public ICommand Command {
			get {
				return this.command;
			}
			private set {
				this.command = value;
			}
		}

		public string CommandDisplayName {
			get {
				return this.commandDisplayName;
			}
			private set {
				this.commandDisplayName = value;
			}
		}
	}
}
