namespace Welnotec.Components.Page.ReportViewer.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using DecisionsFramework.ServiceLayer;
    using DecisionsFramework.ServiceLayer.Services.Content;

    using NorbeTix.UI.Controls;
using System.Windows.Controls.Primitives;
using NorbeTix.UI;


    /// <summary>
    /// This report selector uses a tree view
    /// </summary> 
    public class TreeReportSelector: ContentControl, IReportSelector, IClosable
    {
        #region Private Variables

        private string selectedReportId;
        
        private string selectedReportName;

        private ReportType reportType;

        /// <summary>
        /// Holds the last id, name and snapshot flag that were reported or refreshed, so an
        /// unchanged dialog close raises no selection event.
        /// </summary>
        private Tuple<string, string, bool> oldSelection;

        private TreeReportSelectionDialog selectDialog;

        /// <summary>
        /// Set when Initialize is called before the template supplies the dialog; OnApplyTemplate
        /// then replays the initialization once.
        /// </summary>
        private bool autoInitialize = false;
        #endregion

        #region interface properties

        public bool IsInitializable
        {
            get { return true; }
        }

        #endregion

        #region Events
        public event EventHandler<ReportSelectedEventArgs> ReportSelected;
        public event EventHandler<SnapshotSelectedEventArgs> SnapshotSelected;
        #endregion

        #region Properties

        /// <summary>
        /// The source folder containing the reports
        /// </summary>
        public string FolderId { get; set; }

        /// <summary>
        /// Default report for showing when a report is loaded with no specified reportid
        /// </summary>
        public string DefaultReportId { get; set; }

        public string DefaultFolderId { get; set; }
        
        public bool ShowDefaultReportList { get; set; }

        /// <summary>
        /// True if the tree selector will inlude the user's favorite reports. 
        /// If false then the user's favorites are not shown.
        /// </summary>
        public bool ShowFavorites { get; set; }

        /// <summary>
        /// True if the currently set folder is displayed in the tree (By default, this folder is not shown.)
        /// </summary>
        public bool ShowCurrentFolder { get; set; }

        /// <summary>
        /// True if the root folder (of all report folders) is shown in the tree.
        /// </summary>
        public bool ShowRootFolder { get; set; }

        /// <summary>
        /// Returns true if a default folder id is set (for retrieving the default folder's reports).
        /// </summary>
        public bool ShowDefaultFolder
        {
            get
            {
                return !string.IsNullOrEmpty(this.DefaultFolderId);
            }
        }

        /// <summary>
        /// Returns true if the tree selector is showing snapshots in the selection dialog.
        /// </summary>
        public bool ShowSnapshots
        {
            get
            {
                return ShowSnapshotsMode != ShowSnapshotMode.No ? true : false;
            }
        }
        public ShowSnapshotMode ShowSnapshotsMode {get; set; }


        public TimeSpan SnapshotTimespan { get; set; }
        /// <summary>
        /// Only in NewerThen mode is this a window ending now and starting SnapshotTimespan
        /// earlier, e.g. a 7-day span at 12:00 gives From 7 days before 12:00; in every other mode
        /// From and To are null.
        /// </summary>
        public DateTime? From {
            get { 
                return ShowSnapshotsMode == ShowSnapshotMode.NewerThen ? 
                    (DateTime?)DateTime.Now.Subtract(SnapshotTimespan) : null; 
            } 
        }
        public DateTime? To
        {
            get
            {
                return ShowSnapshotsMode == ShowSnapshotMode.NewerThen ?
                    (DateTime?)DateTime.Now : null;
            }
        }

        /// <summary>
        /// Sets the tree node label text for the root folder when ShowRootFolder is true.
        /// </summary>
        public string AllFoldersNodeLabel { get; set; }

        /// <summary>
        /// Gets or sets the id of the report that's currently selected.
        /// </summary>
        public string SelectedReportId
        {
            get
            {   
                return this.selectedReportId;
            }

            set
            {
                // The dialog is asked to update its selection only when the id actually changes,
                // and only once it exists.
                if (this.selectedReportId != value)
                {
                    this.selectedReportId = value;

                    if (this.selectDialog != null)
                        this.selectDialog.UpdateSelection();
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the currently selected report. Used for displaying
        /// the currently selected report when IReportSelector is initialized for the first time.
        /// </summary>
        public string SelectedReportName
        {
            get { return this.selectedReportName; }
            set { this.selectedReportName = value; OnSelectedReportNameChanged(); }
        }

        /// <summary>Lets a selector that shows the name (HybridReportLookup) show the new one.</summary>
        protected virtual void OnSelectedReportNameChanged()
        {
        }

        /// <summary>
        /// Gets or sets the type of report to be displayed.
        /// </summary>
        public ReportType ReportType
        {
            get { return this.reportType; }
            set { this.reportType = value; }
        }

        public bool ShowIcons { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// This method is used to refresh the display of the currently selected report.
        /// </summary>
        public void RefreshSelection(string selectedReportId, string selectedReportName, bool isSnapshot = false)
        {
            this.SelectedReportId = selectedReportId;
            this.SelectedReportName = selectedReportName;
            // Recorded as the last selection, so if the dialog later closes on this same item no
            // event is raised.
            this.oldSelection = new Tuple<string, string, bool>(SelectedReportId, SelectedReportName, isSnapshot);
        }

        /// <summary>
        /// Adds a report to the favorites list.
        /// </summary>
        public void AddToFavorites(string reportId)
        {
            if (!ShowFavorites)
                return;

            if (this.selectDialog == null)
                return;
            var root = this.selectDialog.RootNodeModel;

            if (root == null)
                return;

            if (root.Model.IsInitialized)
            {
                root.Model.AddToFavorites(reportId);
            }
        }

        /// <summary>
        /// Removes a report from the favorites list.
        /// </summary>
        public void RemoveFromFavorites(string reportId)
        {
            if (!ShowFavorites)
                return;

            if (this.selectDialog == null)
                return;
            var root = this.selectDialog.RootNodeModel;

            if (root == null)
                return;

            if (root.Model.IsInitialized)
            {
                root.Model.RemoveFromFavorites(reportId);
            }
        }


        /// <summary>
        /// Unlike the favorites methods, this does not check for a missing dialog and calls
        /// EnsureModel before reading the root node.
        /// </summary>
        public void AddSnapshot(string reportId, string snapshot)
        {
            this.selectDialog.EnsureModel();

            ReportRootNodeModel root = this.selectDialog.RootNodeModel;
            if (root.Model.IsInitialized)
            {
                root.Model.AddSnapshot(reportId, snapshot);
            }
        }



        public void Reset()
        {
        }



        #endregion
        void IReportSelector.Initialize()
        {

            if (this.selectDialog != null)
            {
                this.selectDialog.Owner = this;
                this.selectDialog.InitializeTree();
            }
            else
            {
                this.autoInitialize = true;
            }
        }
        /// <summary>
        /// Reads the dialog's current choice; UpdateSelection then ignores a choice with a null id
        /// or name and one identical to the last selection.
        /// </summary>
        public void Close()
        {
            this.UpdateSelection(this.selectDialog.SelectedReportId, this.selectDialog.SelectedReportName, this.selectDialog.IsSnapshotSelected);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.selectDialog = this.GetTemplateChild("TreeSelectionDialog") as TreeReportSelectionDialog;

            // Cleared before the call so that the replay happens only once per pending Initialize
            // request.
            if (this.autoInitialize)
            {
                this.autoInitialize = false;
                ((IReportSelector)this).Initialize();
            }
        }
		
        private void UpdateSelection(string id, string name, bool isSnapshot)
        {
            if (id == null || name == null)
                return;
            
            var selection = new Tuple<string, string, bool>(id, name, isSnapshot);

            if (oldSelection != null)
            { 
                if (oldSelection.Item1 == selection.Item1 && oldSelection.Item2 == selection.Item2 && oldSelection.Item3 == selection.Item3)
                {
                    // An identical selection raises no ReportSelected or SnapshotSelected event.
                    this.SelectedReportName = oldSelection.Item2;

                    // skip update if the selection has not changed at all
                    return;
                }
            }

            // The new selection is recorded before the events are raised, so a handler that closes
            // the dialog again with the same choice does not raise the event twice.
            oldSelection = selection;

            this.SelectedReportId = id;
            this.SelectedReportName = name;            
            
            // Snapshot choices raise only SnapshotSelected and report choices only ReportSelected,
            // and the snapshot name travels in the name argument.
            if (isSnapshot)
            {
                if (this.SnapshotSelected != null)
                    this.SnapshotSelected(this, new SnapshotSelectedEventArgs { ReportId = id, SnapshotName = name } as SnapshotSelectedEventArgs);
            }
            else 
            {
                if (this.ReportSelected != null)
                    this.ReportSelected(this, new ReportSelectedEventArgs { ReportId = id, ReportName = name } as ReportSelectedEventArgs);
            }
            
        }

    }

}
