/*
 * Base for overlay visuals. Each one owns a Grid container that stays collapsed until IsEnabled is
 * set, and it follows the root visual through VisualCues.Root events. Subclasses react by
 * overriding four hooks: enabled-changed, root available, root size changed and orientation
 * changed. OnRootVisualAvailable runs once: either at once in the constructor if the root already
 * exists, or later when Available fires. GetPosition maps pointer positions through
 * VisualCues.RenderTransform when there is one.
 */
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace FirstFloor.XamlSpy.UI
{
    public abstract class VisualBase
    {
        /// <summary>
        /// Static shared brush instances, so every visual that uses them references the same
        /// objects.
        /// </summary>
        public static readonly SolidColorBrush DefaultBackground = new SolidColorBrush(Color.FromArgb(255, 51, 153, 255));
        public static readonly SolidColorBrush ErrorBackground = new SolidColorBrush(Color.FromArgb(255, 229, 20, 0));

        private readonly Windows.UI.Xaml.Controls.Grid container;
        private bool isEnabled;

        /// <summary>
        /// OnRootVisualAvailable can be called from here, and that runs a subclass override before
        /// the subclass constructor body has run. Overrides must not rely on fields that are set in
        /// that body.
        /// </summary>
        protected VisualBase()
        {
            container = new Windows.UI.Xaml.Controls.Grid { Visibility = Visibility.Collapsed };

            // These subscriptions are made before the availability check, so size and orientation
            // changes are forwarded whichever branch runs below.
            VisualCues.Root.SizeChanged += OnRootSizeChanged;
            VisualCues.Root.OrientationChanged += OnRootOrientationChanged;

            if (VisualCues.Root.IsAvailable)
            {
                OnRootVisualAvailable();
            }
            else
            {
                // The root is not there yet, so the availability hook is deferred until Available
                // fires.
                VisualCues.Root.Available += OnRootAvailable;
            }
        }

        private void OnRootAvailable(object sender, System.EventArgs e)
        {
            OnRootVisualAvailable();
        }

        private void OnRootSizeChanged(object sender, System.EventArgs e)
        {
            OnRootVisualSizeChanged();
        }

        private void OnRootOrientationChanged(object sender, System.EventArgs e)
        {
            OnRootOrientationChanged();
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                // Setting the same value again does nothing, so OnIsEnabledChanged fires only on a
                // real change. Visibility is updated before the hook, so an override sees the new
                // visibility.
                if (isEnabled != value)
                {
                    isEnabled = value;
                    container.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    OnIsEnabledChanged();
                }
            }
        }

        public Windows.UI.Xaml.Controls.Grid Container
        {
            get { return container; }
        }

        protected Point GetPosition(PointerRoutedEventArgs e)
        {
            // Passing null to GetCurrentPoint gives the position relative to the app window. If a
            // RenderTransform is set, the point is then mapped through it; if it is null, the
            // window coordinates are returned unchanged.
            var p = e.GetCurrentPoint(null).Position;
            var transform = VisualCues.RenderTransform;
            if (transform != null)
                p = transform.TransformPoint(p);
            return p;
        }

        protected virtual void OnIsEnabledChanged()
        {
        }

        protected virtual void OnRootVisualAvailable()
        {
        }

        protected virtual void OnRootVisualSizeChanged()
        {
        }

        protected virtual void OnRootOrientationChanged()
        { 
        }
    }
}
