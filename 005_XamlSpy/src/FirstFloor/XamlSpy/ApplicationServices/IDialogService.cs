/*
 * Abstracts the UI dialogs: message boxes that default to an OK button and asterisk icon, the
 * options and add-app screens, and named progress monitors.
 */
using System.Windows;

namespace FirstFloor.XamlSpy.ApplicationServices {
    public interface IDialogService {
        MessageBoxResult ShowMessage(string message, MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.Asterisk);
        void ShowOptions();
        void ShowAddAppWizard();
        ITaskMonitor CreateTaskMonitor(string displayName);
    }
}
