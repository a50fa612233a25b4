/*
 * Hosts a form design surface inside a grid and scroll view, and keeps their layout in step with
 * the surface's designer width and height. A set size makes the grid's column or row size to its
 * content and pins the grid to the top-left, while an unset size makes it stretch. ArrangeOverride
 * then switches the scroll bars to match. A resize thumb and remove buttons write those sizes, and
 * thumb drags mark the owning FormDesigner dirty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Providers;
using System.Linq;
using System.Windows.Media;
using Welnotec.Controls;
namespace Welnotec.Designers.Forms
{
    public partial class FormDesignerContent : UserControl
    {

        public FormDesignerContent()
        {
            InitializeComponent();
        }

        #region Event Handlers

        /// <summary>
        /// A width that is a number other than 0 makes the column Auto and left-aligns the grid, so
        /// the grid takes the designer's width. NaN or 0 goes back to a star column that stretches,
        /// and Star and Stretch are written only when not already in place.
        /// </summary>
        private void OnPresenterDesignerSizeChanged(object sender, EventArgs e)
        {
            if (!double.IsNaN(presenter.DesignerWidth) && presenter.DesignerWidth != 0)
            {
                presenterColumn.Width = new GridLength(1, GridUnitType.Auto);
                presenterGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            } else
            {
                if (!presenterColumn.Width.IsStar)
                    presenterColumn.Width = new GridLength(1, GridUnitType.Star);
                if (presenterGrid.HorizontalAlignment != System.Windows.HorizontalAlignment.Stretch)
                    presenterGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            }

            // Height follows the same rule, using the row and the vertical alignment.
            if (!double.IsNaN(presenter.DesignerHeight) && presenter.DesignerHeight != 0)
            {
                presenterRow.Height = new GridLength(1, GridUnitType.Auto);
                presenterGrid.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            } else
            {
                if (!presenterRow.Height.IsStar)
                    presenterRow.Height = new GridLength(1, GridUnitType.Star);
                if (presenterGrid.VerticalAlignment != System.Windows.VerticalAlignment.Stretch)
                    presenterGrid.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            }
            presenterGrid.InvalidateArrange();
        }

        private void OnRemoveDesignerWidthClick(object sender, RoutedEventArgs e)
        {
            // OnPresenterDesignerSizeChanged treats 0 the same as NaN, so the column goes back to
            // stretching.
            presenter.DesignerWidth = 0;
        }

        private void OnRemoveDesignerHeightClick(object sender, RoutedEventArgs e)
        {
            presenter.DesignerHeight = 0;
        }

        private void OnRemoveDesignerSizeClick(object sender, RoutedEventArgs e)
        {
            OnRemoveDesignerWidthClick(sender, e);
            OnRemoveDesignerHeightClick(sender, e);
        }

        private void OnResizeThumbDragProgress(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The event args are cast to GlobalPoint to get the pointer position relative to the
            // surface. Each dimension is clamped to at least 42, so dragging to (30, 200) gives a
            // 42 by 200 surface.
            Point guarder = ((GlobalPoint)e).GetPoint(presenter);
            presenter.DesignerWidth = Math.Max(42, guarder.X);
            presenter.DesignerHeight = Math.Max(42, guarder.Y);
            // The designer is marked dirty only when a FormDesigner is provided; the size changes
            // either way.
            FormDesigner designer = this.GetProvidedStuff<FormDesigner>();
            if (designer != null) designer.IsDirty = true;
        }

        private void OnResizeThumbDragStarted(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        #endregion

        #region Overrides of FrameworkElement

        protected override Size ArrangeOverride(Size finalSize)
        {
            finalSize = base.ArrangeOverride(finalSize);
            // Only NaN turns the horizontal scroll bar off; any number, including the 0 written by
            // the remove buttons, leaves it on Auto.
            if (!double.IsNaN(presenter.DesignerWidth))
            {
                if (view.HorizontalScrollBarVisibility != ScrollBarVisibility.Auto)
                    view.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            } else if (double.IsNaN(presenter.DesignerWidth))
            {
                if (view.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled)
                    view.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }

            if (!double.IsNaN(presenter.DesignerHeight))
            {
                if (view.VerticalScrollBarVisibility != ScrollBarVisibility.Auto)
                    view.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            } else if (double.IsNaN(presenter.DesignerHeight))
            {
                if (view.VerticalScrollBarVisibility != ScrollBarVisibility.Disabled)
                    view.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
            return finalSize;
        }

        #endregion

        public DesignSurface Presenter
        {
            get
            {
                return presenter;
            }
        }

        public Grid PresenterGrid
        {
            get
            {
                return presenterGrid;
            }
        }

        /// <summary>
        /// A click on the border selects the whole surface through the FormDesigner when one is
        /// provided, and otherwise just clears the adorned child.
        /// </summary>
        private void Border_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FormDesigner designer = this.GetProvidedStuff<FormDesigner>();
            if (designer != null)
                designer.SelectSurface();
            else
                presenter.SetAdornedChild(null);
        }
    }
}
