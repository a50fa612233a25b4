/*
 * Displays one HeaderInfo, which it holds as its DataContext. When the template is applied it
 * picks one of three title parts to match the header's shape. On mouse enter and leave it switches
 * visual state and shows or hides that title's remove button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorbeTix.UI.Controls.Matrix
{
    public class HeaderInfoView : ContentControl
    {
        #region Fields

        private bool isMouseOver;

        private HeaderTitle headerTitle;
        private HeaderTitle childHeaderTitle;
        private HeaderTitle leafHeaderTitle;
        private HeaderTitle topHeaderTitle;

        #endregion Fields


        #region Constructors
        public HeaderInfoView()
        { 
        }

        #endregion Constructors


        #region Methods
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A part that is missing or of another type comes back as null, and UpdateVisualState
            // then skips the button.
            childHeaderTitle = GetTemplateChild(PART_childTitle) as HeaderTitle;
            leafHeaderTitle = GetTemplateChild(PART_leafTitle) as HeaderTitle;
            topHeaderTitle = GetTemplateChild(PART_topTitle) as HeaderTitle;
            // Must follow the lookups, and runs only here, so a later change in the header's
            // children does not pick another title.
            UpdateHeaderTitleControl();
        }

        public HeaderInfoView(HeaderInfo header)
            : this()
        {
            this.DataContext = header;
        }

        private void UpdateHeaderTitleControl()
        {
            // Expects the DataContext to be a HeaderInfo, as the parameterized constructor sets
            // it.
            HeaderInfo header = this.DataContext as HeaderInfo;
            if (header.HasChildren)
            {
                // A header with two or more children uses childTitle and one with exactly one
                // child uses leafTitle; a header without children uses topTitle.
                headerTitle = header.IsCollapsable ? this.childHeaderTitle : this.leafHeaderTitle;
            }
            else
            {
                headerTitle = this.topHeaderTitle;
            }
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

        private void UpdateVisualState()
        {
            if (headerTitle != null)
                headerTitle.ToggleRemoveButtonVisibility(isMouseOver);

            String visualState = isMouseOver ? MouseOverState : NormalState;
            VisualStateManager.GoToState(this, visualState, true);
        }

        #endregion Methods


        #region Constants

        /// <summary>
        /// State and part names must match those declared in the control template.
        /// </summary>
        private const String MouseOverState = "MouseOver";

        private const String NormalState = "Normal";

        private const String PART_childTitle = "childTitle";

        private const String PART_leafTitle = "leafTitle";

        private const String PART_topTitle = "topTitle";

        #endregion Constants
    
    }
}
