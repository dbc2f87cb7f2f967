/*
 * A templated message bar that shows text and a row of command buttons, animates in and out
 * through two storyboards taken from its template, and raises Hidden when the hide animation
 * completes. Text and Commands are dependency properties; their change callbacks push each value
 * into a template part and collapse that part when the value is empty. The callbacks dereference
 * fields that OnApplyTemplate assigns, so the template must be applied before either property
 * changes. A press on the area outside the bar calls Hide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace FirstFloor.XamlSpy.UI.Controls
{
    public class MessageVisualControl : ControlBase
    {
        /// <summary>
        /// The default is null, and change callbacks do not run for the default value, so the text
        /// block keeps its template state until the first real change.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text",
                                        typeof (string),
                                        typeof (MessageVisualControl),
                                        new PropertyMetadata(null, OnTextChanged));

        public static readonly DependencyProperty CommandsProperty =
            DependencyProperty.Register("Commands",
                                        typeof(IEnumerable<RelayCommand>),
                                        typeof (MessageVisualControl),
                                        new PropertyMetadata(null, OnCommandsChanged));

        /// <summary>
        /// All four fields are null until OnApplyTemplate assigns them.
        /// </summary>
        private TextBlock text;
        private Storyboard showMessage;
        private Storyboard hideMessage;
        private ItemsControl buttons;

        public MessageVisualControl() : base("MessageVisualControl")
        {
            Background = new SolidColorBrush(Color.FromArgb(255, 51, 153, 255));
            Foreground = new SolidColorBrush(Colors.White);
        }

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public IEnumerable<RelayCommand> Commands
        {
            get { return (IEnumerable<RelayCommand>) GetValue(CommandsProperty); }
            set { SetValue(CommandsProperty, value); }
        }

        private static void OnTextChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((MessageVisualControl) o).OnTextChanged((string) e.NewValue);
        }

        private void OnTextChanged(string newValue)
        {
            // A null value is written as an empty string; both null and "" collapse the text
            // block.
            text.Text = newValue ?? string.Empty;

            var isVisible = !string.IsNullOrEmpty(newValue);
            text.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void OnCommandsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((MessageVisualControl) o).OnCommandsChanged((IEnumerable<RelayCommand>) e.NewValue);
        }

        private void OnCommandsChanged(IEnumerable<RelayCommand> commands)
        {
            buttons.ItemsSource = commands;

            // Count() enumerates the sequence here, and the ItemsControl enumerates it again. A
            // null or empty sequence collapses the button row.
            var isVisible = commands != null && commands.Count() > 0;
            buttons.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void OnApplyTemplate()
        {
            // text serves as the marker that the template was already applied, so a second
            // application throws. It is assigned near the end, so a failure earlier in this method
            // leaves it null.
            if (text != null)
                throw new InvalidOperationException("Template is read-only");

            var layoutRoot = (Grid) GetTemplateChild("LayoutRoot");
            showMessage = (Storyboard) layoutRoot.Resources["ShowMessage"];
            hideMessage = (Storyboard) layoutRoot.Resources["HideMessage"];
            // Subscribing to Completed makes Hidden fire when the hide animation ends, not at the
            // moment Hide is called.
            hideMessage.Completed += OnHideMessageCompleted;

            var outsideMessageBarArea = (Grid) GetTemplateChild("OutsideMessageBarArea");
            // Only presses on the outside area dismiss the bar; presses on the bar itself do not
            // reach this handler through this subscription.
            outsideMessageBarArea.PointerPressed += OnPointerPressed;

             text = (TextBlock)GetTemplateChild("Text");
             buttons = (ItemsControl)GetTemplateChild("Buttons");
        }

        private void OnPointerPressed(object sender, PointerRoutedEventArgs e)
        {
            Hide();
        }

        public event EventHandler Hidden;

        private void OnHideMessageCompleted(object sender, object e)
        {
            // The handler is copied to a local first so that an unsubscribe between the null check
            // and the call cannot leave a null delegate to invoke.
            var handler = Hidden;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public void Show()
        {
            // The hide storyboard is stopped first so that a hide still running cannot keep
            // animating against the show.
            hideMessage.Stop();
            showMessage.Begin();
        }

        public void Hide()
        {
            // Only starts the animation; subscribers learn that the bar is gone through Hidden.
            hideMessage.Begin();
        }
    }
}
