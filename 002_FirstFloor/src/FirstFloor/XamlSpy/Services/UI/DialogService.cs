/*
 * Shows a modal message box, owned by the application's main window when one exists, and maps
 * between its own button and result enums and the WPF ones. The call blocks until the box closes,
 * and the returned task is already completed with the mapped result.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
namespace FirstFloor.XamlSpy.Services.UI {
	internal class DialogService : IService {
		public Task<DialogResult> ShowMessageAsync(string message, string title, DialogButtons buttons) {
			var owner = default(Window);
			if(Application.Current != null && Application.Current.MainWindow != null)
				owner = Application.Current.MainWindow;
			var result = owner != null ? MessageBox.Show(owner, message, title, Translate(buttons)) : MessageBox.Show(message, title, Translate(buttons));
			var dialogResult = Translate(result);
			var source = new TaskCompletionSource<DialogResult>();
			source.SetResult(dialogResult);
			return source.Task;
		}
		private MessageBoxButton Translate(DialogButtons buttons) {
			switch(buttons) {
				case DialogButtons.Ok: return MessageBoxButton.OK;
				case DialogButtons.OkCancel: return MessageBoxButton.OKCancel;
				case DialogButtons.YesNo: return MessageBoxButton.YesNo;
				case DialogButtons.YesNoCancel: return MessageBoxButton.YesNoCancel;
				// A button set outside the four mapped values throws NotSupportedException while
				// the arguments are evaluated, before any box is shown.
				default: throw new NotSupportedException();
			}
		}
		private DialogResult Translate(MessageBoxResult result) {
			switch(result) {
				case MessageBoxResult.Cancel: return DialogResult.Cancel;
				case MessageBoxResult.No: return DialogResult.No;
				case MessageBoxResult.OK: return DialogResult.Ok;
				case MessageBoxResult.Yes: return DialogResult.Yes;
				// Results with no counterpart here, such as None, map to DialogResult.None.
				default: return DialogResult.None;
			}
		}
	}
}
