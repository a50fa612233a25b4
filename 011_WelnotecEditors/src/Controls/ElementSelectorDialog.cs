/*
 * Shows a lazily loaded folder tree from which the user picks one element registration for the
 * owning selector. When the template is applied, the control takes the tree part and builds one
 * root model from the owner's folders, types and query, narrowed by behaviour when one is set. It
 * wires selection, click, double-click and key events back to the owner. Each folder's children
 * are fetched from the configuration service on a worker, added on the dispatcher, and then
 * announced through Initialized. Once the root model is initialized and the tree has loaded, the
 * owner's current element is found, selected, revealed and scrolled into view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Tree;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI.Themes;
using DecisionsFramework.SL;
using System.Threading;
using System.ComponentModel;
using DecisionsFramework.ServiceLayer;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Welnotec.Editors.Controls
{
    /// <summary>
    /// Picker body hosted by an ElementRegistrationSelector. Owner must be assigned before the
    /// template is applied, because building the model and handling clicks read Owner's settings
    /// and selection.
    /// </summary>
    public class ElementSelectorDialog : ContentControl
    {
        private SilverTree tree;
        private RootNodeModel rootNodeModel;
        private ElementRegistrationSelector owner;

        /// <summary>
        /// Gets/Sets the ElementRegistrationEditor that contains this element selector.
        /// </summary>
        public ElementRegistrationSelector Owner
        {
            get { return owner; }
            set { owner = value; }
        }


        /// <summary>
        /// A template can be applied more than once. The previous tree's handlers are detached
        /// first so an old tree no longer drives the owner.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            // Reset the old tree.
            if (tree != null)
                ResetTree();
            
            // GetTemplateChild returns null when the part is missing, and the tree is then left
            // uninitialized. A part of a different type makes the explicit cast throw.
            tree = (ElementRegistrationTree)GetTemplateChild("PART_Tree");

            if (tree != null)
                InitializeTree();
        }


        /// <summary>
        /// Selection has to wait for two things: the root model's data and the tree's Loaded event.
        /// If the data is already there, only Loaded is awaited. Otherwise OnTreeModelInitialized
        /// subscribes to Loaded once the data arrives.
        /// </summary>
        private void InitializeTree()
        {
            EnsureModel();

            if (rootNodeModel.Model.IsInitialized)
                tree.Loaded += OnTreeLoaded;
            else
                rootNodeModel.Model.Initialized += OnTreeModelInitialized;

            tree.RootModelNode = rootNodeModel;

            tree.SelectedNodeChanged += OnTreeSelectionChanged;
            tree.DoubleClicked += OnTreeDoubleClick;

            tree.NodeClicked += OnTreeNodeClicked;//Not to be confused with OnTreeDoubleClick

            tree.KeyUp += OnTreeKeyUp;
        }


        /// <summary>
        /// Builds the root model only on the first call and reuses it afterwards, so later changes
        /// to Owner's folders, types or query are not picked up. It is internal so the owner can
        /// force creation before the template exists.
        /// </summary>
        internal void EnsureModel()
        {
            if (rootNodeModel == null)
            {
                // With no behaviour name the owner's query is used on its own. With a behaviour
                // name, both the query and a behaviour-type filter must match, so an element the
                // query accepts is still hidden when its behaviour type differs.
                rootNodeModel = new RootNodeModel(
                    true, // Always show the root node.
                    Owner.FoldersToLookup,
                    true, // Always show the favorites node.
                    true, // Always show empty folders
                    Owner.ElementRegistrationTypes,
                    // The picker's behaviour narrows the tree as it does the Create dialog.
                    string.IsNullOrEmpty(Owner.ElementRegistrationBehavior) ? Owner.Query
                        : new IntersectFilter { FilterList = new[] { Owner.Query, new ElementBehaviorTypeFilter { BehaviorTypeName = Owner.ElementRegistrationBehavior } } });
            }
        }

        /// <summary>
        /// Detaches itself because the IsInitialized setter raises Initialized on every assignment.
        /// This handler must add the Loaded subscription only once.
        /// </summary>
        private void OnTreeModelInitialized(object sender, EventArgs e)
        {
            if(sender is ISilverTreeAsyncModel)
                ((ISilverTreeAsyncModel)sender).Initialized -= OnTreeModelInitialized;
            tree.Loaded += OnTreeLoaded;
        }


        /// <summary>
        /// Unsubscribes so the automatic selection runs only on the tree's first Loaded event, not
        /// when the control is reloaded.
        /// </summary>
        private void OnTreeLoaded(object sender, RoutedEventArgs e)
        {
            tree.Loaded -= OnTreeLoaded;
            EnsureSelection();
        }


        /// <summary>
        /// Predicate passed to FindNode. Favorites also list elements, so a match under a node
        /// labelled exactly "Favorites" is rejected and the element's real folder location gets
        /// selected instead.
        /// </summary>
        private bool IsCurrentNode(ISilverNodeModel node)
        {
            if (!(node is NodeModel))
                return false;

            // if parent node is Favorites, don't select it
            if (node.ParentNode != null && node.ParentNode.Label == "Favorites")
                return false;

            return ((NodeModel)node).Id == Owner.ElementId;
        }


        /// <summary>
        /// Selects the owner's current element. It does nothing when there is no element id, the
        /// root data has not arrived, or there is no tree. It is internal so the owner can call it
        /// again, for example after changing ElementId.
        /// </summary>
        internal void EnsureSelection()
        {
           
            if (String.IsNullOrWhiteSpace(Owner.ElementId))
              
                return;

            if (rootNodeModel == null
                || !rootNodeModel.Model.IsInitialized
                || tree == null)
                return;

            // Make sure all the nodes are expanded
            ExpandNode(tree.RootNode);

            // // Loop through all the nodes checking if they are the selected node.
            SilverNode selectedNode = tree.FindNode(IsCurrentNode);

            // If the element is not among the loaded nodes, the current tree selection is left
            // unchanged.
            if (selectedNode == null)
                return;
      

            // Set the selected node.
            tree.SelectedNode = selectedNode;

            // Make sure that all of its parents are expanded.
            while (selectedNode.ParentNode != null &&
                !selectedNode.ParentNode.Expanded)
            {
                // Walks upward and stops at the first ancestor that is already expanded, or at the
                // top. Example: with A > B > C and only A expanded, B is expanded and the walk
                // stops at A.
                selectedNode = selectedNode.ParentNode;
                selectedNode.Expanded = true;
            }

            // Scroll the selected node into view.
            tree.ScrollNodeIntoView(tree.SelectedNode);
        }


        /// <summary>
        /// Depth-first expansion that stops at any node whose children are an async model that has
        /// not loaded yet. Only data already in memory is shown.
        /// </summary>
        private void ExpandNode(SilverNode node)
        {
            ISilverNodeModel data = node.NodeData as ISilverNodeModel;

            if (data == null)
                return;

            if (data.Children is ISilverTreeAsyncModel
                && !((ISilverTreeAsyncModel)data.Children).IsInitialized)
                return;

            node.Expanded = true;

            foreach (var n in node.ChildNodes)
                ExpandNode(n);
        }


        /// <summary>
        /// Undoes the click, key and selection subscriptions made in InitializeTree and clears the
        /// root model, so the discarded tree holds no model data.
        /// </summary>
        private void ResetTree()
        {
            tree.DoubleClicked -= OnTreeDoubleClick;
            tree.NodeClicked -= OnTreeNodeClicked;//Not to be confused with OnTreeDoubleClick
            tree.KeyUp -= OnTreeKeyUp;

            tree.SelectedNodeChanged -= OnTreeSelectionChanged;
            tree.RootModelNode = null;
        }


        /// <summary>
        /// A double-click on a folder, or on a node whose children are still loading, toggles its
        /// expansion. On an element nothing happens here, because the single-click handler picks
        /// it.
        /// </summary>
        private void OnTreeDoubleClick(object sender, EventArgs e)
        {
            if (!IsAValidNodeSelected(tree))
            {
                tree.SelectedNode.Expanded = !tree.SelectedNode.Expanded;
            }
        }

        /// <summary>
        /// When you single-click an element item in the tree
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnTreeNodeClicked(object sender, SilverTreeNodeEventArgs args)
        {
            // Only clicks that land on an element node count as a pick; clicks on folders are
            // ignored.
            if (!IsAValidNodeSelected(tree))
                return;

            // Closes the popup before raising the owner's SelectionChanged. Owner.SelectedNode was
            // already set by the selection handler, so listeners see the new value.
            if (Owner != null)
                ((IClosable)Owner).Close();

            Owner.RaiseSelectionChanged();
        }


        /// <summary>
        /// Skips keys another handler already marked as handled. Escape closes the owner without
        /// raising a selection change.
        /// </summary>
        private void OnTreeKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Handled)
                return;

            if (e.Key == Key.Escape)
                ((IClosable) Owner)?.Close();
        }

        /// <summary>
        /// When you arrow up/down or click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnTreeSelectionChanged(object sender, SilverTreeNodeEventArgs args)
        {
            //ignore nodes from Favorites
            if (!IsAValidNodeSelected(tree))
                return;
            // Only NodeModel instances carry ElementForTree data, so other node models are
            // ignored.
            if (args.NodeModel == null || !(args.NodeModel is NodeModel))
                return;
            ElementForTree newNodeSelected = ((NodeModel)args.NodeModel).Data;
            // Assigns only when the selection actually changes, compared by Id. Example: owner
            // holds Id "a" and the new node has Id "a", so nothing is assigned. A new node with Id
            // "b", or a change from null to non-null, is assigned.
            if (!(Owner.SelectedNode == null && newNodeSelected == null 
                  || Owner.SelectedNode != null && newNodeSelected != null && Owner.SelectedNode.Id == newNodeSelected.Id)) 
            {
                //we have a valid new node selected
                Owner.SelectedNode = newNodeSelected;
            }
        }

        /// <summary>
        /// A selection is valid only when it is an element and its children, if they are an async
        /// model, have finished loading. Folders, empty selections and nodes without data return
        /// false.
        /// </summary>
        private bool IsAValidNodeSelected(SilverTree tree)
        {
            if (tree.SelectedNode == null)
                return false;

            if (tree.SelectedNode.NodeData == null)
                return false;

            // The explicit casts here and in the final return throw if a node's data is not a
            // NodeModel.
            ISilverNodeModel nodeModel = (ISilverNodeModel)tree.SelectedNode.NodeData;

			if (nodeModel == null)
				return false;			

            if (nodeModel.Children != null)
            {
                ISilverTreeAsyncModel children =
                    nodeModel.Children as ISilverTreeAsyncModel;
                if (children != null
                    && !children.IsInitialized)
                    return false;
            }

            return ((NodeModel)nodeModel).IsElement;
        }

        

        /// <summary>
        /// Plain child list used for elements and for nodes built from already-known data. Only its
        /// Internal methods raise change events.
        /// </summary>
        public class TreeModel : ISilverTreeModel
        {
            #region Events

            public event SilverTreeModelEventHandler NodeAdded;
            public event SilverTreeModelEventHandler NodeRemoved;

            #endregion

            #region Fields

            protected List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();

            #endregion

            #region ISilverTreeModel Members

            public ISilverNodeModel[] Nodes
            {
                get
                {
                    // Returns a fresh array each time, so callers cannot change the list through
                    // it.
                    return nodes.ToArray();
                }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Adds without raising NodeAdded. It is used while nodes are being built or filled,
            /// before the tree reads the list.
            /// </summary>
            public void AddNode(ISilverNodeModel node)
            {
                this.nodes.Add(node);
            }

            /// <summary>
            /// Raises NodeAdded with the index the node received. Example: with two nodes present,
            /// the added node is reported at index 2.
            /// </summary>
            internal void InternalAddNode(ISilverNodeModel node)
            {
                this.nodes.Add(node);

                if (this.NodeAdded != null)
                    this.NodeAdded(
                        this,
                        new SilverTreeModelEventArgs(
                            node, this.nodes.Count - 1));
            }

            /// <summary>
            /// An index outside 0..Count-1 is silently ignored. Otherwise the node is removed and
            /// reported with its former index.
            /// </summary>
            internal void InternalRemoveNodeAt(int index)
            {
                if (index < 0 || index > this.nodes.Count - 1)
                    return;

                ISilverNodeModel removedNode = this.nodes[index];
                this.nodes.RemoveAt(index);

                if (this.NodeRemoved != null)
                    this.NodeRemoved(
                        this,
                        new SilverTreeModelEventArgs(
                            removedNode, index));
            }

            #endregion
        }

        /// <summary>
        /// Child list that starts empty and is filled in the background by Loader. The filter
        /// settings it holds are copied onto folder nodes it creates, so they reach every level.
        /// </summary>
        private class AsyncTreeModel : TreeModel, ISilverTreeAsyncModel
        {
            #region Events

            public event EventHandler Initialized;
            public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

            #endregion

            #region Fields

            private bool isInitialized;

            /// <summary>
            /// Runs on a worker thread and returns the raw node data. When it is null, Initialize
            /// marks the model as ready without fetching anything.
            /// </summary>
            internal Func<ElementForTree[]> Loader;

            #endregion

            #region Properties

            public bool IsBusy { get; private set; }
            internal ElementForTree Element { get; set; }

            internal bool IncludeEmptyElements { get; set; }

            internal ElementType[] Attributes { get; set; }

            internal BaseElementRegistrationFilter Filter { get; set; }

            internal bool ShowRoot { get; set; }

            #endregion

            #region ISilverTreeAsyncModel Members

            #region IsInitialized

            /// <summary>
            /// The setter raises Initialized on every assignment, including assignment of the same
            /// value.
            /// </summary>
            public bool IsInitialized
            {
                get
                {
                    return isInitialized;
                }
                set
                {
                    isInitialized = value;

                    if (this.Initialized != null)
                        this.Initialized(this, EventArgs.Empty);
                }
            }

            #endregion

            #endregion

            ElementForTree[] treeData;

            #region Methods

            /// <summary>
            /// Does nothing once initialized or while a load is running. A thread pool from local
            /// services is preferred; otherwise a new thread runs InitializeAsync, which follows
            /// the same completion path.
            /// </summary>
            public void Initialize()
            {
                if (IsInitialized)
                    return;

                if (Loader == null)
                {
                    // Without a loader there is nothing to fetch, so just
                    // mark the tree as initialized.
                    IsInitialized = true;
                }
                else
                {
                    if (IsBusy)
                        return;

                    IThreadPool threadPool = LocalServicesHelper.ThreadPool;
                    if (threadPool != null)
                    {

                        threadPool.RunAsync(Load, OnLoadCompleted);
                    }
                    else
                    {
                        SilverDispatcher.StartThread(InitializeAsync);
                    }
                } 
            }


            /// <summary>
            /// Runs off the UI thread. The result is held in treeData until FillTree turns it into
            /// nodes.
            /// </summary>
            private void Load()
            {
                IsBusy = true;

                treeData = Loader();
            }


            /// <summary>
            /// Clears the busy flag first. On failure, IsInitialized stays false, so a later
            /// Initialize call will try again. On success, FillTree is sent to the dispatcher
            /// because the nodes feed the UI tree.
            /// </summary>
            private void OnLoadCompleted(RunWorkerCompletedEventArgs e)
            {
                IsBusy = false;

                // When an error occurs, FillTree does not run, and any InitializeError
                // subscribers are notified.
                if (e.Error != null)
                {
                    if (InitializeError != null)
                        InitializeError(this, new SilverTreeAsyncModelErrorArgs(e.Error));
                }
                else
                    SilverDispatcher.Send(FillTree);
            }


            /// <summary>
            /// Captures any exception from Load into the completion arguments. This way
            /// OnLoadCompleted runs on both success and failure, just as it does with the thread
            /// pool.
            /// </summary>
            private void InitializeAsync()
            {
                RunWorkerCompletedEventArgs args = null;

                try
                {
                    Load();
                    args = new RunWorkerCompletedEventArgs(this, null, false);
                }
                catch (Exception error)
                {
                    args = new RunWorkerCompletedEventArgs(this, error, false);
                }
                finally
                {
                    OnLoadCompleted(args);
                }
            }


            /// <summary>
            /// A model without an Element belongs to the root. Its entries become non-async nodes
            /// built from the data they already carry. A model with an Element belongs to a folder.
            /// Its entries become lazily loading nodes that inherit this model's filter settings.
            /// </summary>
            private void FillTree()
            {

                if (Element == null)
                {
                    foreach (var data in treeData)
                        this.AddNode(new ElementSelectorDialog.NodeModel(data, false));

                    if (ShowRoot)
                    {
                        // The synthetic "Root" node has a null Id and is not marked as an element,
                        // so it gets an async child model. LoadChildren then asks for subnodes of
                        // a null folder id.
                        NodeModel rootNodes = new NodeModel(new ElementForTree { Id = null, Name = "Root" });
                        rootNodes.IncludeEmptyElements = IncludeEmptyElements;
                        rootNodes.Attributes = Attributes;
                        rootNodes.Filter = Filter;
                        AddNode(rootNodes);
                    }
                }
                else
                {
                    foreach (var data in treeData)
                    {
                        NodeModel node = new NodeModel(data, true);
                        node.IncludeEmptyElements = IncludeEmptyElements;
                        node.Attributes = Attributes;
                        node.Filter = Filter;
                        this.AddNode(node);
                    }
                }

                // Set only after every node has been added, so Initialized subscribers see the
                // complete list.
                this.IsInitialized = true;
            }

            #endregion
        }

        /// <summary>
        /// Top-level tree node. It keeps its own copies of the settings for LoadRootNodes and
        /// copies the same settings onto its async model, so FillTree can pass them to the "Root"
        /// node.
        /// </summary>
        private class RootNodeModel : SilverNodeModelBase<AsyncTreeModel>
        {

            #region Properties
            private bool showRoot { get; set; }

            private bool includeFavorites { get; set; }

            private bool includeEmptyElements { get; set; }

            private string[] folders { get; set; }

            private ElementType[] attributes { get; set; }

            private BaseElementRegistrationFilter filter { get; set; }

            #endregion



            #region Construction

            public RootNodeModel(
                bool showRoot,
                string[] folders,
                bool includeFavorites,
                bool includeEmptyElements,
                ElementType[] attributes,
                BaseElementRegistrationFilter filter)
                : base(new AsyncTreeModel())
            {
                this.folders = folders;
                this.includeFavorites = includeFavorites;

                Model.ShowRoot = this.showRoot = showRoot;
                Model.IncludeEmptyElements = this.includeEmptyElements = includeEmptyElements;
                Model.Attributes = this.attributes = attributes;
                Model.Filter = this.filter = filter;
                // Binding the loader here means the first Initialize call on the model fetches the
                // top-level folders through NodeLoader.
                this.Model.Loader = LoadRootNodes;


            }

            #endregion

            #region Methods

            public ElementForTree[] LoadRootNodes()
            {
                return NodeLoader.LoadRootNodes(
                    this.folders,
                    includeFavorites,
                    includeEmptyElements,
                    attributes,
                    filter);
            }

            #endregion
        }

        /// <summary>
        /// Tree node wrapping one ElementForTree. Folders in async mode get a lazily loaded child
        /// model. Elements and non-async nodes get a plain list filled from the data's own
        /// Children.
        /// </summary>
        public class NodeModel : ISilverNodeModel
        {
            #region Fields

            protected TreeModel children;
            private string imageUri;

            #endregion

            #region Construction

            public NodeModel(ElementForTree element, bool isAsync = true)
            {
                if (isAsync && !element.IsElement)
                {
                    // Setting Element makes FillTree take the folder branch. LoadChildren uses
                    // this node's Id as the folder to query.
                    this.children = new AsyncTreeModel()
                    {
                        Element = element,
                        Loader = LoadChildren,
                    };
                }
                else
                {
                    this.children = new TreeModel();
                }

                this.Data = element;

                // We don't want pencil icons.
                if (element.IsElement)
                {
                    // Elements use the document icon and favorites use the star icon. Other
                    // folders keep a null image URI.
                    imageUri = ThemeManager.Instance.GetThemedImageByKey("IconDocument");
                }
                else if (element.IsFavorite)
                {
                    imageUri = ThemeManager.Instance.GetThemedImageByKey("IconStar");
                }

                
                // Children already in the data are added immediately and recursively with the same
                // async flag; a null Children array counts as none.
                foreach (var child in element.Children ?? new ElementForTree[0])
                {
                    this.AddChildren(
                        child,
                        isAsync: isAsync);
                }
            }

            #endregion

            #region ISilverNodeModel Members

            #region Properties

            public ElementForTree Data { get; private set; }

            public Style Style
            {
                get
                {
                    return null;
                }
            }

            public Style LeafStyle
            {
                get
                {
                    return null;
                }
            }

            public string StyleThemeKey
            {
                get
                {
                    return String.Empty;
                }
            }

            public string LeafStyleThemeKey
            {
                get
                {
                    return String.Empty;
                }
            }

            public string ImageURI
            {
                get
                {
                    return imageUri;
                }
            }

            public string NodeIconStyleKey
            {
                get
                {
                    return String.Empty;
                }
            }

            public bool ShowCheckBox
            {
                get
                {
                    return false;
                }
            }

            public string Id
            {
                get
                {
                    return Data == null ? null : Data.Id;
                }
            }

            public string Label
            {
                get
                {
                    return Data == null ? null : Data.Name;
                }
            }

            public bool IsElement
            {
                get
                {
                    return Data != null 
                        && Data.IsElement;
                }
            }

            /// <summary>
            /// IncludeEmptyElements, Attributes and Filter live on the async child model. On a
            /// plain model they read as false, an empty array and null, and values assigned to them
            /// are dropped.
            /// </summary>
            public bool IncludeEmptyElements
            {
                get
                {
                    if (children is AsyncTreeModel)
                        return ((AsyncTreeModel)children).IncludeEmptyElements;

                    return false;
                }
                set
                {
                    if (children is AsyncTreeModel)
                        ((AsyncTreeModel)children).IncludeEmptyElements = value;
                }
            }

            public ElementType[] Attributes
            {
                get
                {
                    if (children is AsyncTreeModel)
                        return ((AsyncTreeModel)children).Attributes;
                    return new ElementType[]{};
                }
                set
                {
                    if (children is AsyncTreeModel)
                        ((AsyncTreeModel)children).Attributes = value;
                }
            }

            public BaseElementRegistrationFilter Filter
            {
                get
                {
                    if (children is AsyncTreeModel)
                        return ((AsyncTreeModel)children).Filter;
                    return null;
                }
                set
                {
                    if (children is AsyncTreeModel)
                        ((AsyncTreeModel)children).Filter = value;
                }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Called by the child model's Loader on a worker thread. It queries the service for
            /// the contents of the folder whose id is this node's Id.
            /// </summary>
            public ElementForTree[] LoadChildren()
            {
                return NodeLoader.LoadSubNodes(
                        Id,
                        IncludeEmptyElements,
                        Attributes,
                        Filter);
            }

            #endregion

            #endregion

            #region ISilverHierarchicalNodeModel Members

            #region ParentNode

            private ISilverNodeModel parentNode;

            public ISilverNodeModel ParentNode
            {
                get { return parentNode; }
                set { parentNode = value; }
            }

            #endregion

            #region Children

            public ISilverTreeModel Children
            {
                get
                {
                    return children;
                }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Sets the parent link that IsCurrentNode uses for the Favorites check. The child is
            /// added through AddNode, so no NodeAdded event is raised.
            /// </summary>
            public void AddChildren(ElementForTree element, bool isAsync)
            {
                var newChild = new NodeModel(element, isAsync);
                newChild.ParentNode = this;
                children.AddNode(newChild);
            }

            #endregion

            #endregion

            #region ISilverTreeNodeModel Members

            public bool IsSelectable
            {
                get
                {
                    return true;
                }
            }

            #endregion
        }

        /// <summary>
        /// Treats two nodes as equal when both Id and Label match, or when they are the same
        /// reference. Two nulls are equal; one null is not.
        /// </summary>
        private class NodeModelComparer : IEqualityComparer<NodeModel>
        {
            public bool Equals(NodeModel x, NodeModel y)
            {
                if (Object.ReferenceEquals(x, y))
                    return true;

                if (Object.ReferenceEquals(x, null)
                    || Object.ReferenceEquals(y, null))
                    return false;

                return x.Id == y.Id
                    && x.Label == y.Label;
            }

            /// <summary>
            /// XOR of the two string hashes, with null counted as 0. Nodes that are equal under
            /// Equals therefore always hash the same.
            /// </summary>
            public int GetHashCode(NodeModel obj)
            {
                if (Object.ReferenceEquals(obj, null))
                    return 0;

                int hLabel = obj.Label == null ? 0 : obj.Label.GetHashCode();
                int hId = obj.Id == null ? 0 : obj.Id.GetHashCode();

                return hLabel ^ hId;
            }
        }

        /// <summary>
        /// Wraps the configuration service's two tree queries, passing the current service context.
        /// The async models call these on worker threads.
        /// </summary>
        private static class NodeLoader
        {
            public static ElementForTree[] LoadRootNodes(
                string[] folders,
                bool includeFavorites,
                bool includeEmptyFolders,
                ElementType[] types,
                BaseElementRegistrationFilter filter)
            {
                // Top-level query. It receives the folder list, the favorites and empty-folder
                // switches, the element types and the combined filter from the owner.
                return SilverServices.ConfigSerivce.GetElementsForTree(
                    SilverServices.Context,
                    folders,
                    includeFavorites,
                    includeEmptyFolders,
                    types,
                    filter);
            }

            public static ElementForTree[] LoadSubNodes(
                string folderId,
                bool includeEmptyFolders,
                ElementType[] attributes,
                BaseElementRegistrationFilter filter)
            {
                // Subfolder query for one folder id. It applies the same empty-folder switch,
                // types and filter as the top level.
                return SilverServices.ConfigSerivce.GetSubElementsForTree(
                    SilverServices.Context,
                    folderId,
                    includeEmptyFolders,
                    attributes,
                    filter);
            }
        }
    }
}
