/*
 * Shows an in-place drop-down editor for a report cell's data template. EditCellElement builds a
 * new editor for each call and stores the cell view, the two merge data loaders and a close
 * callback, then calls Show. Show creates the CellEditorContent once, scrolls the cell into view,
 * initializes the content and opens the drop-down. Close refreshes the cell view, closes the
 * drop-down and passes the commit flag to the callback.
 */
using System;
using System.Linq;
using System.Windows;
using DecisionsFramework.Design.Report.Matrix;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Utilities;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Core;

namespace Welnotec.Designers.Reports.Templates.Views
{
    public class DataTemplateEditor : SilverDropDown
    {
        private Action<bool> closeEditorHandler;

        private CellEditorContent content;

        private CellDataTemplateView editedElement;
        private IMergeDataLoader dataLoader;
        private IMergeDataLoader imagesDataLoader;


        protected override void InitializeContent()
        {
            base.InitializeContent();

            // Positioning settings used by the SilverDropDown base: autoClose is turned off, the
            // left and bottom offsets get numeric values, and the right and top offsets are NaN.
            autoClose = false;
            offsetRight = double.NaN;
            offsetTop = double.NaN;
            offsetLeft = 0;
            offsetBottom = 3;
            verticalAlignment = VerticalAlignment.Top;
            horizontalAlignment = HorizontalAlignment.Left;
        }

        protected override FrameworkElement RootElement
        {
            // Falls back to the editor itself when no cell is set, so the base always gets a
            // non-null element.
            get { return (EditedElement != null ? (FrameworkElement) EditedElement : this); }
        }

        protected override FrameworkElement ContentElement
        {
            get { return content; }
        }


        public CellDataTemplateView EditedElement
        {
            get { return editedElement; }
            set { editedElement = value; }
        }


        public IMergeDataLoader DataLoader
        {
            get { return dataLoader; }
            private set { dataLoader = value; }
        }

        public IMergeDataLoader ImagesDataLoader
        {
            get { return imagesDataLoader; }
            private set { imagesDataLoader = value; }
        }


        public static void EditCellElement(CellDataTemplateView element, IMergeDataLoader dataLoader, IMergeDataLoader imagesDataLoader, Action<bool> closeEditorHandler)
        {
            if (element == null) return;

            DataTemplateEditor editor = new DataTemplateEditor();

            editor.EditedElement = element;
            editor.dataLoader = dataLoader;
            editor.imagesDataLoader = imagesDataLoader;

            editor.closeEditorHandler = closeEditorHandler;

            editor.Show();
        }


        public void Show()
        {
            if (EditedElement == null) return;

            if (content == null)
            {
                // Content is created on the first Show and reused afterwards, with this editor set
                // as its Owner.
                content = new CellEditorContent();
                content.Owner = this;
            }

            // Scrolling runs before the drop-down opens, so the cell has already moved when the
            // drop-down is opened.
            EnsureElementVisibility();

            content.InitializeEditor();
            OpenDropDown();
        }

        public void Close(bool commit)
        {
            if (EditedElement != null)
            {
                // The cell view is refreshed whether or not the edit is committed.
                EditedElement.Refresh();
            }

            CloseDropDown();
            if (closeEditorHandler != null) closeEditorHandler(commit);
        }

        private void EnsureElementVisibility()
        {
            // Only a cell inside a ScrollViewer is scrolled; with no ScrollContentPresenter
            // ancestor or no bounds, nothing moves.
            var scrollPresenter = EditedElement.GetVisualAncestors().FirstOrDefault(obj => obj is ScrollContentPresenter) as ScrollContentPresenter;
            if (scrollPresenter == null) return;

            Rect? area = EditedElement.GetBoundsRelativeTo(scrollPresenter);
            if (area == null) return;

            ScrollViewer scrollViewer = scrollPresenter.ScrollOwner;

            double width = scrollViewer.ViewportWidth;
            double hOffset = scrollViewer.HorizontalOffset;

            double delta = 0;
            // Bounds are relative to the presenter, that is, to the visible area. Example:
            // viewport 300 wide, cell spanning 20..400. Delta is 100, but 20 - 100 < 0, so the
            // offset is pulled back by 80 for a net +20, which aligns the cell's left edge; when
            // the cell is wider than the viewport, its left edge wins.
            if (width < area.Value.Right)
            {
                delta = area.Value.Right - width;
                hOffset += delta;
            }
            if ((area.Value.Left - delta) < 0)
            {
                hOffset -= delta - area.Value.Left;
            }


            double height = scrollViewer.ViewportHeight;
            double vOffset = scrollViewer.VerticalOffset;

            delta = 0;
            // The vertical pass uses the same rule, with the top edge taking priority over the
            // bottom.
            if (height < area.Value.Bottom)
            {
                delta = area.Value.Bottom - height;
                vOffset += delta;
            }
            if ((area.Value.Top - delta) < 0)
            {
                vOffset -= delta - area.Value.Top;
            }

            // Scroll calls are skipped when neither offset changed.
            if (hOffset != scrollViewer.HorizontalOffset) scrollViewer.ScrollToHorizontalOffset(hOffset);
            if (vOffset != scrollViewer.VerticalOffset) scrollViewer.ScrollToVerticalOffset(vOffset);
        }
    }
}
