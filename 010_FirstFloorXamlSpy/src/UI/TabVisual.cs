/*
 * Shows a tab control over the app that reappears on any pointer move over the root visual.
 * Clicking it opens a message with the inspection commands, or with a reconnect command when the
 * connection is down. Text and IsError pass through to the control, and IsError switches its
 * background between the error and default brushes.
 */
using System;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using FirstFloor.XamlSpy.UI.Controls;
using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy.UI {
	public class TabVisual : VisualBase {
		internal TabVisual() {
			this.control = new TabVisualControl();
			this.Container.Children.Add(this.control);
			this.IsEnabled = true;
			this.control.Click += OnClick;
		}

		void OnClick(object sender, EventArgs e) {
			if (!XamlSpyConnection.Current.Connected) {
				VisualCues.Message.Show("No connection with XAML Spy", true, new[] {Commands.Reconnect});
				return;
			}
			VisualCues.Message.Show(null, false, new[] {
				Commands.SelectElement,
				Commands.ToggleSelectionVisibility,
				    Commands.ToggleGridVisibility,
				    Commands.ToggleRulerVisibility,
				    Commands.ZoomAndPan,
			});
		}

		protected override void OnRootVisualAvailable() {
			VisualCues.Root.Element.PointerMoved += OnPointerMoved;
		}

		void OnPointerMoved(object sender, PointerRoutedEventArgs e) {
			// Any movement over the app brings the tab back into view.
			control.Show();
		}

		TabVisualControl control;
		bool isError;

		public void Show() {
			control.Show();
		}

		public string Text {
			get { return control.Text; }
			set { control.Text = value; }
		}

		public bool IsError {
			get { return isError; }
			set {
				// The background is only reassigned when the flag actually changes.
				if (isError != value) {
					isError = value;
					control.Background = (value ? VisualBase.ErrorBackground : VisualBase.DefaultBackground);
				}
			}
		}
	}
}
