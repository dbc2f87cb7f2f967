/*
 * Overlay that shows a message with optional commands in a MessageVisualControl. Show does its
 * updates inside ThreadHelper.BeginUIInvoke: it sets the error or default background, enables the
 * visual and flags the tab's error state. Hide only hides the control, and IsEnabled drops back to
 * false when the control raises Hidden.
 */
using FirstFloor.XamlSpy.UI.Controls;
using System;

namespace FirstFloor.XamlSpy.UI {
    public class MessageVisual : VisualBase {
        private MessageVisualControl control;

        public MessageVisual() {
            control = new MessageVisualControl();
            control.Hidden += OnControlHidden;
            Container.Children.Add(control);
        }

        private void OnControlHidden(object sender, EventArgs e) {
            IsEnabled = false;
        }

        public void Show(string message, bool isError, params RelayCommand[] commands) {
            ThreadHelper.BeginUIInvoke(() => {
                control.Text = message;
                control.Background = isError ? ErrorBackground : DefaultBackground;
                control.Commands = commands;

                control.Show();

                IsEnabled = true;

                VisualCues.Tab.IsError = isError;
            });
        }

        public void Hide() {
            control.Hide();
        }
    }
}
