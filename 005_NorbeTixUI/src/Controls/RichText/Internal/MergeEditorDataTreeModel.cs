/*
 * Builds one level of a lazily loaded merge-field tree: from a loader, a dotted path and a node
 * type, it asks the loader for names and wraps each one as a MergeEditorNodeModel exposed through
 * Nodes. Initialize starts the load at most once. The load runs inline, or on a started thread
 * when the loader loads asynchronously and the caller is on the UI thread. It ends by raising
 * Initialized or InitializeError. Optional loader interfaces for dynamic, factory and calculated
 * data are found by type tests, and each one adds its own entries. Normalize flattens the levels
 * that have already loaded into a sequence of field nodes.
 */
using NorbeTix.UI.Tree;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    public class MergeEditorDataTreeModel : ISilverTreeAsyncModel
    {
        internal const string DATA_NODE_NAME = "Data";
        internal const string CALCULATED_FIELDS_NODE_NAME = "Calculated Fields";

        /// <summary>
        /// Stays null until a load assigns it, and Nodes turns that into an empty array. A
        /// Calculated Fields category whose loader lacks IMergeCalculatedDataLoader, or a node type
        /// with no load branch, leaves it null for good.
        /// </summary>
        private ISilverNodeModel[] nodes = null;
        private IMergeDataLoader loader;
        private string currentPath;
        private MergeEditorNodeType currentNodeType;

        public MergeEditorDataTreeModel(IMergeDataLoader loader, string path, MergeEditorNodeType nodeType)
        {
            this.loader = loader;
            this.currentPath = path;
            this.currentNodeType = nodeType;
        }

        public ISilverNodeModel[] Nodes
        {
            get { return (this.nodes ?? new ISilverNodeModel[0]); }
        }
        /// <summary>
        /// Three states: null means never started, false means started but not finished (or
        /// failed), and true means loaded. A failed load stays false, so IsInitialized reports
        /// false and Initialize will not retry.
        /// </summary>
        private bool? initialized = null;
        public void Initialize()
        {
            // Any call after the first returns at once, even while the first load is still
            // running, so a second caller must wait for the Initialized event.
            if (initialized.HasValue) return;
            initialized = false;
            if (!loader.IsLoadingAsync)
                this.InitializeAsync();
            else
            {
                // Only an asynchronous loader called from the UI thread is moved to a new thread.
                // In every other case the load and its events run on the caller's thread.
                if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
                    DecisionsFramework.SL.SilverDispatcher.StartThread(() => this.InitializeAsync());
                else this.InitializeAsync();
            }
        }

        private void InitializeAsync()
        {
            try
            {
                // Category paths are dispatched as follows: "" builds the root, "Data" loads root
                // data with an empty path, "Calculated Fields" lists formulas, and any other path
                // (including null) goes to the dynamic/factory loader. Data and DynamicData load
                // the fields under their own path. Other node types load nothing but still end
                // initialized with no nodes.
                if (this.currentNodeType == MergeEditorNodeType.Category)
                {
                    switch (this.currentPath)
                    {
                        case "":
                            this.LoadCategories();
                            break;
                        case MergeEditorDataTreeModel.DATA_NODE_NAME:
                            this.LoadData(String.Empty);
                            break;
                        case MergeEditorDataTreeModel.CALCULATED_FIELDS_NODE_NAME:
                            this.LoadCalculatedFields();
                            break;
                        default:
                            this.LoadDynamicAndFactoryData(this.currentPath);
                            break;
                    }
                }
                else if (this.currentNodeType == MergeEditorNodeType.Data || this.currentNodeType == MergeEditorNodeType.DynamicData)
                    this.LoadData(this.currentPath);
                // This is set before the event is raised, so handlers already see IsInitialized as
                // true.
                this.initialized = true;
                if (this.Initialized != null)
                    this.Initialized(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                // If the load fails, initialized stays false and the exception goes only to
                // InitializeError subscribers. With none attached, it is dropped.
                if (this.InitializeError != null)
                    this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(e));
            }
        }

        /// <summary>
        /// The root shows at most two nodes, Data and then Calculated Fields, and each appears only
        /// if the loader has something under it. An empty loader gives an empty, but initialized,
        /// root.
        /// </summary>
        private void LoadCategories()
        {
            List<ISilverNodeModel> newNodes = new List<ISilverNodeModel>();

            // The presence checks call the loader themselves. Expanding Data later asks the loader
            // for the same lists again.
            if (this.LoaderHasData)
                newNodes.Add(new MergeEditorNodeModel(this.loader, DATA_NODE_NAME, MergeEditorNodeType.Category));

            if (this.LoaderHasCalculatedFields)
                newNodes.Add(new MergeEditorNodeModel(this.loader, CALCULATED_FIELDS_NODE_NAME, MergeEditorNodeType.Category));

            nodes = newNodes.ToArray();
        }
        private bool LoaderHasCalculatedFields
        {
            get
            {
                // The conditional cast yields null for a loader without the calculated interface,
                // so the check is false and no category appears.
                string[] allCalcs = (this.loader as IMergeCalculatedDataLoader)?.LoadCalculateData();
                return allCalcs != null && allCalcs.Length > 0;
            }
        }

        private bool LoaderHasData
        {
            get
            {
                // Here currentPath is the root path "". The root-level lists from all loader kinds
                // are pooled only to test whether any exists, and null results count as empty.
                List<string> res = new List<string>(this.loader.LoadData(this.currentPath) ?? new string[0]);
                if (this.loader is IMergeDynamicDataLoader)
                {
                    IMergeDynamicDataLoader dynamicLoader = this.loader as IMergeDynamicDataLoader;
                    res.AddRange(dynamicLoader.LoadDynamicCategories(String.Empty) ?? new string[0]);
                }
                if (this.loader is IMergeFactoryDataLoader)
                {
                    IMergeFactoryDataLoader factoryLoader = this.loader as IMergeFactoryDataLoader;
                    res.AddRange(factoryLoader.LoadFactoryCategories(String.Empty) ?? new string[0]);
                    var factoryData = factoryLoader.LoadFactoryData(String.Empty) ?? new string[0];
                    res.AddRange(factoryData);
                }
                return res.Count > 0;
            }
        }

        private void LoadCalculatedFields()
        {
            if (this.loader is IMergeCalculatedDataLoader)
            {
                var calcLoader = this.loader as IMergeCalculatedDataLoader;
                // Entries are sorted before blank ones are removed. Each remaining formula becomes
                // a CalculatedData leaf named by the entry itself, with no path prefix.
                this.nodes = (calcLoader.LoadCalculateData() ?? new string[0])
                    .OrderBy(fx => fx)
                    .Where(item => !String.IsNullOrWhiteSpace(item))
                    .Select(item => (ISilverNodeModel)new MergeEditorNodeModel(this.loader, item, MergeEditorNodeType.CalculatedData))
                    .ToArray();
            }
        }


        private void LoadData(string dataPath)
        {
            // A non-empty path gets a trailing dot so child names become full dotted paths. For
            // example, "Customer" with item "Name" gives "Customer.Name", and an empty path leaves
            // "Name" as it is. The loader still receives the original dataPath, even when it is
            // null.
            string buildPath = dataPath ?? String.Empty;
            if (buildPath.Length > 0)
                buildPath += '.';
            List<MergeEditorNodeModel> dataNodes = new List<MergeEditorNodeModel>();
            dataNodes.AddRange((this.loader.LoadData(dataPath) ?? new string[0])
                .Where(item => !string.IsNullOrWhiteSpace(item))
                .Select(item => new MergeEditorNodeModel(this.loader, buildPath + item, MergeEditorNodeType.Data))
                );

            if (this.loader is IMergeDynamicDataLoader)
            {
                IMergeDynamicDataLoader dynamicLoader = this.loader as IMergeDynamicDataLoader;
                dataNodes.AddRange(
                    (dynamicLoader.LoadDynamicCategories(dataPath) ?? new string[0])
                    .Where(item => !string.IsNullOrWhiteSpace(item))
                    .Where(item => dataNodes.Any(node => string.Equals(node.DataField, buildPath + item)) == false)
                    .Select(item => new MergeEditorNodeModel(this.loader, buildPath + item, MergeEditorNodeType.Category))
                );
                // Dynamic data fields are added only below the root. At the root only dynamic
                // categories are shown.
                if (!String.IsNullOrEmpty(dataPath))
                    dataNodes.AddRange(
                        (dynamicLoader.LoadDynamicData(dataPath) ?? new string[0])
                        .Where(item => !string.IsNullOrWhiteSpace(item))
                        .Select(item => new MergeEditorNodeModel(this.loader, buildPath + item, MergeEditorNodeType.DynamicData))
                    );
            }
            if (this.loader is IMergeFactoryDataLoader)
            {
                IMergeFactoryDataLoader factoryLoader = this.loader as IMergeFactoryDataLoader;
                dataNodes.AddRange(
                    (factoryLoader.LoadFactoryCategories(dataPath) ?? new string[0])
                    .Where(item => !string.IsNullOrWhiteSpace(item))
                    .Where(item => dataNodes.Any(node => string.Equals(node.DataField, buildPath + item)) == false)
                    .Select(item => new MergeEditorNodeModel(this.loader, buildPath + item, MergeEditorNodeType.Category))
                );
                // Unlike factory categories, factory data entries are not checked against existing
                // nodes, so duplicates can appear.
                var factoryData = factoryLoader.LoadFactoryData(dataPath) ?? new string[0];
                dataNodes.AddRange(
                    factoryData
                    .Where(item => !string.IsNullOrWhiteSpace(item))
                    .Select(item => new MergeEditorNodeModel(this.loader, buildPath + item, MergeEditorNodeType.Data))
                );
            }
            // The sort by Label is stable, so nodes with equal labels keep the order they were
            // added in: plain data, then dynamic, then factory.
            this.nodes = dataNodes.OrderBy(n => n.Label).Select(m => m as ISilverNodeModel).ToArray();
        }

        /// <summary>
        /// Used for category paths reached through dynamic or factory categories. The plain
        /// LoadData list is not consulted here, and dynamic categories are not checked for
        /// duplicates; only factory categories are.
        /// </summary>
        private void LoadDynamicAndFactoryData(string dataPath)
        {
            string buildPath = dataPath ?? String.Empty;
            if (buildPath.Length > 0)
                buildPath += '.';
            List<MergeEditorNodeModel> dataNodes = new List<MergeEditorNodeModel>();

            if (this.loader is IMergeDynamicDataLoader)
            {
                IMergeDynamicDataLoader dynamicLoader = this.loader as IMergeDynamicDataLoader;
                dataNodes.AddRange(
                    (dynamicLoader.LoadDynamicCategories(dataPath) ?? new string[0])
                    .Where(item => !string.IsNullOrWhiteSpace(item))
                    .Select(item => new MergeEditorNodeModel(this.loader, buildPath + item, MergeEditorNodeType.Category))
                );
                dataNodes.AddRange(
                    (dynamicLoader.LoadDynamicData(dataPath) ?? new string[0])
                    .Where(item => !string.IsNullOrWhiteSpace(item))
                    .Select(item => new MergeEditorNodeModel(this.loader, buildPath + item, MergeEditorNodeType.DynamicData))
                );
            }
            if (this.loader is IMergeFactoryDataLoader)
            {
                IMergeFactoryDataLoader factoryLoader = this.loader as IMergeFactoryDataLoader;
                dataNodes.AddRange(
                    (factoryLoader.LoadFactoryCategories(dataPath) ?? new string[0])
                    .Where(item => !string.IsNullOrWhiteSpace(item))
                    .Where(item => dataNodes.Any(node => string.Equals(node.DataField, buildPath + item)) == false)
                    .Select(item => new MergeEditorNodeModel(this.loader, buildPath + item, MergeEditorNodeType.Category))
                );
                dataNodes.AddRange(
                    (factoryLoader.LoadFactoryData(dataPath) ?? new string[0])
                    .Where(item => !string.IsNullOrWhiteSpace(item))
                    .Select(item => new MergeEditorNodeModel(this.loader, buildPath + item, MergeEditorNodeType.Data))
                );
            }
            this.nodes = dataNodes.OrderBy(n => n.Label).Select(m => m as ISilverNodeModel).ToArray();
        }

        /// <summary>
        /// Every field node (categories left out) loaded so far at and below this level, depth
        /// first in display order. Levels not loaded yet are not walked, so this starts no load.
        /// </summary>
        public IEnumerable<MergeEditorNodeModel> Normalize()
        {
            foreach (MergeEditorNodeModel node in this.Nodes.OfType<MergeEditorNodeModel>())
            {
                // A category node itself is not yielded, but its loaded children are still walked
                // below.
                if (node.NodeType != MergeEditorNodeType.Category)
                    yield return node;
                MergeEditorDataTreeModel children = node.Children as MergeEditorDataTreeModel;
                if (children != null && children.IsInitialized)
                    foreach (MergeEditorNodeModel child in children.Normalize())
                        yield return child;
            }
        }

        public event EventHandler Initialized;
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        /// <summary>
        /// Returns false before loading, while loading and after a failed load.
        /// </summary>
        public bool IsInitialized
        {
            get { return (this.initialized ?? false); }
        }
    }
}
