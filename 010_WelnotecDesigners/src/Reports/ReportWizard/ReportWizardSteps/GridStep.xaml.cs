namespace Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using NorbeTix.UI;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Controls.Layers;
    using NorbeTix.UI.Controls.RichText;
    using NorbeTix.UI.Core;
    using NorbeTix.UI.Dialogs;
    using DecisionsFramework.Design.Report.Service.Comunication;
    using DecisionsFramework.SL;
    using Welnotec.Designers.Reports.Components;
    using Welnotec.Designers.Reports.Controls;
    using Welnotec.Designers.Reports.Core;
    using Welnotec.Designers.Reports.ReportWizard.Controls;
    using Welnotec.Designers.Reports.ToolBox;
    using ClientEventsHandler = NorbeTix.UI.Core.ClientEventsHandler;

    public partial class GridStep : UserControl
    {
        #region Member Variable

        private ReportWizardScreen rptWizardScreen;

        private ColumnsCategoryNode reportColumnNode;

        protected NorbeTix.UI.Controls.PropertyGrid.ContextEditor ContextEditor
        {
            get
            {
                return contextEditor;
            }
        }

        private NorbeTix.UI.Controls.PropertyGrid.ContextEditor contextEditor = new NorbeTix.UI.Controls.PropertyGrid.ContextEditor();

        private CalculatedColumnToolboxRootNode reportCalculatedColumnNode;

        private bool reorderColumns = false;

        #endregion Member Variable

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GridStep" /> class.
        /// </summary>
        public GridStep()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridStep" /> class.
        /// </summary>
        /// <param name="rptWizardScreen">The rpt wizard screen.</param>
        public GridStep(ReportWizardScreen rptWizardScreen)
        {
            InitializeComponent();
            this.rptWizardScreen = rptWizardScreen;
            // The step installs itself as the wizard screen's content.
            this.rptWizardScreen.LayoutRoot.Child = this;
            this.reportDataLayout.PreviewRefreshed += this.reportDataLayout_PreviewRefreshed;
            this.reportDataLayout.ReportContext = rptWizardScreen.Context;
            // The first preview refresh fills SelectedColumns through PreviewRefreshed.
            this.reportDataLayout.RefreshPreview(rptWizardScreen.Context.ReportContextID);
            this.rptWizardScreen.ReportPreviewDataChanged += this.rptWizardScreen_ReportPreviewDataChanged;
            this.rptWizardScreen.ColumnPropertyChanged += this.rptWizardScreen_ColumnPropertyChanged;
            this.rptWizardScreen.CalculatedColumnPropertyChanged += this.rptWizardScreen_CalculatedColumnPropertyChanged;
            this.rptWizardScreen.GroupedColumnChanged += this.rptWizardScreen_GroupedColumnChanged;
            this.rptWizardScreen.OnColumnReorder += this.rptWizardScreen_OnColumnReorder;
            this.lstSelectedColumns.Edit += this.lstSelectedColumns_Edit;
            this.rptColumnsTree.RootModelNode = this.ReportColumnModel;
            this.rptCalculatedColumnsTree.RootModelNode = this.ReportCalculatedColumnModel;
            this.EnableNextButton();
        }
        #endregion Constructor

        #region Event Handlers

        /// <summary>
        /// Handles the OnColumnReorder event of the rptWizardScreen control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void rptWizardScreen_OnColumnReorder(object sender, EventArgs e)
        {
            // The event is acted on only for a reorder this step started. Reorders from elsewhere
            // leave the flag and focus alone.
            if (this.reorderColumns)
            {
                // The focus change and flag reset are routed through a worker thread and back to
                // the dispatcher. This lets them run after the current reorder notification, not
                // inside it.
                new Action(() =>
                {            
                    SilverDispatcher.Send((Action)(() =>
                    {
                        this.lstSelectedColumns.Focus();
                        this.reorderColumns = false;                                 
                    }));

                }).StartThread();
            }
        }

        /// <summary>
        /// Handles the PreviewRefreshed event of the reportDataLayout control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void reportDataLayout_PreviewRefreshed(object sender, EventArgs e)
        {
            DesignReportResultData previewData = sender as DesignReportResultData;

            if (previewData == null || previewData.Columns == null)
            {
                return;
            }
            // While a reorder is pending, preview data may still show the old column order.
            // Rebuilding the list from it would undo the move the user just made.
            if (!reorderColumns)
            {
                // Each refresh replaces SelectedColumns with a new collection built from the
                // server's preview columns. Any element reference held from earlier is no longer
                // in the list afterwards.
                this.rptWizardScreen.SelectedColumns = new ObservableCollection<SilverReportColumnElement>(previewData.Columns.Select(
                (ReportColumnInfo rptInfo) => new SilverReportColumnElement(rptInfo)));

                // Assigning the same collection again would not re-render the list, so ItemsSource
                // is first set to another value to force the control to rebind.
                this.lstSelectedColumns.ItemsSource = string.Empty; // required to force screen to refresh
                this.lstSelectedColumns.ItemsSource = this.rptWizardScreen.SelectedColumns;
            }
        }

        /// <summary>
        /// Enables the next button.
        /// </summary>
        private void EnableNextButton()
        {
            // Next is disabled only for a chart report with no selected columns. An ordinary grid
            // report may continue with zero columns.
            this.btnNext.IsEnabled = this.rptWizardScreen.SelectedColumns.Count == 0 && this.rptWizardScreen.IsChart ? false : true;
        }

        /// <summary>
        /// Handles the ColumnPropertyChanged event of the rptWizardScreen control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void rptWizardScreen_ColumnPropertyChanged(object sender, EventArgs e)
        {
            ColumnPropertyChanged info = sender as ColumnPropertyChanged;
            if (info != null)
            {
                if (info.ColumnContextId != null)
                {
                    // A renamed column is matched by remote context id. If it is not in the list,
                    // only the preview is refreshed.
                    SilverReportColumnElement selectedColumn = this.rptWizardScreen.SelectedColumns.Where(
                        (SilverReportColumnElement p) => p.RemoteContextID == info.ColumnContextId).FirstOrDefault();
                    if (selectedColumn != null)
                    {
                        selectedColumn.ComponentName = info.Title;
                        RefreshReportFilterItem();
                    }        
                }

                // The preview refreshes even when no column context id is present, since a
                // report-level property may have changed.
                this.reportDataLayout.RefreshPreview(info.ReportContextId);
            }
        }

        /// <summary>
        /// Handles the GroupedColumnChanged event of the rptWizardScreen control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void rptWizardScreen_GroupedColumnChanged(object sender, EventArgs e)
        {
            GroupedColumnChanged info = sender as GroupedColumnChanged;
            if (info != null)
            {
                // The grouped column list is replaced with a copy of the new names, not merged.
                this.rptWizardScreen.GroupedColumns = new ObservableCollection<string>(info.NewGroupedColumns);
                this.reportDataLayout.RefreshPreview(info.ReportContextId);
            }
        }

        /// <summary>
        /// Handles the CalculatedColumnPropertyChanged event of the rptWizardScreen control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void rptWizardScreen_CalculatedColumnPropertyChanged(object sender, EventArgs e)
        {
            CalculatedColumnPropertyChanged info = sender as CalculatedColumnPropertyChanged;
            if (info != null)
            {
                if (info.ObjectContextId != null)
                {
                    SilverReportColumnElement selectedColumn = this.rptWizardScreen.SelectedColumns.Where(
                        (SilverReportColumnElement p) => p.RemoteContextID == info.ObjectContextId).FirstOrDefault();
                    if (selectedColumn != null)
                    {
                        selectedColumn.ComponentName = info.Title;
                        RefreshReportFilterItem();
                    }       
                }
                this.reportDataLayout.RefreshPreview(info.ReportContextId);
            }
        }

        /// <summary>
        /// Handles the ReportPreviewDataChanged event of the rptWizardScreen control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void rptWizardScreen_ReportPreviewDataChanged(object sender, EventArgs e)
        {
            ReportPreviewDataChanged info = sender as ReportPreviewDataChanged;
            if (info != null)
            {
                this.reportDataLayout.RefreshPreview(info.ReportContextId);
            }
        }

        private void RefreshReportFilterItem()
        {
            this.lstSelectedColumns.ItemsSource = string.Empty; // required to force screen to refresh
            this.lstSelectedColumns.ItemsSource = this.rptWizardScreen.SelectedColumns;
        }

        /// <summary>
        /// Handles the GotFocus event of the rptColumnsTree control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void rptColumnsTree_GotFocus(object sender, RoutedEventArgs e)
        {
            // Only one tree keeps a selection at a time, so the add button acts on the tree the
            // user last used.
            this.rptCalculatedColumnsTree.SelectedNode = null;
        }
        /// <summary>
        /// Handles the GotFocus event of the rptCalculatedColumnsTree control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void rptCalculatedColumnsTree_GotFocus(object sender, RoutedEventArgs e)
        {
            this.rptColumnsTree.SelectedNode = null;
        }

        /// <summary>
        /// Handles the Click event of the btnCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            MessageDialog.Show("ReportWizard Cancellation", "Are you sure you want to cancel the ReportWizard", MessageDialogButton.YesNo, MessageDialogIcon.Warning, new MessageDialogClosedEvent((MessageDialogBase s, MessageDialogEventArgs a) =>
            {
                if (a.MessageDialogResult == MessageDialogButton.Yes)
                {
                    // The close state is set before Close so the screen treats this as a confirmed
                    // close.
                    rptWizardScreen.WindowCloseState = true;
                    this.rptWizardScreen.Close();
                }
            }));
        }

        /// <summary>
        /// Handles the Edit event of the lstSelectedColumns control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void lstSelectedColumns_Edit(object sender, RoutedEventArgs e)
        {
            // The edit button carries its column as CommandParameter, and a null parameter is
            // ignored.
            SilverReportColumnElement selectedColumn = (SilverReportColumnElement)((Button)sender).CommandParameter;
            if (selectedColumn == null)
            {
                return;
            }

            this.ShowPropertyGridForColumn(selectedColumn);
        }
        #endregion Event Handlers

        /// <summary>
        /// Shows the property grid for column.
        /// </summary>
        /// <param name="target">The target.</param>
        private void ShowPropertyGridForColumn(ISilverReportComponent target)
        {
            IRemoteContextIDProvider provider = target as IRemoteContextIDProvider;
            if (provider != null && !string.IsNullOrEmpty(provider.RemoteContextID))
            {
                SetEditingContextId(provider.RemoteContextID);
            }
        }

        /// <summary>
        /// Sets the editing context id.
        /// </summary>
        /// <param name="contextId">The context id.</param>
        private void SetEditingContextId(string contextId)
        {
            // The property editor window must be built on the UI thread, so calls from worker
            // threads are sent to the dispatcher and return.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send<string>(this.SetEditingContextId, contextId);
                return;
            }

            // A null or empty id still opens the editor window, with no context builder.
            // ShowPropertyGridForColumn never passes such an id.
            if (!string.IsNullOrEmpty(contextId))
            {
                RemoteContextBuilder contextBuilder = new RemoteContextBuilder(contextId, false);
                this.ContextEditor.SetContextBuilder(contextBuilder);
                this.ContextEditor.ShowInWindow();
            }
            else
            {
                this.ContextEditor.SetContextBuilder(null);
                this.ContextEditor.ShowInWindow();
            }
        }

        /// <summary>
        /// Handles the Click event of the btnMoveToSelectedColumn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnMoveToSelectedColumn_Click(object sender, RoutedEventArgs e)
        {
            // Both trees are checked, so if both have a selection, both columns are added.
            // Normally the GotFocus handlers clear the other tree's selection first.
            if (this.rptColumnsTree.SelectedNode != null)
            {
                this.MoveColumnToSelectedColumns((ReportColumnToolboxNode)this.rptColumnsTree.SelectedNode.NodeData);
            }
            if (this.rptCalculatedColumnsTree.SelectedNode != null)
            {
                this.MoveCalcColumnToSelectedColumn((CalcColumnToolboxNode)this.rptCalculatedColumnsTree.SelectedNode.NodeData);
            }
        }

        private void MoveCalcColumnToSelectedColumn(CalcColumnToolboxNode nodeData)
        {
            if (nodeData != null)
            {
                string columnFieldName = nodeData.NodeData;
                SilverReportColumnElement reportElement = new SilverReportColumnElement(nodeData);
                // The service call blocks, so it runs on a worker thread. The element is added to
                // SelectedColumns only after RemoteContextID is assigned, so later lookups by
                // context id can find it.
                new Action(() =>
                {                                       
                    reportElement.RemoteContextID = SilverServices.ReportingService.AddCalculatedColumnByTypeToReport(SilverServices.Context, rptWizardScreen.ReportContextID, columnFieldName);
                    
                    SilverDispatcher.Send((Action)(() =>
                        {
                            this.rptWizardScreen.SelectedColumns.Add(reportElement);
                            this.EnableNextButton();
                            this.reportDataLayout.RefreshPreview(this.rptWizardScreen.ReportContextID);
                            // A merge text inline field opens its own editor window. Every other
                            // calculated column type opens the generic property editor on the new
                            // column context.
                            if (columnFieldName == "MergeTextInlineField")
                            {
                                MergeTextInlineFieldControl mtebc = new MergeTextInlineFieldControl(
                                         this.rptWizardScreen.ReportContextID,
                                         reportElement.RemoteContextID,
                                          new ReportFieldsMergeDataLoader(this.rptWizardScreen.Context))
                                {
                                    WindowTitle = "Merge Text Inline Field",
                                    CanResize = false
                                };
                                mtebc.OnOkClicked += this.mte_OnOkClicked;
                                mtebc.Show();
                                ClientEventsHandler.GetNow();
                            }
                            else
                            {
                                NorbeTix.UI.Controls.PropertyGrid.ContextEditor cntxEditor = new NorbeTix.UI.Controls.PropertyGrid.ContextEditor();
                                cntxEditor.SetContextBuilder(new RemoteContextBuilder(reportElement.RemoteContextID, false));
                                cntxEditor.ShowInWindow();
                                cntxEditor.EditComplete += this.ce_EditComplete;
                                ClientEventsHandler.GetNow();
                            }
                        }));

                }).StartThread();
                
            }
        }

        private void MoveColumnToSelectedColumns(ReportColumnToolboxNode nodeData)
        {
            if (nodeData != null)
            {
                string columnFieldName = nodeData.NodeData;
                SilverReportColumnElement reportElement = new SilverReportColumnElement(nodeData);
                reportElement.ComponentName = nodeData.Label;

                new Action(() =>
                {                                       
                    // The column is registered on the server first. SelectedColumns is changed
                    // only on the UI thread through Send, because the list is bound to the UI.
                    reportElement.RemoteContextID = SilverServices.ReportingService.AddColumnToReport(SilverServices.Context, rptWizardScreen.ReportContextID, columnFieldName, null);
                    ClientEventsHandler.GetNow();

                    SilverDispatcher.Send((Action)(() =>
                    {
                        this.rptWizardScreen.SelectedColumns.Add(reportElement);
                        // Adding a column re-checks Next, since a chart with its first column may
                        // now continue.
                        this.EnableNextButton();
                        this.reportDataLayout.RefreshPreview(this.rptWizardScreen.ReportContextID);
                    }));

                }).StartThread();
                
            }
        }

        /// <summary>
        /// Handles the EditComplete event of a context editor.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ce_EditComplete(object sender, EventArgs e)
        {
            ClientEventsHandler.GetNow();
        }

        private void mte_OnOkClicked(object sender, EventArgs e)
        {
            // When raised on the UI thread, the handler queues itself on a worker thread and then
            // falls through, so GetNow runs both there and on the worker.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<object, EventArgs>(this.mte_OnOkClicked, sender, e);
            }
            ClientEventsHandler.GetNow();
        }

        /// <summary>
        /// Gets the report column model.
        /// </summary>
        /// <value>The report column model.</value>
        public NorbeTix.UI.Tree.ISilverNodeModel ReportColumnModel
        {
            get
            {
                // The tree model is created lazily on first access and reused afterwards. The
                // constructor reads it after rptWizardScreen is set, which the ReportContextID
                // read needs.
                if (this.reportColumnNode == null)
                {
                    this.reportColumnNode = new ColumnsCategoryNode(this.rptWizardScreen.ReportContextID, false);
                }
                return this.reportColumnNode;
            }
        }

        public NorbeTix.UI.Tree.ISilverNodeModel ReportCalculatedColumnModel
        {
            get
            {
                if (this.reportCalculatedColumnNode == null)
                {
                    this.reportCalculatedColumnNode = new CalculatedColumnToolboxRootNode(this.rptWizardScreen.ReportContextID);
                }
                return this.reportCalculatedColumnNode;
            }
        }

        /// <summary>
        /// Handles the Click event of the btnRemoveFromSelectedColumn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnRemoveFromSelectedColumn_Click(object sender, RoutedEventArgs e)
        {
            if (this.lstSelectedColumns.SelectedItem != null)
            {
                this.RemoveColumnFromSelectedList(this.lstSelectedColumns.SelectedItem);
            }
        }

        /// <summary> 
        /// Removes the column from selected list.
        /// </summary>
        /// <param name="selectedObject">The selected object.</param>
        private void RemoveColumnFromSelectedList(object selectedObject)
        {
            SilverReportColumnElement reportColumn = selectedObject as SilverReportColumnElement;
            if (reportColumn != null)
            {
                // The id is captured before removal so the background call still has it. The local
                // list and the Next button change at once; the server removal and preview refresh
                // follow asynchronously.
                string columnContextId = reportColumn.RemoteContextID;
                this.rptWizardScreen.SelectedColumns.Remove(reportColumn);
                this.EnableNextButton();
                
                new Action(() =>
                {
                    SilverServices.ReportingService.RemoveColumnByColumnContextId(SilverServices.Context, rptWizardScreen.ReportContextID, columnContextId);

                    SilverDispatcher.Send((Action)(() =>
                    {
                        this.reportDataLayout.RefreshPreview(this.rptWizardScreen.ReportContextID);
                    }));

                }).StartThread();
            }
            
        }

        /// <summary>
        /// Handles the Click event of the btnNext control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Index 4 is the grouping and sorting step. It is rebuilt each time with the shared
            // preview and selected list, then the wizard moves to the next visible step from
            // there.
            this.rptWizardScreen.ReportWizard.Steps[4].UI = new GroupAndSortStep(this.rptWizardScreen, this.reportDataLayout, this.lstSelectedColumns);
            this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.Steps[4];
            this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
        }

        /// <summary>
        /// Handles the Click event of the btnBack control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.NavigateToPreviousVisibleStep();
        }

        /// <summary>
        /// Handles the Click event of the btnMoveUpSelectedColumn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnMoveUpSelectedColumn_Click(object sender, RoutedEventArgs e)
        {
            // A selected index of -1, meaning no selection, gets past this check, but
            // MoveSelectedColumnUp rejects index 0 or below.
            if (this.lstSelectedColumns == null || this.lstSelectedColumns.SelectedIndex == 0)
            {
                return;
            }
            int index = this.lstSelectedColumns.SelectedIndex;

            this.MoveSelectedColumnUp(this.rptWizardScreen.SelectedColumns, index);
        }

        /// <summary>
        /// Moves the selected column up.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="index">The index.</param>
        public void MoveSelectedColumnUp(ObservableCollection<SilverReportColumnElement> list, int index)
        {
            ObservableCollection<SilverReportColumnElement> selectedList = list;
            // Index 0 has no row above it. Negative values mean no selection.
            if (index <= 0)
            {
                return;
            }

            SilverReportColumnElement temp = selectedList[index];
            selectedList[index] = selectedList[index - 1];
            selectedList[index - 1] = temp;

            // This assigns the same, already mutated collection back. The reorder itself is the
            // in-place swap above.
            this.rptWizardScreen.SelectedColumns = selectedList;
            this.ColumnOrderChanged(this.rptWizardScreen.SelectedColumns.Select(s => s.RemoteContextID).ToArray());
            // The selection follows the moved column, so repeated clicks keep moving the same
            // column.
            this.lstSelectedColumns.SelectedIndex = index - 1;
        }

        private void ColumnOrderChanged(string[] columnContextId)
        {
            // The flag is set before the server call so that the next PreviewRefreshed does not
            // rebuild SelectedColumns from preview data and undo the local order.
            // rptWizardScreen_OnColumnReorder clears it again.
            this.reorderColumns = true;

            // This method runs twice. The first call, on the UI thread, only sets the flag and
            // queues itself on a worker thread. The second call, off the UI thread, makes the
            // blocking service call.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<string[]>(this.ColumnOrderChanged, columnContextId);
            }
            else
            {
                // The order is sent only when a preview with columns has loaded. Otherwise the
                // swap stays local and nothing is sent to the server.
                if (columnContextId != null && rptWizardScreen.Context.Preview != null && rptWizardScreen.Context.Preview.Columns != null)
                {
                    SilverServices.ReportingService.UpdateColumnsVisisbleOrder(
                    SilverServices.Context,
                    rptWizardScreen.ReportContextID,
                    columnContextId);
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the btnMoveDownSelectedColumn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnMoveDownSelectedColumn_Click(object sender, RoutedEventArgs e)
        {
            // With no selection the index is -1. MoveSelectedColumnDown rejects it, and the upper
            // check skips a move from the last row.
            if (this.lstSelectedColumns == null || this.lstSelectedColumns.SelectedIndex == this.lstSelectedColumns.Items.Count - 1)
            {
                return;
            }
            int index = this.lstSelectedColumns.SelectedIndex;

            this.MoveSelectedColumnDown(this.rptWizardScreen.SelectedColumns, index);
        }

        /// <summary>
        /// Moves the selected column down.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="index">The index.</param>
        public void MoveSelectedColumnDown(ObservableCollection<SilverReportColumnElement> list, int index)
        {
            ObservableCollection<SilverReportColumnElement> selectedList = list;
            if (index < 0 || index >= selectedList.Count - 1)
            {
                return;
            }

            SilverReportColumnElement temp = selectedList[index];
            selectedList[index] = selectedList[index + 1];
            selectedList[index + 1] = temp;

            this.rptWizardScreen.SelectedColumns = selectedList;
            this.ColumnOrderChanged(this.rptWizardScreen.SelectedColumns.Select(s => s.RemoteContextID).ToArray());
            this.lstSelectedColumns.SelectedIndex = index + 1;
        }
    }
}
