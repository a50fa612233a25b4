/*
 * Turns a flat sequence of report custom outputs into grid columns and rows, and runs an
 * output-handler flow against a report context. BuildReportData walks the outputs in order and
 * puts each one into one of columnCount "TextOutput_n" cells. It starts a new row when a row fills
 * or the group data changes, and it copies the current group values into every row as hidden
 * columns. ReportOutputHandler.Show opens a progress window on the UI thread and runs DoWork on a
 * background thread. Results, errors and the save link are marshalled back to the UI thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Report.Service;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Utilities;
using DecisionsFramework.ServiceLayer.Services.ContextData;


namespace Welnotec.Components.Page.ReportViewer
{
    public class BooleanEventArgs : EventArgs {
        public BooleanEventArgs() { }
        /// <summary>
        /// The parameterless constructor leaves Value at false.
        /// </summary>
        public BooleanEventArgs(bool value)
        {
            this.Value = value;
        }

        public bool Value { get; set; }
    }

    public static class ReportDataBuilder {
        /// <summary>
        /// Returns the group columns found (hidden) followed by columnCount visible text columns,
        /// plus the rows. Example with columnCount 2 and outputs A, B, C sharing one group G: A
        /// starts the group in cell 0; B takes cell 1 and commits row 0 as G plus A and B; C wraps
        /// to cell 0 and is flushed after the loop as row 1, marked as the last slot.
        /// </summary>
        public static Tuple<ReportColumnInfo[], ReportRow[]> BuildReportData(IEnumerable<ReportCustomOutput> reportText, IEnumerable<ReportColumnInfo> columns, int columnCount = 1) {
            List<ReportColumnInfo> reportColumns = new List<ReportColumnInfo>();
            List<ReportRow> reportRows = new List<ReportRow>();
            // Cell index within the row being built; after a commit it is left at columnCount - 1,
            // so the next item in the same group wraps to 0.
            int columnIndex = 0;
            // Group pairs of the current group, copied into every row built while that group
            // lasts.
            List<DataPair> lastData = new List<DataPair>();
            // Cells of the row still being filled; each commit replaces it with a new empty list.
            List<DataPair> currentData = new List<DataPair>();

            foreach (ReportCustomOutput newData in reportText)
            {
                if (newData.GroupData.IsEmpty() == false)
                {
                    // A group change is detected by comparing the new group with the previous one
                    // by position, name and value text.
                    if (AreTheSame(lastData.ToArray(), newData.GroupData) == false)
                    {
                        // Cells are pending from the old group, so the partial row is padded with
                        // null cells, finished and committed before the new group starts.
                        if (currentData.Count > 0) {
                            while (columnIndex < columnCount) {
                                columnIndex++;
                                currentData.Add(new DataPair() { Name = string.Format("TextOutput_{0}", columnIndex), OutputValue = null });

                            }
                            ReportRow currentRow = new ReportRow();
                            foreach (DataPair pair in currentData) {
                                // Only non-null text cells get positions; padding cells stay empty
                                // and carry no model.
                                if (pair.Name.StartsWith("TextOutput_")) {
                                    if (pair.OutputValue != null) {
                                        ReportTextCellModel text = (ReportTextCellModel)pair.OutputValue;
                                        text.IsLastSlot = true;
                                        int oilIndex = -1;
                                        // The column number is parsed back out of the cell name;
                                        // if parsing fails it stays -1.
                                        int.TryParse(pair.Name.Replace("TextOutput_", string.Empty), out oilIndex);
                                        // RowIndex is the index the row will have once added,
                                        // since it is added just below.
                                        text.RowIndex = reportRows.Count;
                                        text.ColumnIndex = oilIndex;
                                    }
                                }
                            }

                            // The row's data is the group pairs followed by the text cells.
                            currentRow.Data = lastData.Union(currentData).ToArray();
                            reportRows.Add(currentRow);
                            currentData = new List<DataPair>();
                        } else {

                            // The previous group ended exactly on a committed row, so that row's
                            // text cells are marked as the group's last slot instead.
                            if (reportRows.Count > 0) {
                                ReportRow lastRow = reportRows[reportRows.Count - 1];
                                foreach (DataPair pair in lastRow.Data)
                                {
                                    if (pair.Name.StartsWith("TextOutput_"))
                                    {
                                        if (pair.OutputValue != null)
                                        {
                                            ((ReportTextCellModel)pair.OutputValue).IsLastSlot = true;
                                        }
                                    }
                                }
                            }
                        }

                        if (newData.GroupData != null) lastData = new List<DataPair>(newData.GroupData);
                        // Each group field seen for the first time adds one hidden column, titled
                        // from the matching caller column or else by the field name.
                        foreach (DataPair pair in lastData)
                        {
                            string columnName = pair.Name;
                            var existingColumn = reportColumns.FirstOrDefault(item => item.FieldName == columnName);
                            if (existingColumn == null) {
                                var originalReportColumn = columns.Where(item => (item.FieldName ?? string.Empty).Equals(columnName)).FirstOrDefault();
                                reportColumns.Add(new ReportColumnInfo() { FieldName = columnName, Title = originalReportColumn?.Title ?? columnName, Width = double.PositiveInfinity, IsVisible = false, AllowGroup = true, FullTypeName = typeof(object).FullName });
                            }
                        }
                        // A new group always starts at cell 0.
                        columnIndex = 0;
                    }
                    else
                    {
                        // Same group: move to the next cell, wrapping to 0 after the last one.
                        if (columnIndex < columnCount - 1)
                        {
                            columnIndex++;
                        }
                        else 
                        { 
                            columnIndex = 0; 
                        }
                    }

                }
                else
                {
                    // Without group data, a fresh row starts at cell 0 and a partial row moves to
                    // its next cell.
                    if (currentData.Count == 0)
                    {
                        columnIndex = 0;

                    }
                    else if (columnIndex < columnCount - 1) {
                        columnIndex++;
                    }
                }
                int rowIndex = reportRows.Count - 1;
                // Alternation depends on row and cell position. The first cell gives (-1 + 0) % 2
                // = -1, so it is not alternate; the second gives 0, so it is alternate. The
                // pattern shifts by one on each new row.
                bool isAlterante = (rowIndex + currentData.Count) % 2 == 0;
                string columnKey = string.Format("TextOutput_{0}", columnIndex);
                currentData.Add(new DataPair() { Name = columnKey, OutputValue = new ReportTextCellModel() { Data = newData, IsAlternate = isAlterante } });
                // Filling the last cell commits the row at once. With columnCount 1, every output
                // becomes its own row.
                bool mustCommit = columnIndex == columnCount - 1;
                if (mustCommit)
                {
                    ReportRow currentRow = new ReportRow();
                    foreach (DataPair pair in currentData)
                    {
                        if (pair.Name.StartsWith("TextOutput_"))
                        {
                            if (pair.OutputValue != null)
                            {
                                ReportTextCellModel text = (ReportTextCellModel)pair.OutputValue;
                                int oilIndex = -1;
                                int.TryParse(pair.Name.Replace("TextOutput_", string.Empty), out oilIndex);
                                text.RowIndex = reportRows.Count;
                                text.ColumnIndex = oilIndex;
                            }
                        }
                    }

                    currentRow.Data = lastData.Union(currentData).ToArray();
                    reportRows.Add(currentRow);
                    currentData = new List<DataPair>();

                }

            }

            // A trailing partial row is committed without padding, and its cells are marked as the
            // last slot.
            if (currentData.Count > 0) {
                ReportRow currentRow = new ReportRow();
                foreach (DataPair pair in currentData)
                {
                    if (pair.Name.StartsWith("TextOutput_"))
                    {
                        if (pair.OutputValue != null)
                        {
                            ReportTextCellModel text = (ReportTextCellModel)pair.OutputValue;
                            text.IsLastSlot = true;
                            int oilIndex = -1;
                            int.TryParse(pair.Name.Replace("TextOutput_", string.Empty), out oilIndex);
                            text.RowIndex = reportRows.Count;
                            text.ColumnIndex = oilIndex;
                        }
                    }
                }

                currentRow.Data = lastData.Union(currentData).ToArray();
                reportRows.Add(currentRow);
                currentData = new List<DataPair>();
            }

            // The visible text columns are appended after all the group columns and use the custom
            // cell renderer.
            for (int index = 0; index < columnCount; index++)
            {
                reportColumns.Add(new ReportColumnInfo() { FieldName = string.Format("TextOutput_{0}", index), Title = string.Format( "Index {0}", index), IsRichText = false, IsVisible = true, AllowSort = false, AllowGroup = false, AllowFilter = false, FullTypeName = typeof(ReportTextCellModel).FullName, Width = double.PositiveInfinity, CustomReportColumnRenderer = typeof(Welnotec.Controls.ReportDesigner.ReportCustomColumn).FullName });
            }


            return new Tuple<ReportColumnInfo[], ReportRow[]>(reportColumns.ToArray(), reportRows.ToArray());
        }

        /// <summary>
        /// Pairs are equal only if they match in the same order. Two nulls count as equal, and
        /// values are compared by their ToString text.
        /// </summary>
        private static bool AreTheSame(DataPair[] first, DataPair[] second) {
            if (first == null) return second == null;
            if (second == null) return false;
            if (first.Length != second.Length) return false;
            for (int index = 0; index < first.Length; index++)
            {
                if (first[index].Name != second[index].Name) return false;
                if (first[index].OutputValue == null)
                {
                    if (second[index].OutputValue != null) return false;
                    // if both are null, that is the same thing...
                }
                else
                {
                    if (second[index].OutputValue == null) return false;
                    if (first[index].OutputValue.ToString() != second[index].OutputValue.ToString()) return false;
                }
            }
            return true;
        }

    }

    public class ReportOutputHandler {
        /// <summary>
        /// Identifies the flow that is run as the output handler; its name titles the progress
        /// window.
        /// </summary>
        FlowReference flowReference;


        public ReportOutputHandler(FlowReference flowReference) { this.flowReference = flowReference; }

        /// <summary>
        /// When called off the UI thread, it re-sends itself to the UI thread and returns, so the
        /// window is always created there.
        /// </summary>
        public void Show(string contextId) {
            if (SilverDispatcher.IsOnUIThread == false) {
                SilverDispatcher.Send(Show, contextId);
                return;
            }
            NorbeTix.UI.Controls.Workers.BackgroundWorker worker = new NorbeTix.UI.Controls.Workers.BackgroundWorker(false);
            string windowTitle = string.Format("Executing {0}", flowReference.Name);
            worker.SetWindowTitle(windowTitle);
            
            worker.Show();
            // DoWork runs on a separate thread with the shown worker; the worker must be this
            // concrete BackgroundWorker, because DoWork casts back to it.
            SilverDispatcher.StartThread<NorbeTix.UI.Controls.Workers.BackgroundWorker, string>(DoWork, worker, contextId);

        }
        void DoWork(NorbeTix.UI.Workers.IInteractiveBackgroundWorker worker, string contextId) {
            try {
                worker.ShowMessage("Executing {0}", flowReference.Name);
                // Runs the flow on the given report context; the returned file, or null, decides
                // which message the window shows.
                FileData fileData = NorbeTix.UI.SilverServices.ReportViewService.ProcessReportContextForOutput(NorbeTix.UI.SilverServices.Context, contextId, flowReference.Id);
                worker.ShowMessage("Handler Execution Completed.");
                if (fileData != null)
                {
                    // UI changes are sent to the UI thread, because DoWork runs on a background
                    // thread.
                    System.Action showLink = delegate { ShowLink(worker, fileData); ((NorbeTix.UI.Controls.Workers.BackgroundWorker)worker).SetWindowTitle("File {0} is ready to be saved on disk.", fileData.FileName); };
                    SilverDispatcher.Send(showLink);
                }
                else {
                    System.Action showNoOutput = delegate { ((NorbeTix.UI.Controls.Workers.BackgroundWorker)worker).SetWindowTitle("Handler execution didn't produced any file.."); };
                    SilverDispatcher.Send(showNoOutput);
                }
            } catch (Exception ex) {
                // Any exception from the call closes the window and shows an error popup on the UI
                // thread.
                SilverDispatcher.Send(ShowError, worker, ex);
            }
            // Runs after both success and failure, letting the user close the window.
            SilverDispatcher.Send(delegate { ((NorbeTix.UI.Controls.Workers.BackgroundWorker)worker).IsRunning = false;  ((NorbeTix.UI.Controls.Workers.BackgroundWorker)worker).CanClose = true; });
        }
        void ShowError(NorbeTix.UI.Workers.IBackgroundWorker worker, Exception ex) {

            var as_worker = worker as NorbeTix.UI.Controls.Workers.BackgroundWorker;
            // Only the concrete window type can be closed here; other workers are left open.
            if (as_worker != null) { as_worker.Close(); }
            SilverErrorPopup.ShowException("Error Executing Ouput Handler", ex.Message, ex);
        }

        void ShowLink(NorbeTix.UI.Workers.IInteractiveBackgroundWorker worker, FileData fileData) {
            // Re-dispatches to the UI thread so the panel and button are built there.
            if (SilverDispatcher.IsOnUIThread == false) {
                SilverDispatcher.Send(ShowLink, worker, fileData);
                return;
            }
            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Vertical;
            panel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            panel.Margin = new Thickness(0, 10, 0, 0);
            Button button = new Button();
            NorbeTix.UI.LocalServices.TranslationHelper.SetTranslationKey(button, "Save Produced File...");
            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(button, "ButtonAsLink");
            button.Click += delegate
            {
                var dialog = new SaveFileDialog();
                dialog.Filter = "All Files (*.*)|*.*";
                // The filter narrows to the file's type when one is given. For example, FileType
                // "pdf" gives the filter "pdf File|*.pdf" and the default extension "pdf".
                if (string.IsNullOrEmpty(fileData.FileType) == false)
                {
                    dialog.DefaultExt = fileData.FileType;
                    dialog.Filter = string.Format("{0} File|*.{1}", dialog.DefaultExt, dialog.DefaultExt);
                }
                dialog.DefaultFileName = fileData.FileName;
                // After the dialog returns, the progress window is closed whether the file was
                // saved or the dialog was cancelled.
                bool? result = dialog.ShowDialog();
                if (result.HasValue && result.Value == true) {
                    Stream outputStream = dialog.OpenFile();
                    // The whole content array is written in one call, and the stream is disposed
                    // when the using block ends.
                    using (outputStream) {
                        outputStream.Write(fileData.Contents, 0, fileData.Contents.Length);
                    }
                    NorbeTix.UI.Dialogs.MessageDialog.Show(string.Format("File {0} saved.", dialog.SafeFileName));
                }
                ((NorbeTix.UI.Controls.Workers.BackgroundWorker)worker).Close();
            };
            button.VerticalAlignment = VerticalAlignment.Center;
            panel.Children.Add(button);
            // Puts the save button into the progress window.
            worker.ShowControl(panel, true);
        }


    }

}
