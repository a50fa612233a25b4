/*
 * Loads the report tree once in the background, builds its top-level nodes, then edits the loaded
 * tree for snapshots and favourites. Initialize runs Load on the reporting thread pool or, failing
 * that, on a new thread via InitializeAsync. Both paths end in OnLoadCompleted, which clears
 * IsBusy and either raises InitializeError or passes FillTree to the dispatcher. FillTree turns
 * each loaded entry into a node, optionally adds an all-folders node, then sets IsInitialized,
 * which raises Initialized.
 */
namespace Welnotec.Components.Page.ReportViewer
{
    #region Usings
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using NorbeTix.UI;
    using NorbeTix.UI.LocalServices;
    using NorbeTix.UI.Themes;
    using NorbeTix.UI.Tree;
    using DecisionsFramework.Design.Report.Service.Comunication;
    using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
    using DecisionsFramework.SL;

    #endregion

    /// <summary>
    /// Root report tree node model.
    /// </summary>
    public class ReportRootTreeModel : ReportTreeModel, ISilverTreeAsyncModel
    {
        #region Private Members

        /// <summary>
        /// Backing field for IsInitialized, whose setter also raises Initialized.
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// Tree model.
        /// </summary>
        protected ReportForTree[] treeModel;

        #endregion

        #region Initialize

        /// <summary>
        /// Initialize.
        /// </summary>
        public void Initialize()
        {
            // Repeat calls do nothing once FillTree has finished, or while an earlier load still
            // has IsBusy set.
            if (IsInitialized)
                return;

            if (IsBusy)
                return;

            // With a reporting thread pool, Load runs there and OnLoadCompleted is its completion
            // callback; without one, InitializeAsync runs the same pair on a new thread.
            IThreadPool threadPool = LocalServicesHelper.ReportingThreadPool;
            if (threadPool != null)
                threadPool.RunAsync(Load, OnLoadCompleted);
            else
                SilverDispatcher.StartThread(InitializeAsync);
        }

        #endregion

        #region Events

        /// <summary>
        /// Event fired when the tree model has been initialized.
        /// </summary>
        public event EventHandler Initialized;

        /// <summary>
        /// Event fired upon error.
        /// </summary>
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        #endregion

        #region Methods

        /// <summary>
        /// Load nodes.
        /// </summary>
        protected virtual void Load()
        {
            // The flag is set here rather than in Initialize, so it covers the service call
            // itself; OnLoadCompleted clears it on both success and failure.
            IsBusy = true;

            // The configured report type picks the service call; both calls take the same default,
            // folder, favourites, snapshot and From/To settings.
            if (this.Configuration.ReportType == ReportType.ReportsWithMatrix)
            {
                this.treeModel = SilverServices.ReportViewService.GetReportsWithMatrixForTree(SilverServices.Context,
                                                                               this.Configuration.DefaultReportId,
                                                                               this.Configuration.DefaultFolderId,
                                                                               this.Configuration.CurrentFolderId,
                                                                               this.Configuration.
                                                                                   IncludeFolderDefaultReports,
                                                                               this.Configuration.IncludeFavorites,
                                                                               this.Configuration.IncludeSnapshots,
                                                                               this.Configuration.From,
                                                                               this.Configuration.To);

            }
            else
            {
                this.treeModel = SilverServices.ReportViewService.GetReportsForTree(SilverServices.Context, 
                                                                     this.Configuration.DefaultReportId, 
                                                                     this.Configuration.DefaultFolderId,
                                                                     this.Configuration.CurrentFolderId, 
                                                                     this.Configuration.IncludeFolderDefaultReports,
                                                                     this.Configuration.IncludeFavorites,
                                                                     this.Configuration.IncludeSnapshots, 
                                                                     this.Configuration.From, this.Configuration.To, null);
            }
        }

        /// <summary>
        /// Event fires then nodes are loaded.
        /// </summary>
        /// <param name="e">Event args.</param>
        private void OnLoadCompleted(System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Cleared first, so after a failed load IsInitialized is still false and a later
            // Initialize call can start a new load.
            this.IsBusy = false;
            // If an error occurs, FillTree is not run; the error reaches InitializeError handlers
            // when there are any.
            if (e.Error != null)
            {
                if (InitializeError != null)
                    InitializeError(this, new SilverTreeAsyncModelErrorArgs(e.Error));
            }
            else
            {
                SilverDispatcher.Send(FillTree);
            }
        }

        /// <summary>
        /// Load async.
        /// </summary>
        private void InitializeAsync()
        {
            // Builds the completion arguments the thread pool would, so an exception from Load
            // becomes e.Error and both paths reach OnLoadCompleted alike.
            System.ComponentModel.RunWorkerCompletedEventArgs e = null;
            try
            {
                this.Load();

                e = new System.ComponentModel.RunWorkerCompletedEventArgs(this, null, false);
            }
            catch (Exception error)
            {
                e = new System.ComponentModel.RunWorkerCompletedEventArgs(this, error, false);
            }
            finally
            {
                // Runs in finally, so IsBusy is reset and one outcome is reported whether Load
                // returned or threw.
                OnLoadCompleted(e);
            }
        }

        /// <summary>
        /// Fill the tree.
        /// </summary>
        protected virtual void FillTree()
        {
            // Add nodes.
            foreach (ReportForTree reportForTree in this.treeModel)
                AddNode(new ReportNodeModel(reportForTree, Configuration.ShowIcons));

            // Add folder node.
            if (Configuration.ShowAllFolderNode)
            {
                // The all-folders node shares this tree's Configuration, has a null FolderId and
                // the configured label, and is added after the report nodes.
                FolderReportNodeModel folderNode = new FolderReportNodeModel(Configuration)
                {
                    FolderId = null,
                    FolderName = Configuration.AllFoldersNodeLabel
                };
                AddNode(folderNode);
            }

            // Setting this raises Initialized, so handlers run only after every node, including
            // the folder node, has been added.
            this.IsInitialized = true;
        }

        #endregion

        #region Internal Methods

        internal IEnumerable<ReportNodeModel> Normalize()
        {
            // Lazy depth-first walk seeded with the top-level nodes; a Stack pops the last pushed
            // node first, so siblings come out in reverse of their stored order.
            Stack<ISilverNodeModel> stack = new Stack<ISilverNodeModel>(nodes);

            while (stack.Count > 0)
            {
                ISilverNodeModel currentNode = stack.Pop();

                ReportNodeModel report = currentNode as ReportNodeModel;
                if (report != null)
                {
                    // Only report and snapshot entries are yielded; folder nodes and other entries
                    // are still walked for their children.
                    if (report.Data != null && (report.Data.IsReport || report.Data.IsSnapshot))
                        yield return report;
                }

                // Children of an asynchronous tree that has not finished initializing are not
                // visited, so only already-loaded nodes are returned.
                if (currentNode.Children is ISilverTreeAsyncModel && !((ISilverTreeAsyncModel)currentNode.Children).IsInitialized)
                    continue;

                foreach (ISilverNodeModel curChild in currentNode.Children.Nodes)
                    stack.Push(curChild);
            }
        }

        internal ReportNodeModel FindNode(string id)
        {
            // Only ReportNodeModel nodes are seeded and pushed, so a FolderReportNodeModel and
            // anything beneath it is never searched.
            Stack<ReportNodeModel> stack = new Stack<ReportNodeModel>(
                nodes.OfType<ReportNodeModel>());

            while (stack.Count > 0)
            {
                ReportNodeModel currentNode = stack.Pop();

                // Only reports match, not snapshots, since AddSnapshot gives a snapshot its
                // report's Id. The first match popped wins, so if the report also sits under the
                // favourites root, traversal order decides which copy is returned.
                if (currentNode.Data != null && currentNode.Data.IsReport)
                    if (0 == String.Compare(currentNode.Data.Id, id, StringComparison.InvariantCulture))
                        return currentNode;

                if (currentNode.Children is ISilverTreeAsyncModel && !((ISilverTreeAsyncModel)currentNode.Children).IsInitialized)
                    continue;

                foreach (ReportNodeModel curChild in currentNode.Children.Nodes.OfType<ReportNodeModel>())
                    stack.Push(curChild);
            }

            return null;
        }

        internal void AddSnapshot(string reportId, string snapshot)
        {
            // The snapshot entry reuses the report's Id and carries the snapshot text as its Name;
            // ReportNodeModel.ReportId later reads the parent's Id for snapshot nodes.
            var newNode = new ReportForTree
                              {
                                  Id = reportId,
                                  Name = snapshot,
                                  IsFavorite = false,
                                  IsReport = false,
                                  IsSnapshot = true,
                                  Children = new ReportForTree[0]
                              };

            ReportNodeModel found = FindNode(reportId);
            if (found != null)
                found.InternalAddChildren(newNode);
        }

        internal void AddToFavorites(string reportId)
        {
            ReportNodeModel found = FindNode(reportId);
            if (found == null)
                return;

            // Only top-level nodes are checked for the favourites root, identified by the Id
            // "FAV"; without one the call does nothing.
            ReportNodeModel favoriteRoot
                = (from item in nodes.OfType<ReportNodeModel>()
                   where item.Id == "FAV"
                   select item).FirstOrDefault();

            if (favoriteRoot == null)
                return;

            bool foundInFavorites = false;
            // Checks the favourites root's node list, so favourites added or removed at runtime
            // are seen here and a report is listed once.
            foreach (ReportNodeModel curChild in favoriteRoot.Children.Nodes.OfType<ReportNodeModel>())
            {
                if (curChild.Id == reportId)
                {
                    foundInFavorites = true;
                    break;
                }
            }

            // The new favourites child is built from the found report's own ReportForTree, so both
            // nodes share one Data object, while its icon setting comes from the favourites root.
            if (!foundInFavorites)
                favoriteRoot.InternalAddChildren(found.Data);
        }

        internal void RemoveFromFavorites(string reportId)
        {
            ReportNodeModel found = FindNode(reportId);

            if (found == null)
                return;

            ReportNodeModel favoriteRoot
                = (from item in nodes.OfType<ReportNodeModel>()
                   where item.Id == "FAV"
                   select item).FirstOrDefault();

            if (favoriteRoot == null)
                return;

            // The first favourites child whose Label equals the found report's Name is removed;
            // nothing happens if none matches.
            favoriteRoot.InternalRemoveChildren(found.Data.Name);
        }

        #endregion

        /// <summary>
        /// Gets a value indicating whether IsInitialized.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return this.isInitialized;
            }
            // Every assignment raises Initialized, even when the value is unchanged or set to
            // false.
            set
            {
                this.isInitialized = value;
                if (Initialized != null)
                    Initialized(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is busy.
        /// </summary>
        public bool IsBusy { get; protected set; }

        /// <summary>
        /// Gets or Sets the configuration.
        /// </summary>
        internal ConfigurationData Configuration { get; set; }
    }
}
