/*
 * Loads the tree of chart sources shown by the selection dialog and the search box. Initialize
 * runs Load off the UI thread, on the reporting thread pool or on a new thread when no pool
 * exists. OnLoadCompleted then either reports the error or has FillTree build node models on the
 * UI thread, and FillTree sets IsInitialized, which raises Initialized. NodeModel must be set
 * before Initialize, because Load reads the mode, folders and favorites flag from it. Normalize
 * flattens the loaded nodes for searching, and ChartSourceNodeModelComparer removes duplicates by
 * id and label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.ProcessFlow.ServiceClasses;
using DecisionsFramework.Design.Report.Service;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Reporting;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.SearchFilters;
using DecisionsFramework.SL;

namespace Welnotec.Components.Page.Charts
{
    /// <summary>
    /// Expected to define <see cref="NodeModel"/> before initilization.
    /// </summary>
    public class ChartSourceRootTreeModel: ChartSourceTreeModel, ISilverTreeAsyncModel
    {
    	public ChartSourceRootTreeModel()
    		: base()
    	{
    	}
    	
        #region Initializable members
        private bool isInitialized;
        private ChartSourceForTree[] treeModel;
        
        /// <summary>
        /// Returns at once when the tree is already loaded or a load is marked busy. Otherwise both
        /// branches end in OnLoadCompleted.
        /// </summary>
        public void Initialize()
        {
            if (IsInitialized) return;
            if (IsBusy) return;

            var threadpool = LocalServicesHelper.ReportingThreadPool;

            if (threadpool != null)
            {
                threadpool.RunAsync(Load, OnLoadCompleted);
            }
            else
            {
                SilverDispatcher.StartThread(InitializeAsync);
            }
        }
        public event EventHandler Initialized;
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        public bool IsInitialized
        {
            get { return isInitialized; }
            // Every assignment raises Initialized, including an assignment of false, so handlers
            // that should run once must unsubscribe themselves.
            set
            {
                isInitialized = value;
                if (Initialized != null)
                    Initialized(this, EventArgs.Empty);
            }
        }
        public bool IsBusy { get; private set; }
        #endregion

        internal ChartSourceRootNodeModel NodeModel
        {
            get;
            set;
        }

        #region Initialization
        /// <summary>
        /// Chooses the service call by mode, and both calls receive the same folder and favorites
        /// arguments from NodeModel. Runs on a worker thread, so it only fills the result array and
        /// does not touch nodes.
        /// </summary>
        private void Load()
        {
            IsBusy = true;
            if (NodeModel.Mode == ChartDataSourceMode.Report)
            {
                treeModel = SilverServices.ReportViewService.BuildChartsSourcesFromReports(SilverServices.Context, NodeModel.DefaultFolderId, NodeModel.CurrentFolderId, NodeModel.IncludeFavorites);
            }
            else if (NodeModel.Mode == ChartDataSourceMode.Matrix)
            {
                treeModel = SilverServices.ReportViewService.BuildChartsSourcesFromMatrices(SilverServices.Context, NodeModel.DefaultFolderId, NodeModel.CurrentFolderId, NodeModel.IncludeFavorites);
            }
          
        }

        /// <summary>
        /// An error is reported only when someone subscribes to InitializeError; FillTree runs on
        /// the UI thread only after a successful load.
        /// </summary>
        private void OnLoadCompleted(System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            IsBusy = false;

            if (e.Error != null)
            {
                if (InitializeError != null)
                    InitializeError(this, new SilverTreeAsyncModelErrorArgs(e.Error));
            }
            else SilverDispatcher.Send(FillTree);
        }

        /// <summary>
        /// Used when there is no thread pool. It wraps the outcome of Load in the same completion
        /// arguments the pool would supply, and the finally block makes sure OnLoadCompleted runs
        /// whether or not Load throws.
        /// </summary>
        private void InitializeAsync()
        {
            System.ComponentModel.RunWorkerCompletedEventArgs e = null;
            try
            {
                Load();
                e = new System.ComponentModel.RunWorkerCompletedEventArgs(this, null, false);
            }
            catch (Exception ex)
            {
                e = new System.ComponentModel.RunWorkerCompletedEventArgs(this, ex, false);
            }
            finally
            {
                OnLoadCompleted(e);
            }
        }
        #endregion

        /// <summary>
        /// Every node is added before IsInitialized is set, so Initialized handlers see the
        /// complete tree.
        /// </summary>
        private void FillTree()
        {
            foreach (ChartSourceForTree chartSource in treeModel)
            {
                AddNode(new ChartSourceNodeModel(chartSource));
            }
            IsInitialized = true;
        }
        
        /// <summary>
        /// Walks the tree depth first with an explicit stack and yields each node that has a
        /// series. Children of an async child model that has not loaded are skipped. Nodes come out
        /// in reverse order of each list: for top-level nodes [A, B], B and its subtree are
        /// returned before A. The walk is lazy and runs only when the result is enumerated.
        /// </summary>
        internal IEnumerable<ChartSourceNodeModel> Normalize()
        {
            var stack = new Stack<ChartSourceNodeModel>(nodes.Cast<ChartSourceNodeModel>());

            while (stack.Count > 0)
            {
                ChartSourceNodeModel item = stack.Pop();
                if (item.Data != null && item.Data.Series != null)
                {
                    yield return item;
                }
                if (item.Children is ISilverTreeAsyncModel && !((ISilverTreeAsyncModel)item.Children).IsInitialized) continue;

                foreach (var child in item.Children.Nodes.Cast<ChartSourceNodeModel>())
                {
                    stack.Push(child);
                }
            }
        }
    }

    public class ChartSourceNodeModel : ISilverNodeModel
    {
        private string imageUri;
        public ChartSourceNodeModel()
        {
        }

        /// <summary>
        /// Builds the whole subtree at once from the nested ChartSourceForTree data. Reports get a
        /// document icon and favorites a star, and any other node has no image.
        /// </summary>
        public ChartSourceNodeModel(ChartSourceForTree chartSource)
        {
            Data = chartSource;

            if (chartSource.IsReport)
            {
                imageUri = ThemeManager.Instance.GetThemedImageByKey("IconDocument");
            }
            else if (chartSource.IsFavorite)
            {
                imageUri = ThemeManager.Instance.GetThemedImageByKey("IconStar");
            }

            foreach (ChartSourceForTree chartsSource in chartSource.Children ?? new ChartSourceForTree[0])
            {
                AddChildren(chartsSource);
            }
        }

        public ChartSourceForTree Data { get; private set; }

        #region ISilverNodeModel members
        public Style Style { get { return null; } }
        public Style LeafStyle { get { return null; } }
        public string StyleThemeKey { get { return string.Empty; } }
        public string LeafStyleThemeKey { get { return string.Empty; } }
        public string ImageURI { get { return imageUri; } }
        public string NodeIconStyleKey { get { return string.Empty; } }
        public string Id { get { return Data == null ? null : Data.Id; } }
        public string Label { get { return Data == null ? null : Data.Name; } }
        public bool ShowCheckBox { get { return false; } }
        /// <summary>
        /// Unlike Id, this reads Data without a null check, so it needs a node built from a
        /// ChartSourceForTree.
        /// </summary>
        public string ReportId { get { return Data.Id; } }
        public ISilverNodeModel ParentNode { get; set; }
        public ISilverTreeModel Children
        {
            get { return children; }
        }
        protected ChartSourceTreeModel children = new ChartSourceTreeModel();
        #endregion

        /// <summary>
        /// Sets this node as the child's parent, which the search labels and the Favorites check in
        /// IsCurrentNode rely on. Top-level nodes added by FillTree have no parent.
        /// </summary>
        public void AddChildren(ChartSourceForTree chartSource)
        {
            ChartSourceNodeModel childrenItem = new ChartSourceNodeModel(chartSource);
            childrenItem.ParentNode = this;
            children.AddNode(childrenItem);
        }

        public bool IsSelectable { get { return true; } }
    }
    
    internal class ChartSourceNodeModelComparer : IEqualityComparer<ChartSourceNodeModel>
    {
        public bool Equals(ChartSourceNodeModel x, ChartSourceNodeModel y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) return false;

            return x.Id == y.Id && x.Label == y.Label;
        }

        /// <summary>
        /// Hashes the same two fields that Equals compares, so nodes equal by id and label always
        /// land in the same bucket.
        /// </summary>
        public int GetHashCode(ChartSourceNodeModel obj)
        {
            if (ReferenceEquals(obj, null)) return 0;

            int labelHash = obj.Label == null ? 0 : obj.Label.GetHashCode();
            int idHash = obj.Id.GetHashCode();
            return labelHash ^ idHash;
        }
    }
}
