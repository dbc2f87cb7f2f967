/*
 * Wraps a zoom panel for the visualizer view model, keeping the model's IsEnabled equal to the
 * control's visibility, switching the zoom mode between rectangle and move when
 * IsRectangleZoomEnabled changes, and resetting the zoom when the model raises ResetRequested.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Ab2d.Controls;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.Presentation;
using NLog;

namespace App.Views
{
    public sealed partial class VisualizerView : UserControl
    {
        private VisualizerViewModel info;

        public VisualizerView (  ) {
            InitializeComponent();

            // Visibility can change before a view model is set, so OnEnable tolerates a null model
            // and SetViewModel calls it again.
            this.IsVisibleChanged +=
                (object sender, DependencyPropertyChangedEventArgs e) => this.OnEnable();
        }

        private void OnEnable (  ) {
            if (this.info != null) {
                this.info.IsEnabled = this.IsVisible;
            }
        }

        public VisualizerViewModel GetViewModel (  ) {
            return this.info;
        }

        internal void SetViewModel(VisualizerViewModel setupInfo)
        {
            this.info = setupInfo;
            this.DataContext = setupInfo;
            this.info.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChanged);
            this.info.ResetRequested += (sender, e) => this.ZoomHost.Reset();

            this.OnEnable();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRectangleZoomEnabled")
            {
                // Reads the model's current value, so the panel follows each later toggle.
                this.ZoomHost.ZoomMode = this.info.IsRectangleZoomEnabled ? ZoomPanel.ZoomModeType.Rectangle : ZoomPanel.ZoomModeType.Move;
            }
        }
    }
}
