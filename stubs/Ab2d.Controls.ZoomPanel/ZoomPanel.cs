// Stand-in for the commercial Ab2d ZoomPanel (not available here): holds only what this code base
// calls, written from its callers.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Ab2d.Controls
{
    /// <summary>
    /// Zooms and moves its content with the mouse. In Move mode, dragging moves the content; in
    /// Rectangle mode, the dragged rectangle is zoomed to fill the panel. Reset shows the content as
    /// it was.
    /// </summary>
    public class ZoomPanel : ContentControl
    {
        public enum ZoomModeType
        {
            Move,
            Rectangle
        }

        private readonly MatrixTransform transform = new MatrixTransform();
        private SelectionAdorner selection;
        private Point start;
        private Point last;

        public ZoomPanel()
        {
            this.Background = Brushes.Transparent;
            this.ClipToBounds = true;
        }

        public ZoomModeType ZoomMode { get; set; }

        public void Reset()
        {
            this.transform.Matrix = Matrix.Identity;
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            var oldElement = oldContent as UIElement;
            if (oldElement != null && oldElement.RenderTransform == this.transform)
            {
                oldElement.RenderTransform = Transform.Identity;
            }
            var newElement = newContent as UIElement;
            if (newElement != null)
            {
                newElement.RenderTransform = this.transform;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!(this.Content is UIElement) || !CaptureMouse())
            {
                return;
            }
            this.start = this.last = e.GetPosition(this);
            var layer = this.ZoomMode == ZoomModeType.Rectangle ? AdornerLayer.GetAdornerLayer(this) : null;
            if (layer != null)
            {
                this.selection = new SelectionAdorner(this);
                layer.Add(this.selection);
            }
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!this.IsMouseCaptured)
            {
                return;
            }
            var position = e.GetPosition(this);
            if (this.ZoomMode == ZoomModeType.Move)
            {
                var matrix = this.transform.Matrix;
                matrix.Translate(position.X - this.last.X, position.Y - this.last.Y);
                this.transform.Matrix = matrix;
            }
            else if (this.selection != null)
            {
                this.selection.Area = new Rect(this.start, position);
            }
            this.last = position;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!this.IsMouseCaptured)
            {
                return;
            }
            ReleaseMouseCapture();
            if (this.selection != null)
            {
                AdornerLayer.GetAdornerLayer(this).Remove(this.selection);
                this.selection = null;
            }
            if (this.ZoomMode == ZoomModeType.Rectangle)
            {
                ZoomTo(new Rect(this.start, e.GetPosition(this)));
            }
        }

        /// <summary>
        /// Scales the content so that the area, in panel coordinates, fills the panel, centered.
        /// </summary>
        private void ZoomTo(Rect area)
        {
            var content = this.Content as UIElement;
            if (content == null || area.Width < 2 || area.Height < 2)
            {
                return;
            }
            var scale = Math.Min(this.ActualWidth / area.Width, this.ActualHeight / area.Height);

            // The transform acts before the content's layout offset, so the zoom, made in panel
            // coordinates, is wrapped in that offset.
            var matrix = this.transform.Matrix;
            var offset = content.TranslatePoint(new Point(), this) - new Point(matrix.OffsetX, matrix.OffsetY);
            matrix.Translate(offset.X - area.X, offset.Y - area.Y);
            matrix.Scale(scale, scale);
            matrix.Translate((this.ActualWidth - area.Width * scale) / 2 - offset.X, (this.ActualHeight - area.Height * scale) / 2 - offset.Y);
            this.transform.Matrix = matrix;
        }

        /// <summary>
        /// Draws the rectangle being dragged.
        /// </summary>
        private sealed class SelectionAdorner : Adorner
        {
            private static readonly Pen Border = new Pen(Brushes.Gray, 1);
            private Rect area;

            public SelectionAdorner(UIElement panel)
                : base(panel)
            {
                this.IsHitTestVisible = false;
            }

            public Rect Area
            {
                set
                {
                    this.area = value;
                    InvalidateVisual();
                }
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                drawingContext.DrawRectangle(null, Border, this.area);
            }
        }
    }
}
