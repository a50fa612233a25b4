/*
 * Shows a report preview in a grid and turns the grid's column actions (delete, edit, group,
 * rename, resize, reorder, sort) into reporting-service calls. RefreshPreview(string) fetches a
 * preview in the background, with an optional row limit. GetPreviewData stores the result in
 * context.Preview, rebuilds the grid on the UI thread, raises PreviewRefreshed and sends the
 * context on the wizard notification bus. Most column actions start over on a worker thread, call
 * the service and then call ClientEventsHandler.GetNow. EditColumn instead moves to the UI thread
 * because it opens dialogs. A context must be set before anything happens, and rename, resize,
 * reorder and edit find their column in context.Preview.Columns, so they do nothing until a
 * preview has loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using SilverServices = NorbeTix.UI.SilverServices;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Designers.Reports.Controls;
using Welnotec.Core.Helpers;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Controls.Layers;
using DecisionsFramework.Utilities;

namespace Welnotec.Designers.Reports.ReportWizard.Controls
{
    public partial class ReportWizardDataGrid
    {
        /// <summary>
        /// Set before a preview request starts and cleared in GetPreviewData's finally block or when
        /// the fetch fails, so at most one preview fetch is in flight; requests made meanwhile are dropped rather
        /// than queued.
        /// </summary>
        private bool isUpdatingPreview = false;

        public DesignReportContext ReportContext
        {
            get
            {
                return context;
            }
            set
            {
                context = value;
            }
        }
        /// <summary>
        /// While this is null, preview refreshes change nothing, and the column lookups return
        /// early; setting ReportContext does not trigger a refresh by itself.
        /// </summary>
        DesignReportContext context = null;

        /// <summary>
        /// Guards the check-and-set of isUpdatingPreview in RefreshPreview(string), so two callers
        /// cannot both start a fetch.
        /// </summary>
        readonly object previewLock = new object();

        public ReportWizardDataGrid()
        {
            InitializeComponent();

            // Each Should* handler first checks that the event came from reportGrid.
            reportGrid.ShouldDeleteColumn += ShouldDeleteColumn;
            reportGrid.ShouldEditColumn += ShouldEditColumn;
            reportGrid.ShouldGroupColumns += ShouldGroupColumns;
            reportGrid.ShouldRenameColumn += ShouldRenameColumn;
            reportGrid.ColumnsOrderChanged += OnColumnsOrderChanged;
            reportGrid.ColumnResized += OnColumnResized;
            reportGrid.ShouldSortColumn += ShouldSortColumn;
            reportGrid.ShouldSetPrimarySorting += ShouldSetPrimarySorting;

            reportGrid.AllowMultipleSelection = false;

            // The value is assigned before ValueChanged is subscribed, so this default of 50 does
            // not trigger a preview refresh during construction.
            limitCount.Value = 50;

            limitCount.ValueChanged += limitCountValueChanged;
            // Only Checked is wired, so turning auto-preview on refreshes once, while turning it
            // off does nothing.
            cbAutoPreview.Checked += bnRefreshPreview_Click;

            // Both directions refresh, because the row limit sent to the service changes between a
            // number and null.
            cbLimitResults.Checked += cbLimitResults_Checked;
            cbLimitResults.Unchecked += cbLimitResults_Checked;
        }

        /// <summary>
        /// Wires the same handlers as the parameterless constructor and uses its argument as the
        /// report context.
        /// </summary>
        public ReportWizardDataGrid(DesignReportContext designReportContext) : this()
        {
            context = designReportContext;
        }

        /// <summary>
        /// Applies data that was already fetched, skipping the isUpdatingPreview check;
        /// GetPreviewData still clears the flag when it finishes.
        /// </summary>
        public void RefreshPreview(DesignReportResultData preview)
        {
            GetPreviewData(preview);
        }

        public void RefreshPreview(string contextId)
        {
            // This unlocked check is a cheap early exit; the check repeated inside the lock is the
            // one that decides.
            if (isUpdatingPreview) return;

            bool wasLocked = false;
            try
            {
                // Passing wasLocked by reference lets the finally block release the monitor only
                // if it was actually acquired.
                System.Threading.Monitor.Enter(previewLock, ref wasLocked);
                if (!isUpdatingPreview)
                {
                    isUpdatingPreview = true;
                    // The limit is read here, before the background work starts. For example, with
                    // limiting on and 50 in the box, rowCount is 50; with limiting off, it is null
                    // and no limit is passed.
                    int? rowCount = LimitRows ? (int?)limitCount.Value : null;
                    // The lock is released as soon as this work is queued, so for the rest of the
                    // fetch only the isUpdatingPreview flag blocks new requests.
                    SilverInvoker.SafeExecuteAsync(() =>
                       {
                           DesignReportResultData previewResult;
                           try
                           {
                               previewResult = SilverServices.ReportingService.GetDesignPreview(SilverServices.Context, null, contextId, rowCount);
                           }
                           catch
                           {
                               // Clearing the flag on failure lets a later refresh run; the
                               // exception is then rethrown to SafeExecuteAsync.
                               isUpdatingPreview = false;
                               throw;
                           }
                           // On success, the flag is cleared in GetPreviewData's finally block.
                           GetPreviewData(previewResult);
                       });
                }
            }
            finally
            {
                if (wasLocked) System.Threading.Monitor.Exit(previewLock);
            }
        }

        /// <summary>
        /// The add and remove accessors read the field, build a new delegate and swap it in with
        /// CompareExchange. If another thread changed the field in between, they retry, so
        /// concurrent subscriptions are not lost.
        /// </summary>
        EventHandler previewRefreshed;
        public event EventHandler PreviewRefreshed
        {
            add
            {
                EventHandler handler = previewRefreshed;
                EventHandler assumed;
                do
                {
                    assumed = handler;
                    EventHandler combined = (EventHandler)Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref previewRefreshed, combined, assumed);
                } while ((object)handler != (object)assumed);
            }
            remove
            {
                EventHandler handler = previewRefreshed;
                EventHandler assumed;
                do
                {
                    assumed = handler;
                    EventHandler remaining = (EventHandler)Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref previewRefreshed, remaining, assumed);
                } while ((object)handler != (object)assumed);
            }
        }

        /// <summary>
        /// Handlers receive the preview result as the sender, not this control. The field is copied
        /// once, so the null check and the call use the same delegate.
        /// </summary>
        public void InvokeOnPreviewRefreshed(object resultData, EventArgs e)
        {
            EventHandler handle = previewRefreshed;
            if (handle != null) handle(resultData, e);
        }

        private void GetPreviewData(DesignReportResultData result)
        {
            try
            {
                // The early return still runs the finally block, so the in-flight flag is cleared
                // even when there is no context.
                if (context == null) return;

                context.Preview = result;
                // RefreshDataSource moves itself to the UI thread when this runs on a background
                // thread.
                RefreshDataSource();

                // The event and the bus message are both sent through the UI dispatcher, and the
                // bus message carries the whole report context.
                SilverDispatcher.Send(() =>
                {
                    InvokeOnPreviewRefreshed(result, null);
                    NotificationBusRepository.Send("ReportWizard Notification Bus", ReportContext);
                });
            }
            finally
            {
                isUpdatingPreview = false;
            }
        }

        private void bnRefreshPreview_Click(object sender, RoutedEventArgs e)
        {
            // Also wired to the auto-preview checkbox's Checked event.
            if (context != null) RefreshPreview(context.ReportContextID);
        }

        public bool LimitRows
        {
            get
            {
                // A null IsChecked counts as not limiting.
                return cbLimitResults.IsChecked ?? false;
            }
        }

        private void RefreshDataSource()
        {
            // Re-invokes itself through the dispatcher, and returns so the grid is never touched
            // from a worker thread.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(RefreshDataSource);
                return;
            }

            // Preview has already been assigned by GetPreviewData. Null columns become an empty
            // array so that grid setup and the later FirstOrDefault lookups see a collection.
            if (context.Preview.Columns == null)
                context.Preview.Columns = new ReportColumnInfo[0];

            reportGrid.InitializeGrid(context.Preview, null);
        }

        /// <summary>
        /// Ignores events raised by any grid other than reportGrid.
        /// </summary>
        void ShouldDeleteColumn(ReportDesignerDataGrid grid, string columnContextId)
        {
            if (reportGrid != grid) return;

            DeleteColumn(columnContextId);
        }

        void ShouldEditColumn(ReportDesignerDataGrid grid, string columnContextId)
        {
            if (reportGrid != grid) return;

            EditColumn(columnContextId);
        }

        void ShouldGroupColumns(ReportDesignerDataGrid grid, string[] columns)
        {
            if (reportGrid != grid) return;

            GroupColumns(columns);
        }

        void ShouldRenameColumn(ReportDesignerDataGrid grid, string columnContextId, string newTitle)
        {
            if (reportGrid != grid) return;

            RenameColumn(columnContextId, newTitle);
        }

        private void DeleteColumn(string columnContextId)
        {
            // This is the reverse of RefreshDataSource: the service call is moved off the UI
            // thread, and the background call skips this branch. Failures are shown in a popup
            // with the message and stack trace.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(DeleteColumn, columnContextId);
                return;
            }
            try
            {
                SilverServices.ReportingService.RemoveColumnByColumnContextId(SilverServices.Context, ReportContext.ReportContextID,
                                                                            columnContextId);
                ClientEventsHandler.GetNow();
            }
            catch (Exception ex)
            {
                (new SilverErrorPopup() { HasCloseButton = true, Title = "Report Layout", Description = "Error occured while Deleting the Column", Content = string.Format("{0}\n{1}", ex.Message, ex.StackTrace) }).Show();
            }
        }

        /// <summary>
        /// Moves to the UI thread because both branches open windows.
        /// </summary>
        private void EditColumn(string columnContextId)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(EditColumn, columnContextId);
                return;
            }
            if (context == null || context.Preview == null || context.Preview.Columns == null) return;
            // Columns are matched by ObjectContextID; an unknown ID does nothing.
            ReportColumnInfo column = context.Preview.Columns.FirstOrDefault(c => c.ObjectContextID == columnContextId);
            if (column != null)
            {
                // Inline merge fields fetch their text on a worker thread, then build and show the
                // dialog back on the UI thread with that text preloaded.
                if (column.IsMergeTextInlineField)
                {
                    SilverDispatcher.StartThread(() =>
                    {
                        string Text = SilverServices.ReportingService.GetInlineMergeFieldData(SilverServices.Context,
                                                                                              column.ObjectContextID);
                        SilverDispatcher.Send(() =>
                        {

                            MergeTextInlineFieldControl ctl = new MergeTextInlineFieldControl(context.ReportContextID, column.ObjectContextID, new ReportFieldsMergeDataLoader(context))
                                {
                                    WindowTitle = "Merge Text Inline Field",
                                    CanResize = false,
                                    ContainerText = Text
                                };
                            ctl.OnOkClicked += this.ce_EditComplete;
                            ctl.Show();
                            ClientEventsHandler.GetNow();

                        });

                    });
                }
                else if (column.ObjectContextID != null)
                {
                    // Other columns that have a context ID open a generic ContextEditor over that
                    // remote context. Columns with no context ID do nothing.
                    ContextEditor ce = new ContextEditor();
                    ce.SetContextBuilder(new RemoteContextBuilder(column.ObjectContextID, false));
                    ClientEventsHandler.GetNow();
                    ce.EditComplete += this.ce_EditComplete;
                    ce.ShowInWindow();
                }
            }

        }

        /// <summary>
        /// The whole array is sent to the service as the new grouping; no lookup against the
        /// preview is made.
        /// </summary>
        private void GroupColumns(string[] columns)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(GroupColumns, columns);
                return;
            }

            try
            {
                SilverServices.ReportingService.UpdateGroupedColumns(SilverServices.Context, ReportContext.ReportContextID,
                                                                     columns);

                ClientEventsHandler.GetNow();
            }
            catch (Exception ex)
            {
                (new SilverErrorPopup() { HasCloseButton = true, Title = "Report Layout", Description = "Error occured while Grouping Columns", Content = string.Format("{0}\n{1}", ex.Message, ex.StackTrace) }).Show();
            }
        }

        /// <summary>
        /// Unlike DeleteColumn, this resolves the column from the preview first. An ID that is not
        /// in the current preview is skipped without a service call.
        /// </summary>
        private void RenameColumn(string columnContextId, string newTitle)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(RenameColumn, columnContextId, newTitle);
                return;
            }

            if (context == null || context.Preview == null || context.Preview.Columns == null) return;

            ReportColumnInfo column = context.Preview.Columns.FirstOrDefault(c => c.ObjectContextID == columnContextId);

            if (column != null)
            {
                SilverServices.ReportingService.UpdateColumnTitle(SilverServices.Context, context.ReportContextID,
                                                                  column.ObjectContextID, newTitle);
                ClientEventsHandler.GetNow();
            }
        }
        /// <summary>
        /// Unlike the Should* handlers, this does not check which grid raised the event; the same
        /// is true of OnColumnsOrderChanged.
        /// </summary>
        void OnColumnResized(ReportDesignerDataGrid grid, string fieldName, double newWidth)
        {
            ColumnResized(fieldName, newWidth);
        }

        private void ColumnResized(string fieldName, double newWidth)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(ColumnResized, fieldName, newWidth);
                return;
            }

            if (context == null || context.Preview == null || context.Preview.Columns == null) return;

            // Matches by FieldName and calls the service only when the width really changes. For
            // example, a column at 120 resized to 120 makes no call, while resizing it to 150
            // sends the field name and 150.
            ReportColumnInfo column = context.Preview.Columns.FirstOrDefault(c => c.FieldName == fieldName);

            if (column == null)
            {
                return;
            }
            else if (column.Width != newWidth)
            {
                SilverServices.ReportingService.UpdateColumnWidth(SilverServices.Context, context.ReportContextID,
                                                      fieldName,
                                                      newWidth);
                ClientEventsHandler.GetNow();
            }
        }


        void OnColumnsOrderChanged(ReportDesignerDataGrid grid, string[] fieldNames)
        {
            ColumnsOrderChanged(fieldNames);
        }

        private void ColumnsOrderChanged(string[] fieldNames)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(ColumnsOrderChanged, fieldNames);
                return;
            }            
            if (context == null || context.Preview == null || context.Preview.Columns == null || fieldNames == null)
                return;

            // Converts field names to column context IDs and drops names with no matching column.
            // For example, ["A","X","B"] with no column X becomes [idA, idB], keeping the grid's
            // order.
            string[] available = fieldNames.Select
                                    (fieldName =>
                                        {
                                            var column = context.Preview.Columns.FirstOrDefault(c => c.FieldName == fieldName);
                                            return column == null ? string.Empty : column.ObjectContextID;
                                        })
                                .Where(s => !string.IsNullOrWhiteSpace(s))
                                .ToArray();

            // ToArray never returns null, so only an empty result skips the service call.
            if (available != null && available.Length > 0)
            {

                SilverServices.ReportingService.UpdateColumnsVisisbleOrder(SilverServices.Context, context.ReportContextID,
                                                                  available);
                ClientEventsHandler.GetNow();
            }


        }

        /// <summary>
        /// Shared completion handler for both the merge-field dialog and the ContextEditor.
        /// </summary>
        void ce_EditComplete(object sender, EventArgs e)
        {
            ClientEventsHandler.GetNow();
        }

        void ShouldSortColumn(ReportDesignerDataGrid grid, string columnContextId, SortOrder sortOrder)
        {
            if (reportGrid != grid) return;

            SetColumnSorting(columnContextId, sortOrder);
        }

        /// <summary>
        /// Uses StartSafeThread rather than StartThread, as SetPrimarySorting does too.
        /// </summary>
        private void SetColumnSorting(string columnContextId, SortOrder sortOrder)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(SetColumnSorting, columnContextId, sortOrder);
                return;
            }
            try
            {
                SilverServices.ReportingService.SetColumnSorting(SilverServices.Context, ReportContext.ReportContextID, columnContextId, sortOrder);
                ClientEventsHandler.GetNow();
            }
            catch (Exception ex)
            {
                (new SilverErrorPopup() { HasCloseButton = true, Title = "Report Layout", Description = "Error occured while Grouping Columns", Content = string.Format("{0}\n{1}", ex.Message, ex.StackTrace) }).Show();
            }
        }

        void ShouldSetPrimarySorting(ReportDesignerDataGrid grid, string columnContextId)
        {
            if (reportGrid != grid) return;

            SetPrimarySorting(columnContextId);
        }
        
        private void SetPrimarySorting(string columnContextId)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(SetPrimarySorting, columnContextId);
                return;
            }
            try
            {
                SilverServices.ReportingService.SetPrimarySorting(SilverServices.Context, ReportContext.ReportContextID, columnContextId);
                ClientEventsHandler.GetNow();
            }
            catch (Exception ex)
            {
                (new SilverErrorPopup() { HasCloseButton = true, Title = "Report Layout", Description = "Error occured while Grouping Columns", Content = string.Format("{0}\n{1}", ex.Message, ex.StackTrace) }).Show();
            }
        }

        /// <summary>
        /// Refreshes on any change to the limit value, even while limiting is turned off.
        /// </summary>
        void limitCountValueChanged(object sender, RoutedEventArgs e)
        {
            if (context != null) RefreshPreview(context.ReportContextID);
        }

        void cbLimitResults_Checked(object sender, RoutedEventArgs e)
        {
            // The count box is editable only while limiting is on.
            limitCount.IsEnabled = cbLimitResults.IsChecked ?? false;
            if (context != null) RefreshPreview(context.ReportContextID);
        }
    }
}
