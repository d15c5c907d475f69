/*
 * Draws a dashed rectangle over the adorned element while the left button is dragged, and reports
 * each drag step and the release to subscribers. The adorner's one visual child is a transparent
 * canvas, and the rectangle sits on that canvas. A pressed mouse move captures the mouse, sets
 * EndPoint and resizes the rectangle from StartPoint and EndPoint. Mouse up releases capture,
 * removes the adorner from its layer and raises the release event. StartPoint comes from the
 * constructor, and EndPoint stays null until the first pressed move.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Dradetro.GraphicElements.Controls.Adorners
{
    public class RubberbandAdorner : Adorner
    {
        public Point? StartPoint;

        public Point? EndPoint;

        private readonly Rectangle _rubberband;

        private readonly VisualCollection _visuals;

        private readonly Canvas _adornerCanvas;

        public delegate void OnMouseMoveEvent(object sender, MouseEventArgs e);

        public event OnMouseMoveEvent OnMouseMoveEventDelegate;

        public delegate void OnMouseUpEvent(object sender, MouseEventArgs e);

        public event OnMouseUpEvent OnMouseUpEventDelegate;

        protected override int VisualChildrenCount { get { return _visuals.Count; } }

        public RubberbandAdorner(UIElement designerCanvas, Point? dragStartPoint)
            : base(designerCanvas)
        {
            StartPoint = dragStartPoint;

            _adornerCanvas = new Canvas();

            // A transparent background, unlike a null one, makes the whole canvas hit-testable, so
            // the adorner gets mouse events everywhere and not only over the rectangle's stroke.
            _adornerCanvas.Background = Brushes.Transparent;

            // Registering the canvas here is what VisualChildrenCount and GetVisualChild read, so
            // the adorner reports exactly this one child.
            _visuals = new VisualCollection(this) { _adornerCanvas };

            _rubberband = new Rectangle()
            {
                Stroke = Brushes.Navy,
                StrokeThickness = 1,
                StrokeDashArray = new DoubleCollection(new double[] { 2 })
            };

            _adornerCanvas.Children.Add(_rubberband);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Moves without the left button are ignored, so hovering neither captures the mouse
            // nor moves EndPoint.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            // Capture keeps move and up events coming to the adorner after the pointer leaves its
            // bounds.
            if (!IsMouseCaptured)
            {
                CaptureMouse();
            }

            EndPoint = e.GetPosition(this);
            UpdateRubberband();
            // The handler runs after the rectangle is resized, so subscribers see the current
            // EndPoint.
            if (OnMouseMoveEventDelegate != null)
                OnMouseMoveEventDelegate(this, e);

            e.Handled = true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }

            // The adorner removes itself from its layer to end the drag; if it is not hosted by an
            // AdornerLayer, this step is skipped but the event below is still raised.
            var parent = Parent as AdornerLayer;
            if (parent != null)
            {
                parent.Remove(this);
            }

            // This can fire without any prior move, and EndPoint is then still null.
            if(OnMouseUpEventDelegate != null)
                OnMouseUpEventDelegate(this,e);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _adornerCanvas.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }

        private void UpdateRubberband()
        {
            // Nothing is drawn until both points exist. Min and Abs normalise any drag direction:
            // start (50,40) and end (20,100) give left 20, top 40, width 30 and height 60.
            if (StartPoint.HasValue && EndPoint.HasValue)
            {
                double left = Math.Min(StartPoint.Value.X, EndPoint.Value.X);
                double top = Math.Min(StartPoint.Value.Y, EndPoint.Value.Y);

                double width = Math.Abs(StartPoint.Value.X - EndPoint.Value.X);
                double height = Math.Abs(StartPoint.Value.Y - EndPoint.Value.Y);

                _rubberband.Width = width;
                _rubberband.Height = height;

                Canvas.SetLeft(_rubberband, left);
                Canvas.SetTop(_rubberband, top);
            }
        }
    }
}
