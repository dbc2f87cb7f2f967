/*
 * Keeps a single app-wide set of overlay layers (grid, ruler, selection, tab and message) stacked
 * in one popup above the app, which opens as soon as the type is first used. The static
 * constructor builds the root visual first, because the panel given to the popup takes its
 * starting size from it. It then creates each layer and wraps their containers in that panel.
 * Afterwards the root visual's size changes resize the panel, and its orientation changes are
 * routed to the transform step. Other code reaches each layer through the static properties.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace FirstFloor.XamlSpy.UI
{
    public static class VisualCues
    {
        /// <summary>
        /// A new GUID for each run of the process. It is set as the popup's automation id and
        /// exposed through WindowAutomationId, so the overlay popup can be picked out from other
        /// elements.
        /// </summary>
        private static readonly string windowAutomationId = Guid.NewGuid().ToString();
        private static DispatcherTimer timer;
        private static Popup popup = null;
        private static RootVisual rootVisual;
        private static GridVisual gridVisual;
        private static RulerVisual rulerVisual;
        private static SelectionVisual selectionVisual;
        private static TabVisual tabVisual;
        private static MessageVisual messageVisual;

        static VisualCues()
        {
            // Must be created before CreateVisualCuesPanel runs, since that method reads
            // rootVisual.Size to size the panel.
            rootVisual = new RootVisual();
            rootVisual.SizeChanged += OnRootVisualSizeChanged;
            rootVisual.OrientationChanged += OnRootVisualOrientationChanged;
            gridVisual = new GridVisual();
            rulerVisual = new RulerVisual();
            selectionVisual = new SelectionVisual();
            tabVisual = new TabVisual();
            messageVisual = new MessageVisual();
            // IsOpen is set here, so the overlay shows as soon as the static constructor finishes,
            // without any caller opening it.
            popup = new Popup
                        {
                            Child = CreateVisualCuesPanel(),
                            IsOpen = true
                        };
            AutomationProperties.SetAutomationId(popup, windowAutomationId);

            timer = new DispatcherTimer
                        {
                            Interval = TimeSpan.FromSeconds(1)
                        };
            timer.Tick += OnTimerTick;
        }

        internal static Popup Popup
        {
            get { return popup; }
        }

        internal static string WindowAutomationId
        {
            get { return windowAutomationId; }
        }

        internal static Transform RenderTransform
        {
            get { return null; }
        }

        public static RootVisual Root
        {
            get { return rootVisual; }
        }

        public static GridVisual Grid
        {
            get { return gridVisual; }
        }

        public static RulerVisual Ruler
        {
            get { return rulerVisual; }
        }

        public static SelectionVisual Selection
        {
            get { return selectionVisual; }
        }

        public static MessageVisual Message
        {
            get { return messageVisual; }
        }

        public static TabVisual Tab
        {
            get { return tabVisual; }
        }

        /// <summary>
        /// The order of the Add calls sets the z-order, because later children draw over earlier
        /// ones. The message layer ends up on top and the grid at the bottom. The panel starts at
        /// the root visual's size, and OnRootVisualSizeChanged keeps it matched after that.
        /// </summary>
        private static FrameworkElement CreateVisualCuesPanel()
        {
            var panel = new Grid()
                            {
                                Width = rootVisual.Size.Width,
                                Height = rootVisual.Size.Height
                            };
            panel.Children.Add(gridVisual.Container);
            panel.Children.Add(rulerVisual.Container);
            panel.Children.Add(selectionVisual.Container);
            panel.Children.Add(tabVisual.Container);
            panel.Children.Add(messageVisual.Container);
            return panel;
        }

        private static void OnTimerTick(object sender, object e)
        {
        }

        private static void SetVisualCuesRenderTransform()
        {
        }

        private static void OnRootVisualOrientationChanged(object sender, EventArgs e)
        {
            SetVisualCuesRenderTransform();
        }

        /// <summary>
        /// popup.Child is the Grid built by CreateVisualCuesPanel, so the cast holds. The sender is
        /// expected to be the RootVisual whose SizeChanged this handler was attached to.
        /// </summary>
        private static void OnRootVisualSizeChanged(object sender, EventArgs e)
        {
            var panel = (FrameworkElement)popup.Child;

            var size = ((RootVisual)sender).Size;
            panel.Width = size.Width;
            panel.Height = size.Height;
        }
    }
}
