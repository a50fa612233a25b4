/*
 * A modal dialog for building a query against a folder database, in a create form and an edit
 * form. Both constructors initialise the embedded createCnt editor and make it the DataContext, so
 * its EditingContext id is the one value the rest of the code passes to the query service and to
 * the save callback. Confirm validates the editor and runs the query on a background thread. It
 * then polls the service, and the dispatcher carries the row count, the preview grids or an error
 * back to the UI. OK hands the editing context to callbackSave off the UI thread and closes only
 * when that returns true. SetIsBusy brackets both flows.
 */
using System;
using System.Windows;
using NorbeTix.UI.Controls;
using System.Windows.Controls;
using NorbeTix.UI.Dialogs;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.SL;
using System.Linq;
using NorbeTix.UI.Controls.Workers;
using Welnotec.Designers.DatabaseIntegration.Dialogs;
using NorbeTix.UI.Core;
using DecisionsFramework.ServiceLayer.Actions.Common;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.ServiceLayer;
using NorbeTix.UI;
using Welnotec.Designers.DatabaseIntegration.Component;

namespace Welnotec.Designers.DatabaseIntegration.Controls
{
    public partial class QueryDefinition : SilverChildWindow
    {
        /// <summary>
        /// Supplied by the caller and given the editing context id on OK; a true return closes the
        /// dialog, false or an exception keeps it open.
        /// </summary>
        private Func<string, bool> callbackSave;
        public QueryDefinition(string folderDatabaseId, Func<string, bool> callbackSave): base()
        {
            InitializeComponent();
            DefaultWindowSize = new System.Windows.Size(900, 800);
            WindowTitle = "Create Query";
            // Create mode: only the folder database id is passed, so the editor starts without an
            // existing query.
            createCnt.Initialize(folderDatabaseId);
            this.callbackSave = callbackSave;
            DataContext = this.createCnt;
        }

        public QueryDefinition(string folderDatabaseId, string queryId, Func<string, bool> callbackSave):base()
        {
            InitializeComponent();
            DefaultWindowSize = new System.Windows.Size(900, 800);
            WindowTitle = "Edit Query";
            this.callbackSave = callbackSave;
            // Edit mode: the query id is passed as well, so the editor loads that query.
            createCnt.Initialize(folderDatabaseId, queryId);
            DataContext = this.createCnt;
        }

        private void ExecuteQuery()
        {
            // When called from the UI thread, the method restarts itself on a worker thread and
            // returns, so the polling below never blocks the UI.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(ExecuteQuery);
                return;
            }
            int? limit = 0;
            // The checkbox and the number box belong to the UI thread, so they are read through a
            // synchronous Send; an unchecked box yields null, meaning no row limit is sent.
            SilverDispatcher.Send(() => { limit = cbLimitCount.IsChecked == true ? (int) limitCount.Value : (int?) null; });
            string requestId = QueryDefinitionService.StartExecuteByContextId(SilverServices.Context, createCnt.EditingContext, limit);
            AsyncRequestHelper.WaitForQueryServiceRequest(requestId, 2000, 7,
                                                          () =>
                                                          {
                                                              // Success path: the finished request's output is
                                                              // fetched from the service and then routed by its
                                                              // runtime type.
                                                              DataPair result = QueryDefinitionService.GetExecuteByContextId(
                                                                  SilverServices.Context, createCnt.EditingContext, requestId);
                                                              // A long is a row count and is shown as text only. A
                                                              // QueryPreview fills the grids. Any other output
                                                              // shows nothing and does not reset the busy state.
                                                              if (result.OutputValue is long)
                                                                  SilverDispatcher.Send(ShowResultMessage,
                                                                                        string.Format(
                                                                                            "Request completed successfully. Rows count = {0}",
                                                                                            (long) result.OutputValue));
                                                              else if (result.OutputValue is QueryPreview)
                                                                  SilverDispatcher.Send(() => ShowQueryResult(result.OutputValue as QueryPreview));
                                                          },
                                                          () => SilverDispatcher.Send(() =>
                                                                  {
                                                                      // Timeout path: the request id goes into both the
                                                                      // popup and the Messages tab so the two match.
                                                                      string errorMsg = string.Format("Timeout exceeded waiting for the request {0} to be completed.", requestId); 
                                                                      MessageDialog.Error(errorMsg); 
                                                                      ShowResultMessage("Error :" + errorMsg);
                                                                  }),
                                                          () => SilverDispatcher.Send(() =>
                                                                {
                                                                    // Failure path: the server-side error text is
                                                                    // fetched for the Messages tab, while the popup
                                                                    // stays generic.
                                                                    string error = QueryDefinitionService.GetRequestError(SilverServices.Context, requestId);
                                                                    MessageDialog.Error("Error running query");
                                                                    ShowResultMessage("Error :" + error);
                                                                }));
        }


        private void ShowResultMessage(string message)
        {
            // Both grids are cleared so rows from an earlier run don't sit beside a new message.
            dataGrid.ItemsSource = null; 
            dynamicTypeGrid.ItemsSource = null; 
            rtbResult.Text = message;
            tbResult.SelectedItem = tiMessages;
            SetIsBusy(false);
        }

        private void ShowQueryResult(QueryPreview preview)
        {
            // The first grid shows the rows typed by the preview's columns; the second lists the
            // column definitions themselves.
            dataGrid.ItemsSource = QueryDefinitionHelper.GenerateTypedSource(preview.Columns, preview.Rows);            
            // A null Rows array counts as zero rows instead of throwing.
            rtbResult.Text = string.Format("Request completed successfully. Row count = {0} ", preview.Rows == null ? 0 : preview.Rows.Length);
            tbResult.SelectedItem = tiResults;
            dataGrid.IsReadOnly = true;


            dynamicTypeGrid.ItemsSource = preview.Columns;
            dynamicTypeGrid.IsReadOnly = true; 
            SetIsBusy(false);
        }

        private void Confirm_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only Invalid-level issues block a test run, yet the warning lists the reasons of
            // every issue, whatever its level.
            if (createCnt.GetValidationIssues().Where(i => i.Level == BreakLevel.Invalid).Count() > 0)
            {
                MessageDialog.Warn(String.Join("\n", createCnt.GetValidationIssues().Select(i => i.Reason).ToArray()));
                return;
            }
            SetIsBusy(true); 
            // SetIsBusy must come first: ExecuteQuery returns at once after moving to a worker
            // thread, and only its result handlers clear the busy state.
            ExecuteQuery();
        }

        private void cbLimitCount_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            limitCount.IsEnabled = cbLimitCount.IsChecked ?? false;
        }

        void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            // Stricter than Confirm: saving is refused while any validation issue exists, whatever
            // its level.
            if (createCnt.GetValidationIssues().Length > 0)
            {
                MessageDialog.Warn(String.Join("\n", createCnt.GetValidationIssues().Select(i => i.Reason).ToArray()));
                return;
            }
            // A blank EditingContext means the editor has nothing the save callback could use.
            if (string.IsNullOrWhiteSpace(createCnt.EditingContext))
            {
                MessageDialog.Error("Context to create an element is not available");
                return; 
            }
            SetIsBusy(true);
            // The callback runs off the UI thread because it may block. When it returns false or
            // throws, the busy state is cleared so the dialog can be retried or cancelled.
            SilverDispatcher.StartThread(() =>
                {
                    Action succesAction = null;
                    bool saved = false;
                    try
                    {
                        saved = callbackSave(createCnt.EditingContext);
                    }
                    finally
                    {
                        if (!saved)
                            SilverDispatcher.Send(() => SetIsBusy(false));
                    }
                    // On success, busy is cleared and the window is closed back on the UI thread.
                    if (saved)
                    {
                        if (succesAction == null)
                            succesAction = () =>
                            {
                                SetIsBusy(false);
                                Close();
                            };
                        SilverDispatcher.Send(succesAction);
                    }

                });
        }

        /// <summary>
        /// Disabling OK and Cancel while busy stops a second run or save, and stops closing
        /// mid-request.
        /// </summary>
        void SetIsBusy(bool busy)
        {
            createCnt.IsBusy = busy;
            OKButton.IsEnabled = CancelButton.IsEnabled = !busy; 
        }
        
        void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }



}
