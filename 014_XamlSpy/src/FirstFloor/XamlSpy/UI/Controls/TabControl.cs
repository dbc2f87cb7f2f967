/*
 * Implements a small tab that can be clicked or dragged, with an icon built from path data and a
 * look driven by three storyboards taken from the template. Mouse handlers track hovering and the
 * press point; while the left button is held, each move reports its offset from the press point as
 * Dragging, and the release raises Click only if no drag happened. Show picks a storyboard from
 * the hover, drag and AutoHide state and is rerun on hover changes, on moves during a press and
 * when AutoHide changes. The storyboards and icon host exist only after OnApplyTemplate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace FirstFloor.XamlSpy.UI.Controls {

    /// <summary>
    /// Sidebar tab control.
    /// </summary>
    public class TabControl : ControlBase {

        /// <summary>
        /// Raised when the control is clicked.
        /// </summary>
        public event EventHandler Click;

        /// <summary>
        /// Raised when mouse button is held down and the mouse is currently moving.
        /// </summary>
        public event EventHandler<DraggingEventArgs> Dragging;

        Grid root;
        Border host;
        Storyboard hideStoryboard;
        Storyboard showStoryboard;
        Storyboard constantStoryboard;
        bool mouseOver;
        /// <summary>
        /// Where the left button went down, relative to this control; null when no press is in
        /// progress, which is what separates a plain move from a drag move.
        /// </summary>
        Point? mouseDownPosition;
        /// <summary>
        /// Set by the first nonzero move during a press; cleared on release or loss of capture.
        /// </summary>
        bool dragging;
        bool autoHide = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="TabControl"/> class.
        /// </summary>
        public TabControl()
            : base("Classic/TabControl.xaml") {

            Background = new SolidColorBrush(Color.FromArgb(255, 51, 153, 255));
            HorizontalAlignment = HorizontalAlignment.Left;
            Show();
        }

        /// <summary>
        /// Gets or sets whether this control automatically hides after a short delay. Default is <c>true</c>.
        /// </summary>
        public bool AutoHide {
            get { return autoHide; }
            set {
                if (autoHide != value) {
                    autoHide = value;
                    Show();
                }
            }
        }

        /// <summary>
        /// Hovering or dragging takes priority and starts the constant storyboard; otherwise a true
        /// AutoHide picks the show storyboard and a false one the hide storyboard.
        /// </summary>
        public void Show() {
            if (mouseOver || dragging) {
                constantStoryboard.Begin();
            }
            else if (autoHide) {
                showStoryboard.Begin();
            }
            else {
                hideStoryboard.Begin();
            }
        }

        /// <summary>
        /// The path data goes to ElementFactory.Load with markup for a white, uniformly stretched
        /// Path, and the result replaces the icon host's child, so host must already exist. A null
        /// argument falls back to the same triangle used as the default icon.
        /// </summary>
        public void SetIcon(string iconData) {
            if (iconData == null) {
                iconData = @"F1 M 0 0 L 100 0 L 0 100 L 0 0 Z ";
            }
            var path = (Path)ElementFactory.Load(@"<Path xmlns=""http://schemas.microsoft.com/netfx/2007/xaml/presentation"" Stroke=""White"" StrokeThickness=""0.5"" Stretch=""Uniform""/>", 
                iconData);
            host.Child = path;
        }

        public override void OnApplyTemplate() {
            if (root != null) {
                throw new InvalidOperationException("Root already initialied.");
            }

            root = (Grid)GetTemplateChild("RootElement");
            host = (Border)GetTemplateChild("IconHost");
            hideStoryboard = (Storyboard)root.Resources["HideStoryboard"];
            showStoryboard = (Storyboard)root.Resources["ShowStoryboard"];
            constantStoryboard = (Storyboard)root.Resources["ConstantStoryboard"];

            SetIcon(@"F1 M 0 0 L 100 0 L 0 100 L 0 0 Z ");

            // Mouse handlers are attached only here, after the parts and storyboards they rely on
            // have been looked up.
            MouseEnter += HandleMouseEnter;
            MouseLeave += HandleMouseLeave;
            MouseLeftButtonDown += HandleMouseDown;
            MouseLeftButtonUp += HandleMouseUp;
            MouseMove += HandleMouseMove;
            LostMouseCapture += HandleLostMouseCapture;
        }

        void HandleMouseEnter(object sender, MouseEventArgs e) {
            mouseOver = true;
            Show();
        }

        void HandleMouseLeave(object sender, MouseEventArgs e) {
            mouseOver = false;
            Show ();
        }

        void HandleMouseDown(object sender, MouseButtonEventArgs e) {
            mouseDownPosition = e.GetPosition(this);
            // Capture keeps move and release events arriving even when the pointer leaves the
            // control during a drag.
            CaptureMouse();
        }

        void HandleMouseUp(object sender, MouseButtonEventArgs e) {
            // Decided before the state is reset; a press followed only by zero-offset moves still
            // counts as a click.
            var clicked = !dragging;
            mouseDownPosition = null;
            dragging = false;
            ReleaseMouseCapture();
            if (clicked) {
                OnClick();
            }
        }

        void HandleMouseMove(object sender, MouseEventArgs e) {
            if (mouseDownPosition != null) {
                var currentPoint = e.GetPosition(this);
                // The offset is measured from the press point, not from the previous move:
                // pressing at (10,10) and moving to (13,8) reports (3,-2), and a further move to
                // (15,8) reports (5,-2).
                var distance = new Point(
                    currentPoint.X - mouseDownPosition.Value.X,
                    currentPoint.Y - mouseDownPosition.Value.Y);
                // Any non-zero offset on either axis counts as dragging.
                if (distance.X != 0 || distance.Y != 0) {
                    OnDragging(distance);
                }
                Show();
            }            
        }

        /// <summary>
        /// Losing capture without a button release drops the press, so no Click is raised for it.
        /// </summary>
        void HandleLostMouseCapture(object sender, MouseEventArgs e) {
            mouseDownPosition = null;
            dragging = false;
        }

        void OnClick() {
            if (Click != null) {
                Click(this, EventArgs.Empty);
            }
        }

        void OnDragging(Point delta) {
            // Set even when no handler is attached, so the following release is not treated as a
            // click.
            dragging = true;
            if (Dragging != null) {
                Dragging(this, new DraggingEventArgs(delta));
            }
        }
    }
}
