/*
 * Opens a drop-down editor beside one designer cell element and keeps it lined up with that
 * element. EditCellElement builds a CellEditor and calls Show. Show creates a CellEditorContent
 * once, lets it pick an editor for the element's template and opens the drop-down. While it is
 * open, each layout pass of the content scrolls the element into view and moves the content's
 * connectors to match the element's position. Close refreshes the element, closes the drop-down,
 * stops listening to layout passes and passes the commit flag to the handler given to
 * EditCellElement.
 */
namespace Welnotec.Designers.Reports.Templates
{
    using DecisionsFramework.Design.Report.Service.Comunication;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    public class CellEditor : NorbeTix.UI.Controls.SilverDropDown
    {
        /// <summary>
        /// Called from Close with true for confirm and false for cancel; may be null.
        /// </summary>
        private Action<bool> closeEditorHandler;
        private CellEditorContent content;
		private DesignerCellElement editedElement;
		private DesignReportContext reportContext;

		public DesignerCellElement EditedElement
		{
			get => this.editedElement; 
			set => this.editedElement = value;
		}

		public DesignReportContext ReportContext
		{
			get => this.reportContext; 
			private set => this.reportContext = value;
		}

		/// <summary>
		/// A null element opens nothing, so closeEditorHandler is never called in that case.
		/// </summary>
		public static void EditCellElement(DesignerCellElement element, DesignReportContext reportContext, Action<bool> closeEditorHandler)
        {
            if (element == null) return;

			var editor = new CellEditor() 
            {
                EditedElement = element,
    			ReportContext = reportContext,
    			closeEditorHandler = closeEditorHandler
            };

			editor.Show();
        }

        protected override void InitializeContent()
        {
            base.InitializeContent();

            this.autoClose = false;
            this.offsetRight = 3;
            this.offsetTop = -24d;
            this.offsetLeft = this.offsetBottom = double.NaN;
            this.verticalAlignment = VerticalAlignment.Top;
            this.horizontalAlignment = HorizontalAlignment.Left;
        }

        /// <summary>
        /// Falls back to the editor itself while no element is set.
        /// </summary>
        protected override FrameworkElement RootElement { get { return (FrameworkElement)EditedElement ?? this; } }

        protected override FrameworkElement ContentElement { get { return this.content; } }

        public void Show()
        {
            if (this.EditedElement == null) return;

            // The content is built once per editor and reused if Show runs again.
            if (this.content == null)
            {
                this.content = new CellEditorContent() { Owner = this };
            }

            // The editor inside the content is chosen before the drop-down opens.
            this.content.InitializeEditor();
            this.OpenDropDown();
            this.content.LayoutUpdated += this.OnContentLayoutUpdated;
        }

        public void Close(bool commit)
        {
            if (this.EditedElement != null)
            {
				// Refresh runs before the handler is called, so the element reflects its template
				// as CellEditorContent left it.
				this.EditedElement.Refresh();
			}

			this.CloseDropDown();
            // Detaching here stops position tracking once the drop-down is closed.
            this.content.LayoutUpdated -= this.OnContentLayoutUpdated;

            if (this.closeEditorHandler != null) this.closeEditorHandler(commit);
        }

        private void OnContentLayoutUpdated(object sender, EventArgs e)
        {
            this.EnsureElementVisibility();
            // The element's origin in content coordinates gives the vertical offset for the
            // connectors.
            var t = this.EditedElement.TransformToVisual(this.content);
            var offset = t.Transform(new Point(0, 0));
            this.content.SetAttachedElementOffset(offset);
        }

        /// <summary>
        /// Scrolls the owner of the nearest ScrollContentPresenter ancestor so the element's bounds
        /// fall inside the viewport; with no such ancestor or no bounds, nothing scrolls. Example:
        /// viewport width 200, element Left 20 and Right 260. The overflow is 60, so the offset
        /// grows by 60. Left minus 60 is -40, so the offset shrinks by 40, a net 20 that lines up
        /// the left edge. An element wider than the viewport therefore keeps its left edge visible.
        /// </summary>
        private void EnsureElementVisibility()
        {
            var presenter = (ScrollContentPresenter)this.EditedElement.GetVisualAncestors().FirstOrDefault(obj => obj is ScrollContentPresenter);
            if (presenter == null) return;

            var position = this.EditedElement.GetBoundsRelativeTo(presenter);
            if (position == null) return;

            var scrollOwner = presenter.ScrollOwner;

            // HORIZONTAL CHECK
            var viewPortWidth = scrollOwner.ViewportWidth;
            var currentOffsetX = scrollOwner.HorizontalOffset;
            var offsetOverflow = .0;

            if (viewPortWidth < position.Value.Right)
            {
                offsetOverflow = position.Value.Right - viewPortWidth;
                currentOffsetX += offsetOverflow;
            }

            if (position.Value.Left - offsetOverflow < 0)
            {
                // With no overflow and Left at -30, this moves the offset back by 30 to bring the
                // left edge in.
                currentOffsetX -= offsetOverflow - position.Value.Left;
            }

            // VERTICAL CHECK
            var viewPortHeight = scrollOwner.ViewportHeight;
            var currentOffsetY = scrollOwner.VerticalOffset;
            offsetOverflow = .0;

            if (viewPortHeight < position.Value.Bottom)
            {
                offsetOverflow = position.Value.Bottom - viewPortHeight;
                currentOffsetY += offsetOverflow;
            }

            // Same rule as horizontally: the top edge wins over the bottom when the element is
            // taller than the viewport.
            if (position.Value.Top - offsetOverflow < 0)
            {
                currentOffsetY -= offsetOverflow - position.Value.Top;
            }

            // Scrolling is requested only when an offset differs from the current one.
            if (currentOffsetX != scrollOwner.HorizontalOffset) scrollOwner.ScrollToHorizontalOffset(currentOffsetX);
            if (currentOffsetY != scrollOwner.VerticalOffset) scrollOwner.ScrollToVerticalOffset(currentOffsetY);
        }
    }
}
