/*
 * Contract for a designer component that has a position and size, a view element and resize and
 * move operations. Its CanResize, CanMove and CanMoveFromResizer flags say which operations are
 * allowed. Two delegates carry resize and resize-handle event arguments.
 */
using System.Windows;

namespace Welnotec.Designers.Common
{
    public interface IResizableComponent
    {
        double Left { get; }
        double Top { get; }
        double Width { get; }
        double Height { get; }

        bool CanResize { get; }
        bool CanMove { get; }
        /// <summary>
        /// This indicates whether the component can be moved via it's
        /// resizer.
        /// </summary>
        bool CanMoveFromResizer { get; }
        void Resize(double width, double height);
        void Move(double left, double top);
        UIElement View { get; }
    }

    public delegate void ResizeEventHandler(object source, ResizeEventArgs args);

    public delegate void ResizeHandleEventHandler(object source, ResizeHandleEventArgs args);

}
