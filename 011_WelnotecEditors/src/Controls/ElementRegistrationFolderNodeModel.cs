/*
 * Loads an element registration tree off the UI thread. The node model hands its tree model
 * LoadRootElements as the loader. That loader asks the configuration service for the node's
 * folders, favorites flag, empty-folder flag and the current Types and Query. The tree model's
 * Initialize starts the first load, and Refresh copies Types and Query onto the model and reloads.
 * Each load runs on a new thread, then on the UI thread it replaces every node, sets IsInitialized
 * and raises Initialized, or raises InitializeError if it fails.
 */
using System;
using System.Linq;
using System.Threading;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Tree;

namespace Welnotec.Editors.Controls
{
    /// <summary>
    /// Root of an element registration tree: the folders (all of them when none are given), the
    /// favorites and the elements of the types set in Types that pass Query. Refresh loads the
    /// tree again with the current settings.
    /// </summary>
    public sealed class ElementRegistrationFolderNodeModel : SilverNodeModelBase<ElementRegistrationFolderTreeModel>
    {
        private readonly string[] folders;
        private readonly bool includeFavorites;
        private readonly bool includeEmptyFolders;

        public ElementRegistrationFolderNodeModel(string[] folders, string label, bool includeFavorites, bool includeEmptyFolders)
            : base(new ElementRegistrationFolderTreeModel())
        {
            this.folders = folders;
            this.Label = label;
            this.includeFavorites = includeFavorites;
            this.includeEmptyFolders = includeEmptyFolders;
            this.Model.Loader = LoadRootElements;
            // The empty-folder setting is set here so the first load carries it. Types and Filter
            // stay null until the first Refresh.
            this.Model.IncludeEmptyElements = includeEmptyFolders;
        }

        public BaseElementRegistrationFilter Query { get; set; }

        public ElementType[] Types { get; set; }

        public GetElementRegistrationFrom FolderFrom { get; set; }

        /// <summary>
        /// Drops the loaded nodes and loads them again in the background.
        /// </summary>
        public void Refresh()
        {
            this.Model.Types = Types;
            this.Model.Filter = Query;
            this.Model.IncludeEmptyElements = includeEmptyFolders;
            this.Model.Reload();
        }

        private ElementForTree[] LoadRootElements()
        {
            return SilverServices.ConfigSerivce.GetElementsForTree(SilverServices.Context, folders, includeFavorites, includeEmptyFolders, Types, Query);
        }
    }

    /// <summary>
    /// Nodes of an ElementRegistrationFolderNodeModel, loaded off the UI thread; each folder node
    /// loads its own children when opened.
    /// </summary>
    public sealed class ElementRegistrationFolderTreeModel : ElementSelectorDialog.TreeModel, ISilverTreeAsyncModel
    {
        internal Func<ElementForTree[]> Loader;
        internal ElementType[] Types { get; set; }
        internal BaseElementRegistrationFilter Filter { get; set; }
        internal bool IncludeEmptyElements { get; set; }
        private bool isInitialized;
        private int loadNumber;

        public event EventHandler Initialized;
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        public bool IsInitialized
        {
            get { return isInitialized; }
        }

        public void Initialize()
        {
            // Once any load has started, loadNumber is above zero, so this loads at most once;
            // even after a failed load, only Refresh starts another.
            if (isInitialized || loadNumber > 0)
                return;
            Reload();
        }

        internal void Reload()
        {
            // Each load gets a number. After two Refresh calls, loads 1 and 2 run, and if load 1
            // ends last, loadNumber is 2 and its data is dropped.
            int number = Interlocked.Increment(ref loadNumber);
            // The settings are captured on the calling thread, so the nodes get the settings this
            // load started with, even if they change meanwhile.
            ElementType[] types = Types;
            BaseElementRegistrationFilter filter = Filter;
            bool includeEmpty = IncludeEmptyElements;
            isInitialized = false;
            new Thread(() =>
            {
                try
                {
                    // With no loader, or a null result, the data is empty and the tree is cleared.
                    ElementForTree[] data = Loader == null ? new ElementForTree[0] : (Loader() ?? new ElementForTree[0]);
                    SilverDispatcher.Send(() =>
                    {
                        // A later Refresh wins over an earlier load still running.
                        if (number != loadNumber)
                            return;
                        // Nodes are removed from the end so the remaining indices stay valid.
                        while (Nodes.Length > 0)
                            InternalRemoveNodeAt(Nodes.Length - 1);
                        foreach (ElementForTree element in data.Where(e => e != null))
                        {
                            ElementSelectorDialog.NodeModel node = new ElementSelectorDialog.NodeModel(element, true);
                            node.IncludeEmptyElements = includeEmpty;
                            node.Attributes = types;
                            node.Filter = filter;
                            InternalAddNode(node);
                        }
                        isInitialized = true;
                        if (Initialized != null)
                            Initialized(this, EventArgs.Empty);
                    });
                }
                catch (Exception ex)
                {
                    SilverDispatcher.Send(() =>
                    {
                        // Errors from superseded loads are dropped, and IsInitialized stays false
                        // after a failure.
                        if (number == loadNumber && InitializeError != null)
                            InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex));
                    });
                }
            }).Start();
        }
    }
}
