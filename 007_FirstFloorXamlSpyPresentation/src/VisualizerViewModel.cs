using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// The picture of the selected node, when it can be drawn (a visual, an automation element, a
    /// form). It is drawn only while the view is shown.
    /// </summary>
    [Export]
    public class VisualizerViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// The largest width and height the remote app draws the picture at; the view zooms it.
        /// </summary>
        public const double MaxBitmapSize = 2048;

        private Node node;
        private BitmapSource bitmap;
        private bool isEnabled;
        private bool isVisible;
        private bool isRectangleZoomEnabled;
        private bool hasDarkOpaqueBackground;
        private int renderVersion;

        public VisualizerViewModel()
        {
            this.ToggleRectangleZoomCommand = new RelayCommand(o => this.IsRectangleZoomEnabled = !this.IsRectangleZoomEnabled);
            this.ToggleOpaqueBackgroundCommand = new RelayCommand(o => this.HasDarkOpaqueBackground = !this.HasDarkOpaqueBackground);
        }

        /// <summary>
        /// Occurs when a new node is shown: the view sets its zoom back.
        /// </summary>
        public event EventHandler ResetRequested;

        public ICommand ToggleRectangleZoomCommand { get; private set; }

        public ICommand ToggleOpaqueBackgroundCommand { get; private set; }

        /// <summary>
        /// Gets or sets the node shown.
        /// </summary>
        public Node Node
        {
            get { return this.node; }
            set
            {
                if (this.node != value)
                {
                    this.node = value;
                    OnPropertyChanged("Node");
                    this.IsVisible = GetVisualizable(value) != null;
                    this.Bitmap = null;
                    var resetRequested = this.ResetRequested;
                    if (resetRequested != null)
                    {
                        resetRequested(this, EventArgs.Empty);
                    }
                    Render();
                }
            }
        }

        /// <summary>
        /// Gets the picture of the node, null while it is drawn or when there is none.
        /// </summary>
        public BitmapSource Bitmap
        {
            get { return this.bitmap; }
            private set
            {
                if (this.bitmap != value)
                {
                    this.bitmap = value;
                    OnPropertyChanged("Bitmap");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the view is shown; the picture is drawn only then.
        /// </summary>
        public bool IsEnabled
        {
            get { return this.isEnabled; }
            set
            {
                if (this.isEnabled != value)
                {
                    this.isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                    Render();
                }
            }
        }

        /// <summary>
        /// Gets whether the node can be drawn.
        /// </summary>
        public bool IsVisible
        {
            get { return this.isVisible; }
            private set
            {
                if (this.isVisible != value)
                {
                    this.isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether a drag zooms into a rectangle rather than moves the picture.
        /// </summary>
        public bool IsRectangleZoomEnabled
        {
            get { return this.isRectangleZoomEnabled; }
            set
            {
                if (this.isRectangleZoomEnabled != value)
                {
                    this.isRectangleZoomEnabled = value;
                    OnPropertyChanged("IsRectangleZoomEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the picture stands on a dark opaque background.
        /// </summary>
        public bool HasDarkOpaqueBackground
        {
            get { return this.hasDarkOpaqueBackground; }
            set
            {
                if (this.hasDarkOpaqueBackground != value)
                {
                    this.hasDarkOpaqueBackground = value;
                    OnPropertyChanged("HasDarkOpaqueBackground");
                }
            }
        }

        private static IVisualizable GetVisualizable(Node node)
        {
            var objectNode = node as RemoteTreeObjectNode;
            return node as IVisualizable ?? (objectNode == null ? null : objectNode.Object as IVisualizable);
        }

        /// <summary>
        /// Draws the picture when the view is shown and has none; a picture of a node that is no
        /// longer shown is dropped.
        /// </summary>
        private async void Render()
        {
            var visualizable = GetVisualizable(this.node);
            if (!this.isEnabled || visualizable == null || this.bitmap != null)
            {
                return;
            }
            var version = ++this.renderVersion;
            BitmapSource result;
            try
            {
                result = await visualizable.RenderToBitmapAsync(MaxBitmapSize, MaxBitmapSize);
            }
            catch (Exception)
            {
                result = null;
            }
            if (version == this.renderVersion && visualizable == GetVisualizable(this.node))
            {
                this.Bitmap = result;
            }
        }
    }
}
