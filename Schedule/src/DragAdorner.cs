/*
 * Draws a 70% opaque image of a dragged element on the adorner layer of another element, at the
 * point last given to SetPosition. The image is painted through a VisualBrush over the dragged
 * element, at the size that element had when the adorner was created.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Schedule
{
    /// <summary>
    /// 拖动课程时跟随鼠标的半透明影像，画在被装饰元素的装饰层上
    /// </summary>
    public class DragAdorner : Adorner
    {
        private readonly VisualBrush mBrush;
        private readonly Size mSize;
        private Point mPosition;

        public DragAdorner(UIElement adornedElement, UIElement dragElement) : base(adornedElement)
        {
            mBrush = new VisualBrush(dragElement) { Opacity = 0.7 };
            // The size is captured once, so later resizing of the dragged element does not change
            // the drawn rectangle.
            mSize = dragElement.RenderSize;
            // Hit testing is off, so mouse input reaches the elements beneath the image.
            IsHitTestVisible = false;
        }

        /// 影像左上角，相对被装饰元素
        public void SetPosition(Point position)
        {
            mPosition = position;
            // Triggers OnRender to draw again at the new point.
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(mBrush, null, new Rect(mPosition, mSize));
        }
    }
}
