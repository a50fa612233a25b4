using System;
using System.Linq;
using System.Windows;
using DecisionsFramework;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Controls.Timber;
using DecisionsFramework.SL;


namespace NorbeTix.UI.Controls.RichText.Internal
{
    /// <summary>
    /// NodeModel for MergeEditor tree
    /// </summary>
    public class MergeEditorNodeModel : SilverNodeModelBase<MergeEditorDataTreeModel>, ISilverUINodeModel
    {
        SilverNode uiNode;

        public MergeEditorNodeModel(IMergeDataLoader loader, string path, MergeEditorNodeType nodeType)
            : base(new MergeEditorDataTreeModel(loader, path, nodeType))
        {
            this.DataLoader = loader;
            this.NodeType = nodeType;
            this.DataField = path;

            // An empty path, as on the root, skips the label lookup and keeps the default Label.
            if (!string.IsNullOrWhiteSpace(path))
            {
                //Lookup text declared in mergegrid
                var label = DataLoader.GetLabel(path);
                if (!string.IsNullOrWhiteSpace(label))
                    Label = label;
                else
                {
                    // Falls back to the last dotted segment, so "Customer.Address.City" gives
                    // "City". A path with no dot gives the whole path, because LastIndexOf returns
                    // -1 and -1 + 1 is 0.
                    var nameEnd = path.Substring(Math.Max(0, path.LastIndexOf('.') + 1));
                    Label = StringUtils.CleanupString(nameEnd);  //Need to check text in mergegrid, if not exists, cleanup text
                }

            }
        }
        #region ISilverUINodeModel Members

        /// <summary>
        /// IMergeDataloader instance used to access data source
        /// </summary>
        public IMergeDataLoader DataLoader { get; private set; }

        public MergeEditorNodeType NodeType { get; private set; }
        public string DataField { get; private set; }

        /// <summary>
        /// The labels of the field and of the fields it lies under, outermost first, joined by
        /// " > " (e.g. "Customer > Address > City"); the category nodes above them are left out.
        /// </summary>
        public string FullLabel
        {
            get
            {
                string label = this.Label;
                string path = this.DataField ?? string.Empty;
                for (var parent = this.ParentNode as MergeEditorNodeModel; parent != null && !string.IsNullOrEmpty(parent.DataField) && path.StartsWith(parent.DataField + "."); parent = parent.ParentNode as MergeEditorNodeModel)
                    label = parent.Label + " > " + label;
                return label;
            }
        }

        public void SetView(UIElement element)
        {
            uiNode = element as SilverNode;
            Expand(uiNode);
        }

        /// <summary>
        /// The loader calls run off the UI thread, and only the Expanded assignment is sent back to
        /// it. A node with an empty DataField is never expanded. Data and DynamicData nodes expand
        /// only when their loaders return nothing beneath them. Categories expand only when
        /// DataField is "Data", and calculated data always expands.
        /// </summary>
        private void Expand(SilverNode node)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                // launch as another thread
                SilverDispatcher.StartThread<SilverNode>(Expand, node);
            }
            else
            {
                // This is running on separate thread - determine expanded state and dispatch
                bool expandNode = false;
                if (!string.IsNullOrEmpty(DataField))
                {
                    if (this.NodeType == MergeEditorNodeType.Data) // need to expand this one, if there are no movable branches down the way..
                    {
                        expandNode = !DataLoader.LoadData(DataField).Any();
                        if (expandNode)
                        {
                            var factoryLoader = this.DataLoader as IMergeFactoryDataLoader;
                            if (factoryLoader != null)
                            {
                                expandNode = !factoryLoader.LoadFactoryCategories(DataField).Any() && !factoryLoader.LoadFactoryData(DataField).Any();
                            }
                        }
                    }
                    if (this.NodeType == MergeEditorNodeType.DynamicData)
                    {
                        var dynLoader = this.DataLoader as IMergeDynamicDataLoader;
                        if (dynLoader != null)
                            expandNode = !dynLoader.LoadDynamicData(DataField).Any();
                    }
                    if (this.NodeType == MergeEditorNodeType.Category)
                        expandNode = (DataField == "Data"); //make sure data is expanded..
                    if (this.NodeType == MergeEditorNodeType.CalculatedData)
                        expandNode = true; //make sure calculated data is expanded...
                }
                // signal dispatcher that this thread needs to synch with the UI thread
                // restore.. (call the Send method to prevent overload..)
                SilverDispatcher.Send(() => { node.Expanded = expandNode; });
            }
        }

        /// <summary>
        /// Searches depth-first by DataField through this node and its child models. When nothing
        /// matches, nodeType is set to Category and the result is false.
        /// </summary>
        public bool ContainsNodeWithName(string name, out MergeEditorNodeType nodeType)
        {
            if (string.Equals(this.DataField, name))
            {
                nodeType = this.NodeType;
                return true;
            }
            MergeEditorDataTreeModel model = this.Children as MergeEditorDataTreeModel;
            if (model.Nodes != null && model.Nodes.Length > 0)
            {
                foreach (ISilverNodeModel nodemodel in model.Nodes)
                {
                    MergeEditorNodeModel node = nodemodel as MergeEditorNodeModel;
                    if (node != null)
                        if (node.ContainsNodeWithName(name, out nodeType))
                            return true;
                }
            }
            nodeType = MergeEditorNodeType.Category;
            return false;
        }
        #endregion
    }

    /// <summary>
    /// NodeModel for RootNode of the merge editor tree
    /// </summary>
    public class RootMergeEditorNodeModel : MergeEditorNodeModel
    {
        /// <summary>
        /// The root has an empty path and Category type, so it gets no computed label and is left
        /// collapsed.
        /// </summary>
        public RootMergeEditorNodeModel(IMergeDataLoader loader)
            : base(loader, string.Empty, MergeEditorNodeType.Category)
        { }
    }
}
