/*
 * Opens a drop-down property editor anchored to a report-designer element, for either a cell
 * template model or a table slot model. Each static entry point builds a fresh editor, fills in
 * its read-only model and loader properties and the close callback, and then calls Show. Show
 * scrolls the anchor into view inside its nearest scroll presenter, creates the content control,
 * has it build its property editor, and opens the drop-down. Close shuts the drop-down and then
 * reports commit or cancel to the callback.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Controls.RichText;
using DecisionsFramework.ServiceLayer.Actions.Common;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;

namespace Welnotec.Designers.Reports.Templates.Views
{
    public class BehaviorEditor : SilverDropDown
    {
        /// <summary>
        /// Close calls this with the commit flag after the drop-down is shut. When it is null,
        /// closing reports nothing.
        /// </summary>
        private Action<bool> closeEditorHandler;
        private BehaviorEditorContent content;

        /// <summary>
        /// Sets the placement fields that the base drop-down reads: aligned left and top, left
        /// offset 0, bottom offset 1, NaN right and top offsets, and autoClose turned off.
        /// </summary>
        protected override void InitializeContent()
        {
            base.InitializeContent();

            this.autoClose = false;
            this.offsetRight = double.NaN;
            this.offsetTop = double.NaN;
            this.offsetLeft = 0;
            this.offsetBottom = 1;
            this.verticalAlignment = System.Windows.VerticalAlignment.Top;
            this.horizontalAlignment = System.Windows.HorizontalAlignment.Left;
        }

        /// <summary>
        /// Positions against the anchor element when one is set, and falls back to the editor
        /// itself otherwise.
        /// </summary>
        protected override System.Windows.FrameworkElement RootElement
        {
            get { return this.StickTo != null ? this.StickTo : this; }
        }

        protected override System.Windows.FrameworkElement ContentElement
        {
            get { return content; }
        }

        private FrameworkElement stickTo;
        public FrameworkElement StickTo { get => stickTo; set => stickTo = value; }

        private CellTemplateModel cellTemplateModel;
        public CellTemplateModel CellTemplateModel { get => cellTemplateModel; private set => cellTemplateModel = value; }

        private TableSlotInfoModel slotInfoModel;
        public TableSlotInfoModel SlotInfoModel { get => slotInfoModel; private set => slotInfoModel = value; }

        private IMergeDataLoader dataLoader;
        public IMergeDataLoader DataLoader { get => dataLoader; private set => dataLoader = value; }

        private IMergeDataLoader imagesDataLoader;
        public IMergeDataLoader ImagesDataLoader { get => imagesDataLoader; private set => imagesDataLoader = value; }

        /// <summary>
        /// Does nothing, and never calls closeEditorHandler, when the anchor or the model is null.
        /// SlotInfoModel stays null here, so the content builds its editor from the cell model.
        /// </summary>
        public static void EditCellBehavior(FrameworkElement stickTo, CellTemplateModel model, IMergeDataLoader dataLoader, IMergeDataLoader imagesDataLoader, Action<bool> closeEditorHandler)
        {
            if (stickTo == null) return;
            if (model == null) return;

            BehaviorEditor be = new BehaviorEditor()
            {
                StickTo = stickTo,
                DataLoader = dataLoader,
                ImagesDataLoader = imagesDataLoader,
                CellTemplateModel = model,
                closeEditorHandler = closeEditorHandler,
            };
            be.Show();
        }

        /// <summary>
        /// Same flow as EditCellBehavior but for a slot model. CellTemplateModel stays null, and
        /// that is what makes the content fall back to SlotInfoModel.
        /// </summary>
        public static void EditSlotBehaviorModel(FrameworkElement stickTo, TableSlotInfoModel slotInfoModel, IMergeDataLoader dataLoader, IMergeDataLoader imagesDataLoader, Action<bool> closeEditorHandler)
        {
            if (stickTo == null) return;
            if (slotInfoModel == null) return;

            BehaviorEditor be = new BehaviorEditor()
            {
                StickTo = stickTo,
                DataLoader = dataLoader,
                ImagesDataLoader = imagesDataLoader,
                SlotInfoModel = slotInfoModel,
                closeEditorHandler = closeEditorHandler,
            };
            be.Show();
        }

        public void Show()
        {
            if (StickTo == null) return;

            // Content is created once per editor instance and linked back through Owner, so it can
            // read the models and call Close.
            if (content == null)
            {
                content = new BehaviorEditorContent()
                {
                    Owner = this
                };
            }

            EnsureElementVisibility();
            // This has to run before the content's template is applied, because OnApplyTemplate
            // only places the property editor if it already exists.
            content.InitializeEditor();
            OpenDropDown();
        }

        public void Close(bool commit)
        {
            // The drop-down is shut before the callback runs, so the handler sees the editor
            // already closed.
            CloseDropDown();

            if (closeEditorHandler != null) closeEditorHandler(commit);
        }

        /// <summary>
        /// Scrolls the ScrollViewer that owns the nearest ScrollContentPresenter ancestor so that
        /// the anchor's bounds fit the viewport. With no such ancestor, or no bounds, nothing
        /// changes.
        /// </summary>
        private void EnsureElementVisibility()
        {
            ScrollContentPresenter scp = StickTo.GetVisualAncestors().FirstOrDefault(obj => obj is ScrollContentPresenter) as ScrollContentPresenter;

            if (scp == null) return;

            Rect? childRect;
            
            childRect = StickTo.GetBoundsRelativeTo(scp);
            if (!childRect.HasValue) return;

            ScrollViewer s = scp.ScrollOwner;

            double viewportWidth, currentScrollX;
            viewportWidth = s.ViewportWidth;
            currentScrollX = s.HorizontalOffset;

            // Example: viewport width 300 and anchor spanning 20..350. The change is 50, so the
            // offset grows by 50. The left edge would then sit at -30, so the offset is pulled
            // back by 30, a net +20 that aligns the left edge. When the anchor is wider than the
            // viewport, its left edge wins.
            double change = 0;
            if (viewportWidth < childRect.Value.Right)
            {
                change = childRect.Value.Right - viewportWidth;
                currentScrollX += change;
            }
            if (childRect.Value.Left - change < 0)
            {
                currentScrollX -= change - childRect.Value.Left;
            }

            double viewportHeight, currentScrollY;
            viewportHeight = s.ViewportHeight;
            currentScrollY = s.VerticalOffset;

            // The vertical pass mirrors the horizontal one using Top and Bottom. Change is reset
            // first so the horizontal amount is not carried over.
            change = 0;
            if (viewportHeight < childRect.Value.Bottom)
            {
                change = childRect.Value.Bottom - viewportHeight;
                currentScrollY += change;
            }
            if (childRect.Value.Top - change < 0)
            {
                currentScrollY -= change - childRect.Value.Top;
            }

            // Only an axis whose offset actually changed is scrolled.
            if (currentScrollX != s.HorizontalOffset) s.ScrollToHorizontalOffset(currentScrollX);
            if (currentScrollY != s.VerticalOffset) s.ScrollToVerticalOffset(currentScrollY);
        }
    }
}
