/*
 * A themed title control for a matrix header. It gets its style through a theme key and changes
 * visual state on hover. It exposes its template's remove button so that HeaderInfoView can show
 * or hide the button while the mouse is over the whole header.
 */
using NorbeTix.UI.Themes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorbeTix.UI.Controls.Matrix
{ 

    public class HeaderTitle : ContentControl
    {
        #region Fields

        private bool isMouseOver;
        private Button btnRemove;

        #endregion Fields

        #region Constructors

        public HeaderTitle()
        {
            // Sets the style key at construction so the themed template is in place before
            // OnApplyTemplate looks up its parts.
            ThemeManager.SetStyleKey(this, PART_HeaderTitleStyle);
        }

        #endregion Constructors


        #region Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btnRemove = GetTemplateChild(PART_btnRemove) as Button;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            isMouseOver = true;
            UpdateVisualState();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            isMouseOver = false;
            UpdateVisualState();
        }

        /// <summary>
        /// Does nothing before the template is applied or when the template has no button part.
        /// </summary>
        public void ToggleRemoveButtonVisibility(bool isVisible)
        {
            if (btnRemove != null)
            {
                // Changing opacity instead of Visibility keeps the button's layout space, so
                // showing it does not reflow the title.
                btnRemove.Opacity = isVisible ? 1 : 0;
            }
        }

        private void UpdateVisualState()
        {
            string visualState = isMouseOver ? MouseOverState : NormalState;
            VisualStateManager.GoToState(this, visualState, true);
        }

        #endregion Methods


        #region Constants


        private const string MouseOverState = "MouseOver";

        private const string NormalState = "Normal";

        /// <summary>
        /// Theme key for the style, and the name of the button part in the template.
        /// </summary>
        private const string PART_HeaderTitleStyle = "MatrixHeaderTitle";

        private const string PART_btnRemove = "btnRemove";

        #endregion Constants
    }
}
