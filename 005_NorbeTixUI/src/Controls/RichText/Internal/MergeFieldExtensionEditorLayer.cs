/*
 * Hosts a 200 by 150 ContextEditor in a drop-down layer that attaches to a given element and
 * closes itself when the editor raises EditComplete. SetEditingContext must be given a non-null id
 * so the editor receives a RemoteContextBuilder. The overload that takes a rectangle measures the
 * content against the root visual's size. If the panel would extend past the bottom, it re-anchors
 * it so the panel can sit above the target instead.
 */
using System;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    internal class MergeFieldExtensionEditorLayer : SilverLayer
    {
        private ContextEditor editor = null;
        private string editingContext;

        public MergeFieldExtensionEditorLayer()
        {
            ContentControl content = new ContentControl();

            content.Content = this.editor = new ContextEditor()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Width = 200,
                Height = 150
            };
            this.editor.EditComplete += EditorOnEditComplete;
            ThemeManager.SetStyleKey(content, "MergeEditorDropDown");
            this.Content = content;
            this.ShowOverlay = false;
            this.AutoClose = true;
        }

        /// <summary>
        /// Throws on null before changing anything. Each call replaces the editor's context
        /// builder.
        /// </summary>
        public void SetEditingContext(string contextId)
        {
            if (contextId == null) throw new ArgumentNullException("contextId");
            this.editingContext = contextId;
            this.editor.SetContextBuilder(new RemoteContextBuilder(contextId, false));
        }

        private void EditorOnEditComplete(object sender, EventArgs eventArgs)
        {
            this.Close();
        }
        /// <summary>
        /// Anchors to the whole element without checking space, so content near the bottom of the
        /// screen may be cut off.
        /// </summary>
        internal void Show(System.Windows.FrameworkElement stickTo)
        {
            this.LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(stickTo),
                    0, Double.NaN, Double.NaN, 0, false, false);
            this.Content.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            this.Content.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            this.Show();
        }

        internal void Show(System.Windows.FrameworkElement stickTo, System.Windows.Rect rect)
        {
            this.LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(stickTo, rect),
                    0, Double.NaN, Double.NaN, 0, false, false);
            this.Content.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            this.Content.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            
            // The rendered size of the root visual, placed at the origin, serves as both the
            // available space for Measure and the bottom limit for the overflow check.
            System.Windows.Rect loc = new System.Windows.Rect(new System.Windows.Point(0, 0), System.Windows.Application.Current.RootVisual.RenderSize);
            this.Content.Measure(new System.Windows.Size(loc.Width, loc.Height));
            // This is a trial placement, computed only to compare its bottom edge with the root
            // height.
            var desiredRect = this.LayoutStrategy.ArrangeContent(this.Content, this.Content.DesiredSize);
            if (desiredRect.Bottom > loc.Height)
            {
                // With a root height of 600, a content height of 150 and a trial rect from 500 to
                // 650, the bottom overflows. Since 500 minus 150 is 350, which is greater than 0,
                // stickBottom becomes -150. With a trial top of 120 instead, 120 minus 150 is not
                // positive, so NaN is passed and the panel gets no room above.
                var stickBottom = desiredRect.Top - this.Content.DesiredSize.Height > 0 ? -this.Content.DesiredSize.Height : double.NaN;
                this.LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(stickTo, rect),
                        0, stickBottom, Double.NaN, Double.NaN, false, false);
                this.Content.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            }

            this.Show();
        }
    }
}
