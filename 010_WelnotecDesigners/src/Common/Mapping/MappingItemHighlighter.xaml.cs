/*
 * Draws a Border from the control template behind a tree node's content, giving the first sibling
 * rounded top corners and a top margin and the last sibling rounded bottom corners and a bottom
 * margin. When loaded it finds its SilverNode through the provider lookup, redraws whenever that
 * node's sibling position changes, and lets go of the node when the node is disposed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Providers;

namespace Welnotec.Designers.Common.Mapping
{
    [TemplatePart(Name = "Highlighter", Type = typeof(Border))]
    public class MappingItemHighlighter : ContentControl
    {
        #region Fields

        private Border highlighter;
        private SilverNode node;

        #endregion

        #region Construction

        public MappingItemHighlighter()
        {
            this.Loaded += new RoutedEventHandler(this.OnMappingItemHighlighterLoaded);
        }

        #endregion

        #region Component Management

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // GetTemplateChild returns null when the template has no Highlighter part, and layout
            // updates are then skipped.
            highlighter = (Border)this.GetTemplateChild("Highlighter");

            this.UpdateHighlighterLayout();
        }

        private void OnMappingItemHighlighterLoaded(object sender, RoutedEventArgs e)
        {
            // If no node is found yet, the handler stays on Loaded so a later load can retry; once
            // a node is found it detaches itself.
            SilverNode n = this.GetProvidedStuff<SilverNode>();

            if (null == n)
                return;

            this.Loaded -= this.OnMappingItemHighlighterLoaded;

            if (null != this.node)
            {
                this.node.PropertyChanged -= this.OnSilverNodePropertyChanged;
                this.node.Disposing -= this.OnSilverNodeDisposing;
            }

            this.node = n;

            if (this.node != null)
            {
                this.node.PropertyChanged += this.OnSilverNodePropertyChanged;
                this.node.Disposing += this.OnSilverNodeDisposing;
            }

            this.UpdateHighlighterLayout();
        }

        #endregion

        #region Node Management

        /// <summary>
        /// IsInnerSibling also triggers a redraw, although the layout reads only the first and last
        /// flags.
        /// </summary>
        private void OnSilverNodePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When the status of the sidenesss changes, change the highlighting
            if (e.PropertyName == "IsFirstSibling" || e.PropertyName == "IsLastSibling" || e.PropertyName == "IsInnerSibling")
                this.UpdateHighlighterLayout();
        }

        /// <summary>
        /// Disposal of any node other than the one held is ignored.
        /// </summary>
        private void OnSilverNodeDisposing(SilverNode node, bool isDisposing)
        {
            // The node we were formatting is being disposed, unregister 
            // anything watching it and reset it to null.
            if (this.node == node)
            {
                this.node.PropertyChanged -= this.OnSilverNodePropertyChanged;
                this.node.Disposing -= this.OnSilverNodeDisposing;
                this.node = null;
            }
        }

        #endregion

        #region Layout and Formatting

        /// <summary>
        /// Does nothing until both the template part and the node are present, which is why
        /// OnApplyTemplate and the Loaded handler both call it. Example: a node that is both first
        /// and last gets margin 1 on all sides and radius 5 on all four corners, while an inner
        /// sibling gets margin 1,0,1,0 and square corners.
        /// </summary>
        private void UpdateHighlighterLayout()
        {
            if (null == this.node)
                return;

            if (null != this.highlighter)
            {
                // Adjust the first and last items to be slightly bigger and have rounded corners
                this.highlighter.Margin = new Thickness(1, this.node.IsFirstSibling ? 1 : 0, 1, this.node.IsLastSibling ? 1 : 0);
                this.highlighter.CornerRadius = new CornerRadius(
                    this.node.IsFirstSibling ? 5 : 0,
                    this.node.IsFirstSibling ? 5 : 0,
                    this.node.IsLastSibling ? 5 : 0,
                    this.node.IsLastSibling ? 5 : 0);
            }
        }

        #endregion
    }
}
