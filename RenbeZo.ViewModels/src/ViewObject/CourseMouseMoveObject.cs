/*
 * Groups a drag adorner, its source UI element, and a drag-drop flag.
 */
using Schedule;
using System.Windows;

namespace RenbeZo.ViewModels.ViewObject
{
    public class CourseMouseMoveObject
    {
        public DragAdorner MouseMoveDom;
        public UIElement Source;
        public bool IsDragDrop = false;
    }
}
