/*
 * Waits for the window's content to appear, then reports it through events. The constructor
 * records the start time and calls Start. While no root element exists, Start retries on a 150 ms
 * DispatcherTimer for up to 60 seconds, then stops without raising anything. Once the root is
 * available, it subscribes to window size changes and raises Available, OrientationChanged and
 * SizeChanged in that order.
 */
using System;
using Windows.UI.Core;
using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy.UI {
    public class RootVisual {
        private DispatcherTimer initTimer;
        private DateTime startedTime;

        public event EventHandler Available;
        public event EventHandler SizeChanged;
        public event EventHandler OrientationChanged;

        internal RootVisual() {
            startedTime = DateTime.Now;
            Start();
        }

        public bool IsAvailable {
            get { return Element != null; }
        }

        /// <summary>
        /// Null until the window has content; otherwise it is the result of Root() on that content,
        /// cast to FrameworkElement.
        /// </summary>
        public FrameworkElement Element {
            get {
                if (Window.Current != null && Window.Current.Content != null)
                    return (FrameworkElement)Window.Current.Content.Root();
                return null;
            }
        }

        public Windows.Foundation.Size Size {
            get {
                var wsize = Window.Current.Bounds;
                return new Windows.Foundation.Size(wsize.Width, wsize.Height);
            }
        }

        private void Start() {
            // When content already exists at construction, these events fire inside the
            // constructor, before any caller can subscribe.
            if (IsAvailable) {
                OnRootVisualAvailable();
                OnOrientationChanged();
                OnSizeChanged();
            } else {
                if ((DateTime.Now - startedTime) > TimeSpan.FromSeconds(60.0))
                    return;
                if (initTimer == null) {
                    initTimer = new DispatcherTimer {
                        Interval = TimeSpan.FromMilliseconds(150.0)
                    };
                    initTimer.Tick += initTimer_Tick;
                }
                initTimer.Start();
            }
        }

        private void initTimer_Tick(object sender, object e) {
            // Stopping before retrying keeps one pending tick per attempt; Start restarts the same
            // timer if the root is still missing.
            initTimer.Stop();
            Start();
        }

        private void OnRootVisualAvailable() {
            Window.Current.SizeChanged += OnWindowSizeChanged;
            if (Available != null) {
                Available(this, EventArgs.Empty);
            }
        }

        private void OnWindowSizeChanged(object sender, WindowSizeChangedEventArgs e) {
            if (SizeChanged != null) {
                SizeChanged(this, EventArgs.Empty);
            }
        }

        private void OnSizeChanged(object sender, EventArgs e) {
            OnSizeChanged();
        }

        private void OnSizeChanged() {
            if (SizeChanged != null) {
                SizeChanged(this, EventArgs.Empty);

            }
        }

        private void OnOrientationChanged() {
            if (OrientationChanged != null)
                OrientationChanged(this, EventArgs.Empty);
        }
    }
}
