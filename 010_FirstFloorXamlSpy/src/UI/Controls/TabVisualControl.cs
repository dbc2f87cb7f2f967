/*
 * A clickable tab that plays one of two storyboards from its template, chosen by whether the
 * pointer is over it, and raises Click on a pointer press. Pointer enter and exit set isMouseOver
 * and call Show again, so the animation always matches the hover state. Text reads and writes the
 * template's text block directly, so it needs the template to be applied.
 */
using System;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Shapes;

namespace FirstFloor.XamlSpy.UI.Controls
{
    public class TabVisualControl : ControlBase
    {
        /// <summary>
        /// Also serves as the marker that the template was applied; a second OnApplyTemplate throws
        /// once it is set.
        /// </summary>
        private Grid layoutRoot;
        private TextBlock textBlock;
        private Storyboard showTab;
        private Storyboard showTabMouseOver;
        private bool isMouseOver;

        public TabVisualControl()
            : base("TabVisualControl")
        {
            Background = new SolidColorBrush(Color.FromArgb(255, 51, 153, 255));
            HorizontalContentAlignment = HorizontalAlignment.Center;

            // ControlBase has applied the template already, so the storyboards exist here.
            Show();

        }

        protected override void OnApplyTemplate()
        {
            // A second template application is rejected because the handlers and storyboards are
            // bound to the first template.
            if (layoutRoot != null)
                throw new InvalidOperationException("Template is read-only");

            // find named elements
            this.layoutRoot = (Grid) GetTemplateChild("LayoutRoot");
            this.textBlock = (TextBlock) GetTemplateChild("TextBlock");
            showTab = (Storyboard) layoutRoot.Resources["ShowTab"];
            showTabMouseOver = (Storyboard) layoutRoot.Resources["ShowTabMouseOver"];

            // hook events for whole control
            this.layoutRoot.PointerEntered += OnPointerEntered;
            this.layoutRoot.PointerExited += OnPointerExited;
            this.layoutRoot.PointerPressed += OnPointerPressed;
        }


        /// <summary>
        /// The flag is set before Show, because Show reads it to pick the storyboard.
        /// </summary>
        private void OnPointerEntered(object sender, PointerRoutedEventArgs e)
        {
            this.isMouseOver = true;

            Show();
        }

        private void OnPointerExited(object sender, PointerRoutedEventArgs e)
        {
            this.isMouseOver = false;

            Show();
        }

        /// <summary>
        /// Click is raised on press, not on release, so a press that moves off the tab still counts
        /// as a click.
        /// </summary>
        private void OnPointerPressed(object sender, PointerRoutedEventArgs e)
        {
            OnClick();
        }

        private void OnClick()
        {
            // The handler is copied to a local so that an unsubscribe between the check and the
            // call cannot cause a null call.
            var handler = Click;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public string Text
        {
            // This is not a dependency property, so it cannot be bound. Before the template is
            // applied, textBlock is null and both accessors throw a NullReferenceException.
            get { return this.textBlock.Text; }
            set { this.textBlock.Text = value; }
        }

        public event EventHandler Click;


        public void Show()
        {
            // isMouseOver starts false, so the call in the constructor plays showTab.
            if (    this.isMouseOver)
            {
                showTabMouseOver.Begin();
            }
            else
            {
                showTab.Begin();
            }
        }
    }
}
