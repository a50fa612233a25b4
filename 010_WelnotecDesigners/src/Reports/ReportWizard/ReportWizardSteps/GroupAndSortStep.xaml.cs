using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Media;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Data.ORMapper;
using NorbeTix.UI;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Utilities;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Controls.PropertyGrid;
using Welnotec.Designers.Reports.ReportWizard.Controls;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps
{
    public partial class GroupAndSortStep : UserControl
    {
        #region Member Variables

        private ReportWizardScreen rptWizardScreen;
        private StackPanel spGrouping;
        private StackPanel spSorting;
        private ReportWizardDataGrid rl;
        private ListBox lb;
        private string previousItem;

        #endregion

        #region Constructor

        public GroupAndSortStep()
        {

        }

        /// <summary>
        /// Wires the step to the shared wizard screen, places itself in the screen's layout root,
        /// and builds the group and sort pickers only when the preview grid exists. The step
        /// subscribes to screen events and never unsubscribes, so those handlers keep running while
        /// the screen raises them.
        /// </summary>
        public GroupAndSortStep(ReportWizardScreen rptWizardScreen, ReportWizardDataGrid rptLayout, ListBox lstBox)
        {
            InitializeComponent();
            this.rl = rptLayout;
            this.lb = lstBox;
            this.reportDataLayout.ReportContext = rptWizardScreen.Context;
            this.reportDataLayout.RefreshPreview(this.reportDataLayout.ReportContext.ReportContextID);
            this.rptWizardScreen = rptWizardScreen;
            this.rptWizardScreen.ReportPreviewDataChanged += new EventHandler(rptWizardScreen_ReportPreviewDataChanged);
            this.rptWizardScreen.ColumnPropertyChanged += new EventHandler(rptWizardScreen_ColumnPropertyChanged);
            this.rptWizardScreen.CalculatedColumnPropertyChanged += new EventHandler(rptWizardScreen_CalculatedColumnPropertyChanged);
            this.rptWizardScreen.GroupedColumnChanged += new EventHandler(rptWizardScreen_GroupedColumnChanged);
            this.reportDataLayout.PreviewRefreshed += new EventHandler(reportDataLayout_PreviewRefreshed);
            subTotal.CRUD_SubTotalField += new EventHandler(subTotal_CRUD);
            this.rptWizardScreen.LayoutRoot.Child = this;
            if (this.reportDataLayout.reportGrid != null)
            {
                // Grouping is rebuilt from the screen's current grouped columns, so returning to
                // this step shows the groupings chosen earlier.
                this.BuildGroupingComboBox(this.reportDataLayout, this.rptWizardScreen.GroupedColumns.ToArray());
                this.BuildSortingComboBox();
            }

            // With no report context an empty context editor is shown instead of the subtotal
            // editor.
            this.ShowContextBuilder(this.rptWizardScreen.ReportContextID);
            // Chart reports can leave this step only once at least one column is grouped.
            this.EnableNextButton();
        }

        #endregion

        #region Events

        /// <summary>
        /// Event Handler for PreviewRefreshed Event to take over the grouped columns and sorting
        /// of the refreshed preview.
        /// </summary>
        /// <param name="sender">Object which has trigerred the event</param>
        /// <param name="e">Event data</param>
        void reportDataLayout_PreviewRefreshed(object sender, EventArgs e)
        {
            // The sender carries the refreshed result. A refresh without columns leaves grouping
            // and sorting as they were.
            DesignReportResultData info = sender as DesignReportResultData;

            if (info == null || info.Columns == null)
                return;

            // The grouping reported back by the preview replaces the local list, so the client
            // follows what the refreshed result actually groups by.
            this.rptWizardScreen.GroupedColumns = new System.Collections.ObjectModel.ObservableCollection<string>(info.ClientGroupBy);

            // The chosen sort is applied again to the grid after each refresh. The ORM order name
            // is mapped to the grid's SortOrder by name, ignoring case, so both enums must keep
            // matching member names.
            if (this.rptWizardScreen.OrderByField != null)
                (this.reportDataLayout.reportGrid as NorbeTix.UI.Controls.DataGrid.SilverGridView).
                    SetSort(this.rptWizardScreen.OrderByField, (SortOrder)Enum.Parse(typeof(SortOrder), this.rptWizardScreen.SortOrder.ToString(), true));
        }

        private void EnableNextButton()
        {
            // Non-chart reports may continue with no grouping. Charts need at least one grouped
            // column.
            this.btnNext.IsEnabled = (rptWizardScreen.GroupedColumns.Count > 0 || !this.rptWizardScreen.IsChart);
        }

        /// <summary>
        /// Event Handler for ColumnPropertyChanged Event
        /// </summary>
        /// <param name="sender">Object which has trigerred the event</param>
        /// <param name="e">Event data</param>
        void rptWizardScreen_ColumnPropertyChanged(object sender, EventArgs e)
        {
            ColumnPropertyChanged info = sender as ColumnPropertyChanged;

            if (info != null)
            {
                if (info.ColumnContextId != null)
                {
                    // Only the renamed column's entry in the selected columns list is updated. An
                    // unknown context id changes nothing, but the preview is still refreshed.
                    SilverReportColumnElement col = this.rptWizardScreen.SelectedColumns.Where<SilverReportColumnElement>(p => p.RemoteContextID == info.ColumnContextId).FirstOrDefault();
                    if (col != null)
                    {
                        col.SetTitle(info.Title);
                        this.RefreshReportFilterItem();
                    }
                }
                this.reportDataLayout.RefreshPreview(info.ReportContextId);
            }
        }
        void subTotal_CRUD(object sender, EventArgs e)
        {
            // Any subtotal add, edit or delete with a sender refreshes the preview of the whole
            // report.
            if (sender != null)
            {
                this.reportDataLayout.RefreshPreview(this.rptWizardScreen.ReportContextID);
            }
        }
        /// <summary>
        /// Method to refresh the items of the selected columns list
        /// </summary>
        private void RefreshReportFilterItem()
        {
            // Clearing ItemsSource before assigning the same collection again makes the list box
            // rebind, so it redraws the changed column name.
            this.lb.ItemsSource = "";
            this.lb.ItemsSource = (this.rptWizardScreen.SelectedColumns);
        }

        /// <summary>
        /// Event Handler for GroupedColumnChanged Event
        /// </summary>
        /// <param name="sender">Object which has trigerred the event</param>
        /// <param name="e">Event data</param>
        void rptWizardScreen_GroupedColumnChanged(object sender, EventArgs e)
        {
            GroupedColumnChanged info = sender as GroupedColumnChanged;

            if (info != null)
            {
                this.reportDataLayout.RefreshPreview(info.ReportContextId);
                // The grouping combo boxes are rebuilt from the new grouped columns the event
                // carries, and the Next button is re-evaluated for charts.
                this.BuildGroupingComboBox(this.reportDataLayout, info.NewGroupedColumns);
                this.EnableNextButton();
            }
        }

        /// <summary>
        /// Event Handler for CalculatedColumnPropertyChanged Event
        /// </summary>
        /// <param name="sender">Object which has trigerred the event</param>
        /// <param name="e">Event data</param>
        void rptWizardScreen_CalculatedColumnPropertyChanged(object sender, EventArgs e)
        {
            CalculatedColumnPropertyChanged info = sender as CalculatedColumnPropertyChanged;

            if (info != null)
            {
                if (info.ObjectContextId != null)
                {
                    SilverReportColumnElement col = this.rptWizardScreen.SelectedColumns.Where<SilverReportColumnElement>(p => p.RemoteContextID == info.ObjectContextId).FirstOrDefault();
                    if (col != null)
                    {
                        col.SetTitle(info.Title);
                        this.RefreshReportFilterItem();
                    }
                }
                this.reportDataLayout.RefreshPreview(info.ReportContextId);
            }
        }

        /// <summary>
        /// Event Handler for ReportPreviewDataChanged Event
        /// </summary>
        /// <param name="sender">Object which has trigerred the event</param>
        /// <param name="e">Event data</param>
        void rptWizardScreen_ReportPreviewDataChanged(object sender, EventArgs e)
        {
            ReportPreviewDataChanged info = sender as ReportPreviewDataChanged;

            if (info != null)
            {
                this.reportDataLayout.RefreshPreview(info.ReportContextId);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Method to set sorting combobox values, default and selected
        /// </summary>
        private void BuildSortingComboBox()
        {
            this.spSorting = new StackPanel();
            this.spSorting.Orientation = Orientation.Vertical;
            if (this.reportDataLayout.ReportContext.Preview != null)
            {
                if (!ArrayUtilities.IsEmpty(this.reportDataLayout.ReportContext.Preview.Columns))
                {
                    StackPanel sp = new StackPanel();
                    sp.Orientation = Orientation.Horizontal;
                    ComboBox cbSorting = new ComboBox();
                    cbSorting.ItemsSource = this.reportDataLayout.ReportContext.Preview.Columns;
                    // The sort column is preselected only when a field is already chosen and it
                    // still appears in the preview columns. Otherwise the box starts empty.
                    if (this.rptWizardScreen.OrderByField != null)
                        cbSorting.SelectedItem = this.reportDataLayout.ReportContext.Preview.Columns.FirstOrDefault(s => s.FieldName == this.rptWizardScreen.OrderByField);
                    cbSorting.DisplayMemberPath = "Title";
                    cbSorting.Margin = new Thickness(0, 10, 0, 0);
                    cbSorting.Width = 200;
                    sp.Children.Add(cbSorting);
                    ComboBox cbAscDesc = new ComboBox();
                    // The direction box holds the plain strings ASC and DESC. The selection
                    // handler tells the two boxes apart by the type of the selected item, a string
                    // or a ReportColumnInfo.
                    cbAscDesc.ItemsSource = new string[2] { "ASC", "DESC" };
                    // Any order other than Ascending is shown as DESC.
                    cbAscDesc.SelectedItem = this.rptWizardScreen.SortOrder.Equals(ORMResultOrder.Ascending) ? cbAscDesc.Items[0] : cbAscDesc.Items[1];
                    cbAscDesc.Margin = new Thickness(10, 10, 0, 0);
                    sp.Children.Add(cbAscDesc);
                    this.spSorting.Children.Add(sp);
                    // Handlers are attached after the initial selections are set, so building the
                    // boxes does not trigger a save.
                    cbSorting.SelectionChanged += new SelectionChangedEventHandler(cbsorting_SelectionChanged);
                    cbAscDesc.SelectionChanged += new SelectionChangedEventHandler(cbsorting_SelectionChanged);
                }
            }
            // The sort panel is added to SortBy but never cleared, so each call adds one more
            // panel.
            this.SortBy.Children.Add(spSorting);
        }

        /// <summary>
        /// Method to set Grouping Combobox with default and Selected values
        /// </summary>
        /// <param name="reportDataGridLayout">Layout on which the column grouping to be applied</param>
        /// <param name="groupedColumns">A string array of grouped columns </param>
        private void BuildGroupingComboBox(ReportWizardDataGrid reportDataGridLayout, string[] groupedColumns)
        {
            // Grouping boxes are rebuilt from scratch each time, so any box added earlier is
            // dropped along with its handlers.
            this.GroupBy.Children.Clear();
            this.spGrouping = new StackPanel();
            this.spGrouping.Orientation = Orientation.Vertical;
            foreach (string groupColumn in groupedColumns)
            {
                // Empty names and fields that are missing from the preview columns are skipped
                // without showing a box, as are all names while there is no preview yet.
                if (!String.IsNullOrEmpty(groupColumn) && reportDataGridLayout.ReportContext.Preview != null && reportDataGridLayout.ReportContext.Preview.Columns != null)
                {
                    ReportColumnInfo info = reportDataGridLayout.ReportContext.Preview.Columns.FirstOrDefault<ReportColumnInfo>(c => c.FieldName == groupColumn);
                    if (info != null)
                    {
                        ComboBox cb = new ComboBox();
                        // The box is tagged with its field. A tagged box means an existing
                        // grouping, and the selection handler uses the tag to tell it from the
                        // trailing empty box.
                        cb.Tag = info.FieldName;
                        cb.DropDownOpened += new EventHandler(cb_DropDownOpened);
                        cb.ItemsSource = this.reportDataLayout.ReportContext.Preview.Columns;
                        cb.DisplayMemberPath = "Title";
                        cb.Margin = new Thickness(0, 10, 0, 0);
                        // SelectedItem is set before the handler is attached, so the preselection
                        // does not count as a user change.
                        cb.SelectedItem = info;
                        this.spGrouping.Children.Add(cb);
                        cb.SelectionChanged += new SelectionChangedEventHandler(cb_SelectionChanged);
                    }
                }
            }
            if (reportDataGridLayout.ReportContext.Preview != null)
            {
                if (this.reportDataLayout.ReportContext.Preview.Columns != null)
                {
                    // A trailing empty box for adding another grouping is offered while fewer
                    // groupings exist than columns. For example, 2 grouped of 5 columns shows 2
                    // filled boxes plus 1 empty box.
                    if (groupedColumns.Count() != reportDataGridLayout.ReportContext.Preview.Columns.Count())
                    {
                        ComboBox cb = new ComboBox();
                        cb.ItemsSource = reportDataGridLayout.ReportContext.Preview.Columns;
                        cb.DisplayMemberPath = "Title";
                        cb.Margin = new Thickness(0, 10, 0, 0);
                        cb.SelectionChanged += new SelectionChangedEventHandler(cb_SelectionChanged);
                        this.spGrouping.Children.Add(cb);
                    }
                }
            }

            this.GroupBy.Children.Add(spGrouping);
        }

        /// <summary>
        /// Event Handler for combobox DropDownOpened Event to store the previously selected values
        /// </summary>
        /// <param name="sender">Object which has trigerred the event</param>
        /// <param name="e">Event data</param>
        void cb_DropDownOpened(object sender, EventArgs e)
        {
            if (sender != null)
            {
                // The field shown before the user opens the list is remembered, so a change can
                // remove it from the grouping or the box can be restored after a duplicate pick.
                // Only tagged boxes subscribe, so the trailing empty box leaves previousItem from
                // an earlier box.
                if (((ComboBox)sender).SelectedItem != null)
                    this.previousItem = ((ReportColumnInfo)((ComboBox)sender).SelectedItem).FieldName;
            }
        }

        /// <summary>
        /// If no context ID is passed, show an empty context editor, else initialize the sub total editor
        /// </summary>
        /// <param name="contextID">Context ID passed as string</param>
        private void ShowContextBuilder(string contextID)
        {
            if (String.IsNullOrEmpty(contextID))
            {
                ContextEditor editor = new ContextEditor { ShowOkCancelButtons = false };
                editor.SetContextBuilder(null);
                contextProviderHolder.Children.Add(editor);
            }
            else
            {
                subTotal.Initialize(contextID);
            }
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Event Handler for Sort Combination Selection changed
        /// </summary>
        /// <param name="sender">Object which has trigerred the event</param>
        /// <param name="e">Event data</param>
        private void cbsorting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb != null)
            {
                if (cb.SelectedItem is ReportColumnInfo)
                {
                    // A ReportColumnInfo selection comes from the column box and a string
                    // selection comes from the direction box.
                    this.rptWizardScreen.OrderByField = ((ReportColumnInfo)cb.SelectedItem).FieldName;
                }
                if (cb.SelectedItem is string)
                {
                    if (cb.SelectedItem.ToString().Equals("ASC"))
                    {
                        this.rptWizardScreen.SortOrder = ORMResultOrder.Ascending;
                    }
                    else
                    {
                        this.rptWizardScreen.SortOrder = ORMResultOrder.Descending;
                    }
                }
                // Nothing is applied or saved until a sort column exists. A direction chosen first
                // is kept and used once a column is picked.
                if (this.rptWizardScreen.OrderByField != null)
                {
                    (this.reportDataLayout.reportGrid as NorbeTix.UI.Controls.DataGrid.SilverGridView).
                       SetSort(this.rptWizardScreen.OrderByField, (SortOrder)Enum.Parse(typeof(SortOrder), this.rptWizardScreen.SortOrder.ToString(), true));

                    // The grid sort is applied right away. Saving to the server runs on a
                    // background thread, followed by a poll for client events.
                    SilverDispatcher.StartThread(delegate
                    {
                        SilverServices.ReportingService.SetReportSorting(SilverServices.Context, this.rptWizardScreen.ReportContextID,
                            this.rptWizardScreen.OrderByField, (SortOrder)Enum.Parse(typeof(SortOrder), this.rptWizardScreen.SortOrder.ToString(), true));
                        ClientEventsHandler.GetNow();
                    });
                }
            }
        }

        /// <summary>
        /// Event Handler for Grouping Combination Selection changed
        /// </summary>
        /// <param name="sender">Object which has trigerred the event</param>
        /// <param name="e">Event data</param>
        private void cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox box = sender as ComboBox;

            if (box != null)
            {
                if (box.SelectedItem != null)
                {
                    // A column may appear in the grouping only once.
                    if (rptWizardScreen.GroupedColumns.Any(p => p == ((ReportColumnInfo)box.SelectedItem).FieldName))
                    {
                        //already selected
                        try
                        {
                            // The handler is detached while the box is set back, so the restore
                            // does not come back through this handler. The finally block
                            // reattaches it even if the dialog or the restore throws.
                            box.SelectionChanged -= new SelectionChangedEventHandler(cb_SelectionChanged);
                            MessageDialog.Warn("The Selected Column is already been Grouped.");
                            // With no remembered field the box is cleared instead.
                            box.SelectedItem = (previousItem != null) ? box.Items.FirstOrDefault(columninfo => ((ReportColumnInfo)columninfo).FieldName == previousItem) : null;
                        }
                        finally
                        {
                            box.SelectionChanged += new SelectionChangedEventHandler(cb_SelectionChanged);
                        }
                    }
                    else if (String.IsNullOrEmpty(box.Tag as string)) // if is initial selection
                    {
                        // The box stays untagged after this add, so changing it later still takes
                        // this branch and appends rather than replacing.
                        rptWizardScreen.GroupedColumns.Add(((ReportColumnInfo)box.SelectedItem).FieldName);

                        // Another empty box is added until the panel holds one box per preview
                        // column. The count includes the box just filled.
                        int i = VisualTreeHelper.GetChildrenCount(this.spGrouping);
                        //except last
                        if (i != this.reportDataLayout.ReportContext.Preview.Columns.Count())
                        {
                            if (this.spGrouping != null)
                            {
                                ComboBox cb = new ComboBox();
                                cb.ItemsSource = this.reportDataLayout.ReportContext.Preview.Columns;
                                cb.DisplayMemberPath = "Title";
                                cb.Margin = new Thickness(0, 10, 0, 0);
                                cb.SelectionChanged += new SelectionChangedEventHandler(cb_SelectionChanged);
                                this.spGrouping.Children.Add(cb);
                            }
                        }

                        SilverDispatcher.StartThread(delegate
                        {
                            // The whole grouped list is sent to the server after each change, not
                            // just the difference.
                            SilverServices.ReportingService.UpdateGroupedColumns(SilverServices.Context, this.rptWizardScreen.ReportContextID, this.rptWizardScreen.GroupedColumns.ToArray());
                            ClientEventsHandler.GetNow();
                        });
                    }
                    else
                    {
                        // A tagged box replaces the field it showed when its list was opened.
                        rptWizardScreen.GroupedColumns.Remove(previousItem);
                        rptWizardScreen.GroupedColumns.Add(((ReportColumnInfo)box.SelectedItem).FieldName);

                        SilverDispatcher.StartThread(delegate
                        {
                            SilverServices.ReportingService.UpdateGroupedColumns(SilverServices.Context, this.rptWizardScreen.ReportContextID, this.rptWizardScreen.GroupedColumns.ToArray());
                            ClientEventsHandler.GetNow();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Event Handler for Back Button to navigate to previous visible step
        /// </summary>
        /// <param name="sender">Object which has trigerred the event</param>
        /// <param name="e">Event data</param>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Going back refreshes the layout grid passed in from the earlier step, so it shows
            // the current grouping and sort.
            this.rl.RefreshPreview(this.reportDataLayout.ReportContext.ReportContextID);
            this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.NavigateToPreviousVisibleStep();
        }

        /// <summary>
        /// Event Handler for Next Button to navigate to next visible step and to the selected output type
        /// </summary>
        /// <param name="sender">Object which has trigerred the event</param>
        /// <param name="e">Event data</param>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (this.rptWizardScreen.IsChart)
            {
                // Each output type is sent to a fixed step slot (5 chart, 6 matrix, 7 text, 11
                // properties) that gets a fresh UI. The target step is made current before moving
                // to the next visible step, so navigation starts from that slot. The order of
                // these two assignments matters.
                this.rptWizardScreen.ReportWizard.Steps[5].UI = new ChartStep(this.rptWizardScreen);
                this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.Steps[5];
                this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
            else if (this.rptWizardScreen.IsMatrix)
            {
                this.rptWizardScreen.ReportWizard.Steps[6].UI = new MatrixStep(this.rptWizardScreen);
                this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.Steps[6];
                this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
            else if (this.rptWizardScreen.IsTextType)
            {
                this.rptWizardScreen.ReportWizard.Steps[7].UI = new TextOutputTypeStep(this.rptWizardScreen);
                this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.Steps[7];
                this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
            else
            {
                this.rptWizardScreen.ReportWizard.Steps[11].UI = new ReportPropertiesStep(this.rptWizardScreen);
                this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.Steps[11];
                this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
        }

        /// <summary>
        /// Event Handler for Cancel button
        /// </summary>
        /// <param name="sender">Object which has trigerred the event</param>
        /// <param name="e">Event data</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            MessageDialog.Show("ReportWizard Cancellation", "Are you sure you want to cancel the ReportWizard", MessageDialogButton.OKCANCEL, MessageDialogIcon.Information,
                 delegate(MessageDialogBase s, MessageDialogEventArgs a)
                 {
                     if (a.MessageDialogResult == MessageDialogButton.OK)
                     {
                         // The close state is set before Close is called, so the screen closes
                         // without asking the user again.
                         this.rptWizardScreen.WindowCloseState = true;
                         this.rptWizardScreen.Close();
                     }
                 });
        }

        #endregion
    }
}
