/*
 * Keeps a zoom and pan viewport and expresses it as one MatrixTransform. That transform is shared
 * by the inspected root element and the grid cue layer, so both move together. The viewport is a
 * width, where 1.0 shows the full root width and 0.5 means twice the size, plus an origin measured
 * in fractions of that width. Callers pass the root element first, then drive a drag with
 * StartDragging, repeated UpdateMousePosition and StopDragging. ZoomAboutLogicalMousePosition
 * zooms around the point last recorded by UpdateMousePosition. Each change rebuilds the matrix
 * from the viewport and VisualCues.Root.Size.Width.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace FirstFloor.XamlSpy.UI
{
    /// <summary>
    /// Provides support for zoom and pan operations
    /// </summary>
    internal class ZoomAndPanBehavior
    {
        /// <summary>
        /// Current transform.
        /// </summary>
        private MatrixTransform transform = new MatrixTransform();

        private FrameworkElement rootVisual;
        /// <summary>
        /// The fraction of the root width that is visible. The matrix scale is its inverse, so a
        /// value of 0.25 gives a scale of 4.
        /// </summary>
        private double viewportWidth = 1.0;
        private Point viewportOrigin = new Point(0, 0);
        private Point dragStartPos;
        private Point dragStartViewportOrigin;
        private bool dragging;
        /// <summary>
        /// Refreshed on every UpdateMousePosition call, even when no drag is in progress, and used
        /// as the centre for zooming.
        /// </summary>
        private Point logicalMousePosition = new Point();

        internal void InitializeRootVisual(FrameworkElement rootVisual)
        {
            this.rootVisual = rootVisual;
            this.rootVisual.RenderTransform = this.transform;
            // The grid cue layer gets the same transform instance, so any later change to its
            // Matrix moves the grid together with the root element.
            VisualCues.Grid.Container.RenderTransform = this.transform;
        }

        internal Transform Transform
        {
            get { return this.transform; }
        }

        internal void StartDragging(Point position)
        {
            // Incoming positions are in transformed space. Mapping them back through the inverse
            // keeps the drag start stable while the transform itself changes during the drag.
            position = this.transform.Inverse.TransformPoint(position);
            this.dragging = true;
            this.dragStartPos = position;
            this.dragStartViewportOrigin = viewportOrigin;
        }

        internal void UpdateMousePosition(Point position, double panelWidth)
        {
            position = this.transform.Inverse.TransformPoint(position);
            this.logicalMousePosition = ElementToLogicalPoint(position);

            if (this.dragging)
            {
                // Compute the delta in element space.
                double deltaX = this.dragStartPos.X - position.X;
                double deltaY = this.dragStartPos.Y - position.Y;

                // Convert the delta to viewport space and add it.
                Point viewportOrigin = this.dragStartViewportOrigin;
                // The element-space delta is divided by panelWidth to get a fraction of the panel,
                // then multiplied by viewportWidth to give viewport units. For example, a 100 px
                // move to the left with panelWidth 500 and viewportWidth 0.5 gives deltaX 100,
                // which adds 0.1 to the origin's X.
                viewportOrigin.X += (deltaX / panelWidth * this.viewportWidth);
                // Y is also divided by panelWidth, not by a height, because the viewport is
                // measured only by width and the scale is the same on both axes.
                viewportOrigin.Y += (deltaY / panelWidth * this.viewportWidth);

                // Update viewport.
                this.viewportOrigin = viewportOrigin;
                UpdateTransform();
            }
        }

        internal void ZoomAboutLogicalMousePosition(double zoomIncrementFactor)
        {
            // With a factor of 2 and width 1.0, the new width is 0.5 and scale is -0.5. With
            // origin 0 and logical X 200, the new origin X is 0 - 200 × -0.5 = 100. A factor of 1
            // leaves both the width and the origin unchanged, because scale becomes 0.
            double newVw = this.viewportWidth / zoomIncrementFactor;
            double scale = (newVw / this.viewportWidth) - 1.0;
            double newVOx = (this.viewportOrigin.X / zoomIncrementFactor) - (logicalMousePosition.X * scale);
            double newVOy = (this.viewportOrigin.Y / zoomIncrementFactor) - (logicalMousePosition.Y * scale);
            this.viewportWidth = newVw;
            this.viewportOrigin = new Point(newVOx, newVOy);
            UpdateTransform();
        }

        internal void StopDragging()
        {
            this.dragging = false;
        }

        internal void Reset()
        {
            // Writes the identity matrix directly instead of calling UpdateTransform. The dragging
            // flag and logicalMousePosition are left as they were.
            this.transform.Matrix = Matrix.Identity;
            this.viewportWidth = 1.0;
            this.viewportOrigin = new Point();
        }

        private Point ElementToLogicalPoint(Point elementPoint)
        {
            // Inverts the map used in UpdateTransform. For example, with root width 1000,
            // viewportWidth 0.5 and origin X 0.1, scale is 2000 and offsetX is -200, so element X
            // 300 maps to (300 + 200) / 2000 = 0.25.
            double scale = VisualCues.Root.Size.Width / this.viewportWidth;
            double offsetX = -this.viewportOrigin.X * scale;
            double offsetY = -this.viewportOrigin.Y * scale;

            return new Point((elementPoint.X - offsetX) / scale, (elementPoint.Y - offsetY) / scale);
        }

        private void UpdateTransform()
        {
            // The offset is scaled by the root width while M11 is just 1/viewportWidth, so the
            // origin is measured in fractions of the root width. For example, origin 0.1, root
            // width 1000 and viewportWidth 0.5 give M11 2 and OffsetX -200.
            double scale = (double)(VisualCues.Root.Size.Width / this.viewportWidth);
            double offsetX = -this.viewportOrigin.X * scale;
            double offsetY = -this.viewportOrigin.Y * scale;
            var matrix = new Matrix()
                             {
                                 M11 = 1.0 / this.viewportWidth,
                                 M12 = 0.0,
                                 M21 = 0.0,
                                 M22 = 1.0 / this.viewportWidth,
                                 OffsetX = offsetX,
                                 OffsetY = offsetY
                             };
            this.transform.Matrix = matrix;
        }
    }
}
