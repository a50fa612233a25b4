using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace NorbeTix.UI.Controls.Matrix
{
    /// <summary>
    /// Cell item that shows the "MouseOver" visual state while the pointer is over it or while its
    /// menu is open, so the highlight stays while the menu is in use.
    /// </summary>
    public class RichCellItem : Control
    {
        bool isMouseOver;
        bool isMenuVisible;
        /// <summary>
        /// Setting this re-evaluates the visual state at once; clearing it returns to "Normal" only
        /// if the pointer has also left.
        /// </summary>
        public bool IsMenuVisible
        {
            get { return isMenuVisible; }
            set
            {
                isMenuVisible = value;
                UpdateVisualState();
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            this.isMouseOver = true;
            this.UpdateVisualState();
        }

        /// <summary>
        /// Invoked when an unhandled <see cref="E:System.Windows.UIElement.MouseLeave"/> routed event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.Input.MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.isMouseOver = false;
            this.UpdateVisualState();
        }

        /// <summary>
        /// Both flags are combined here, so whichever of mouse leave or menu close happens last
        /// decides when the item goes back to "Normal".
        /// </summary>
        private void UpdateVisualState()
        {

            if (this.isMouseOver || isMenuVisible)
                VisualStateManager.GoToState(this, "MouseOver", true);
            else
                VisualStateManager.GoToState(this, "Normal", true);
        }
    }
}
