/*
 * A drop-down layer that shows the merge data tree in a 200 by 150 tree control and reports the
 * user's pick. Choosing a node that is not a category raises DataFieldSelected with the node's
 * DataField and type, then closes the layer. SetDataModel supplies the root node model that the
 * tree shows. Each Show clears the selection, so choosing the same node again still counts as a
 * change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;
using DecisionsFramework.SL;
using NorbeTix.UI.Controls.Timber;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    class MergeDataPickerLayer : SilverLayer
    {
        public MergeDataPickerLayer()
            : base()
        {
            tree = null;
            var content = new ContentControl
            {
                Content = tree = new SilverTree { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, Width = 200, Height = 150 },
            };
            // Needed to reconfigure themes - content control resource template missing something for this application
            ThemeManager.SetStyleKey(content, "MergeEditorDropDown");
            Content = content;

            // Attached once here. The handler ignores changes while the layer is hidden, such as
            // the selection reset that Show makes before showing.
            tree.SelectedNodeChanged += OnSelectedNodeChanged;

            this.ShowOverlay = false;
            this.AutoClose = true;
        }


        private void OnSelectedNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            // Selecting a null node, a node of another model type or a category node does nothing
            // and leaves the layer open.
            if (IsShown && args.NodeModel != null && args.NodeModel is MergeEditorNodeModel
                && ((MergeEditorNodeModel)args.NodeModel).NodeType != MergeEditorNodeType.Category)
            {
                if (this.DataFieldSelected != null)
                    this.DataFieldSelected(((MergeEditorNodeModel)args.NodeModel).DataField, ((MergeEditorNodeModel)args.NodeModel).NodeType);
                Close();
            }
        }
        SilverTree tree;

        /// <summary>
        /// Receives the chosen node's DataField and MergeEditorNodeType just before the layer
        /// closes.
        /// </summary>
        internal event Action<string, MergeEditorNodeType> DataFieldSelected = null;

        internal void SetDataModel(MergeEditorNodeModel model)
        {
            tree.RootModelNode = model;
        }

        /// <summary>
        /// Default show method - defaults to bottom left of attached visual.
        /// </summary>
        /// <param name="stickTo"></param>
        internal void Show(FrameworkElement stickTo)
        {
            // Cleared so that picking the previously chosen node raises SelectedNodeChanged again.
            tree.SelectedNode = null;
            this.LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(stickTo), 0, Double.NaN, Double.NaN, 0, false, false);
            this.Content.VerticalAlignment = VerticalAlignment.Top;  //in anticipation of the drop down menu going upward.
            this.Content.HorizontalAlignment = HorizontalAlignment.Left;
            this.Show();
        }

        /// <summary>
        /// Show method attaching menu to supplied rectangle on stickTo
        /// </summary>
        /// <param name="stickTo"></param>
        /// <param name="rect"></param>
        internal void Show(FrameworkElement stickTo, Rect rect)
        {
            tree.SelectedNode = null;
            this.LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(stickTo, rect), 0, Double.NaN, Double.NaN, 0, false, false);
            this.Content.VerticalAlignment = VerticalAlignment.Top;  //in anticipation of the drop down menu going upward.
            this.Content.HorizontalAlignment = HorizontalAlignment.Left;
            // The root visual's size bounds the measurement and is the limit the arranged
            // rectangle is checked against.
            var appSize = new Rect(new Point(0, 0), Application.Current.RootVisual.RenderSize);
            //measure content
            this.Content.Measure(new Size(appSize.Width, appSize.Height));
            //arrange content
            var arrangeRect = this.LayoutStrategy.ArrangeContent(this.Content, this.Content.DesiredSize);
            // Example: in a 600-high application, 150-high content arranged from 480 to 630
            // overflows. Since 480 − 150 = 330 > 0, topAlign becomes −150 and the layout is
            // rebuilt with it. With a top of 100, 100 − 150 ≤ 0, so topAlign stays NaN.
            if (arrangeRect.Bottom > appSize.Height)
            {
                double topAlign = arrangeRect.Top - this.Content.DesiredSize.Height > 0 ? -this.Content.DesiredSize.Height : Double.NaN;
                this.LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(stickTo, rect), 0, topAlign, Double.NaN, Double.NaN, false, false);
                this.Content.VerticalAlignment = VerticalAlignment.Top;
            }
            this.Show();
        }
    }
}
