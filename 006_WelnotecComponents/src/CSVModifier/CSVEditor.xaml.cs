/*
 * Hosts an editable grid that loads CSV text, or Excel bytes converted to CSV by the Excel
 * service, and shows each row as a list of string cells. The user can merge or split cells,
 * insert, delete or move rows, and export the result. SetCSVData stores the raw input, and
 * InitializeDataGrid parses it on a worker thread, then builds the columns on the UI thread. When
 * ShowHeaders is on, the first row is moved out of dataList into headerRow and headerRemoved is
 * set; ReBind and GetCSVData rely on that pair to put the header back. FileType must be set before
 * SetCSVData, because the parse path is chosen from fileType, not from the overload called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

using CSVModifier.HelperClass;
using DecisionsFramework.ServiceLayer.Services.Excel;
using NorbeTix.UI;
using DecisionsFramework.SL;
using DecisionsFramework.Data.DataTypes;

namespace CSVModifier
{
    public partial class CSVEditor : ContentControl
    {
        /// <summary>
        /// Raised by loadFromExcelButton_Click with the picked file's name and bytes and a null
        /// sender; the grid itself is not reloaded there, so a subscriber must call SetCSVData.
        /// </summary>
        public EventHandler<FileDataEventArgs> SetDataEvent;

        /// <summary>
        /// Holds the per-column validators and ColumnsExpected that ValidateRow and
        /// csvGrid_CellEditEnding read; a ColumnsExpected of 0 turns off the extra-column check.
        /// </summary>
        public ValidationDescription ValidationDescription { get; set; }

        private UploadCSVChanges uploadCSVChanges;

        /// <summary>
        /// Rows bound to the grid; while headerRemoved is true the header is kept in headerRow, not
        /// here, so grid indexes map straight onto this list.
        /// </summary>
        private ObservableCollection<Items> dataList;
        private ObservableCollection<Strings> headerRow;
        private ExcelFileType fileType;
        private byte[] excelData;
        private string csvData;
        /// <summary>
        /// True while the first row lives in headerRow; ReBind checks it to reinsert the header
        /// before rebuilding columns.
        /// </summary>
        private bool headerRemoved;
        /// <summary>
        /// isMerging, isDeleting, isMoving and isInserting are raised around row and cell
        /// operations so csvGrid_CurrentCellChanged does not begin an edit while the current cell
        /// shifts as a side effect.
        /// </summary>
        private bool isMerging;
        private bool isSplitting;
        /// <summary>
        /// Set by CSVEditor_SelectionChanged from the caret position and consumed by
        /// splitButton_Click.
        /// </summary>
        private string textToStay;
        private string textToSplit;
        private bool isDeleting;
        private bool isMoving;
        private bool isInserting;
        private bool isEditing;
        /// <summary>
        /// Row last prepared for editing; merge and split revalidate it after changing its cells.
        /// </summary>
        private DataGridRow currentRow;

        private bool showHeaders = false;

        public CSVEditor()
        {
            this.ValidationDescription = new ValidationDescription();
            InitializeComponent();
            // Columns are built in code per row length, so auto-generation is turned off.
            csvGrid.AutoGenerateColumns = false;
        }

        /// <summary>
        /// Stores text and reloads; the text is only read when fileType is CSV.
        /// </summary>
        public void SetCSVData(string data)
        {
            if (data == null) throw new ArgumentNullException("data");
            this.csvData = data;

            InitializeDataGrid();
        }

        /// <summary>
        /// Stores bytes and reloads; unless fileType is CSV they are sent to the Excel service for
        /// conversion to CSV.
        /// </summary>
        public void SetCSVData(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("data");
            this.excelData = data;

            InitializeDataGrid();
        }

        /// <summary>
        /// With headers shown the detached header is passed back as the first line; with headers
        /// hidden ReBind has already reinserted it into dataList, so it is written as an ordinary
        /// row.
        /// </summary>
        public string GetCSVData()
        {
            if (showHeaders && headerRow != null)
                return DataOperations.ParseDataAndCreateCSV(dataList, headerRow.Select(s => s.StringItem).ToArray());
            else
                return DataOperations.ParseDataAndCreateCSV(dataList);
        }

        private void uploadCSVChanges_SubmitClicked(object sender, EventArgs e)
        {
            if (uploadCSVChanges.CSVData != null)
                InitializeDataGrid(uploadCSVChanges.CSVData);
        }

        /// <summary>
        /// ItemsSource is detached before columns are dropped, then columns are removed from the
        /// front until none remain.
        /// </summary>
        private void ClearGrid()
        {
            if (csvGrid.ItemsSource != null)
            {
                csvGrid.ItemsSource = null;
            }
            while (csvGrid.Columns.Count != 0)
                if (csvGrid.Columns[0] != null)
                    csvGrid.Columns.RemoveAt(0);
        }        

        /// <summary>
        /// Parsing and any Excel conversion run on a worker thread; all grid changes are sent back
        /// to the UI thread through SilverDispatcher.Send.
        /// </summary>
        private void InitializeDataGrid()
        {
            ClearGrid();
            SilverDispatcher.StartThread(() =>
            {
                if (fileType == ExcelFileType.CSV)
                {
                    dataList = DataOperations.GetData(csvData);
                }
                else
                {
                    string convertedCsvData = SilverServices.ExcelServiceClient.ExcelToCsv(SilverServices.Context, excelData, fileType);
                    dataList = DataOperations.GetData(convertedCsvData);
                }
                SilverDispatcher.Send(() =>
                {
                    // The column count is the longest row's length; if the longest row has 5
                    // cells, columns 0 to 4 are created.
                    int longestRowLength = DataOperations.FindLongestRow(dataList);
                    dataList = DataOperations.PadDataList(dataList, longestRowLength);

                    if (showHeaders)
                    {
                        // Header text comes from the first row's cells; if that row has 3 cells
                        // and the longest has 5, columns 3 and 4 are labelled "Extra Column 1" and
                        // "Extra Column 2" (i - 3 + 1).
                        for (int i = 0; i < longestRowLength; i++)
                        {
                            if (dataList[0].StringItems.Count > i)
                            {
                                csvGrid.Columns.Add(UIOperations.CreateTemplateColumnWithHeaders(i, dataList[0].StringItems[i].StringItem));
                            }
                            else
                            {
                                csvGrid.Columns.Add(UIOperations.CreateTemplateColumnWithHeaders(i, "Extra Column " + (i - dataList[0].StringItems.Count + 1).ToString()));
                            }
                        }
                        if (dataList.Count > 0)
                        {
                            // The header row is taken out of the data so it shows only as column
                            // titles, and headerRemoved records this for ReBind and GetCSVData.
                            headerRow = dataList[0].StringItems;
                            dataList.RemoveAt(0);
                            headerRemoved = true;
                        }

                        csvGrid.ItemsSource = dataList;
                    }
                    else
                    {
                        headerRemoved = false;
                        for (int i = 0; i < longestRowLength; i++)
                        {
                            csvGrid.Columns.Add(UIOperations.CreateTemplateColumnNoHeaders(i, "StringItem"));
                        }

                        csvGrid.ItemsSource = dataList;
                    }
                });
            });
        }

        /// <summary>
        /// Synchronous variant for rows already parsed by the upload control; no conversion runs,
        /// so fileType is not read.
        /// </summary>
        private void InitializeDataGrid(ObservableCollection<Items> importedDataList)
        {
            ClearGrid();

            dataList = importedDataList;

            int longestRowLength = DataOperations.FindLongestRow(dataList);
            dataList = DataOperations.PadDataList(dataList, longestRowLength);

            if (showHeaders)
            {
                for (int i = 0; i < longestRowLength; i++)
                {
                    if (dataList[0].StringItems.Count > i)
                    {
                        csvGrid.Columns.Add(UIOperations.CreateTemplateColumnWithHeaders(i, dataList[0].StringItems[i].StringItem));
                    }
                    else
                    {
                        csvGrid.Columns.Add(UIOperations.CreateTemplateColumnWithHeaders(i, "Extra Column " + (i - dataList[0].StringItems.Count + 1).ToString()));
                    }
                }
                if (dataList.Count > 0)
                {
                    headerRow = dataList[0].StringItems;
                    dataList.RemoveAt(0);
                    headerRemoved = true;
                }

                csvGrid.ItemsSource = dataList;
            }
            else
            {
                headerRemoved = false;
                for (int i = 0; i < longestRowLength; i++)
                {
                    csvGrid.Columns.Add(UIOperations.CreateTemplateColumnNoHeaders(i, "StringItem"));
                }

                csvGrid.ItemsSource = dataList;
            }
        }

        /// <summary>
        /// Puts the stored header back as row 0 after trimming it to the current width; a header of
        /// 6 entries with a longest row of 4 loses its last 2 entries.
        /// </summary>
        private void ReIntroduceHeader(int longestRowLength)
        {
            if (dataList != null && headerRow != null)
            {
                // remove headerRow added elements
                while (headerRow.Count > longestRowLength)
                {
                    headerRow.RemoveAt(headerRow.Count - 1);
                }

                // perform the opposite operation of the header removal
                dataList.Insert(0, new Items());
                dataList[0].StringItems = headerRow;
            }
        }

        /// <summary>
        /// Rebuilds columns after the data or ShowHeaders changed: it trims and measures the rows,
        /// reinserts any detached header, then detaches it again when headers are shown. The width
        /// is measured before the header returns, so header length does not add columns.
        /// </summary>
        private void ReBind()
        {
            ClearGrid();

            if (dataList != null)
            {
                dataList = DataOperations.TrimDataList(dataList);
                int longestRowLength = DataOperations.FindLongestRow(dataList);
                dataList = DataOperations.PadDataList(dataList, longestRowLength);

                if (showHeaders)
                {
                    if (headerRemoved)
                    {
                        ReIntroduceHeader(longestRowLength);
                        headerRemoved = false;
                    }

                    for (int i = 0; i < longestRowLength; i++)
                    {
                        if (dataList[0].StringItems.Count > i)
                        {
                            csvGrid.Columns.Add(UIOperations.CreateTemplateColumnWithHeaders(i, dataList[0].StringItems[i].StringItem));
                        }
                        else
                        {
                            csvGrid.Columns.Add(UIOperations.CreateTemplateColumnWithHeaders(i, "Extra Column " + (i - dataList[0].StringItems.Count + 1).ToString()));
                        }

                    }
                    // After ReIntroduceHeader, headerRemoved is false, so this always runs when
                    // headers are shown and rows exist, pulling the header out again from the
                    // rebuilt list.
                    if (!headerRemoved && dataList.Count > 0)
                    {
                        headerRow = dataList[0].StringItems;
                        dataList.RemoveAt(0);
                        headerRemoved = true;
                    }

                    csvGrid.ItemsSource = dataList;
                }
                else
                {
                    if (headerRemoved)
                    {
                        ReIntroduceHeader(longestRowLength);
                        headerRemoved = false;
                    }

                    for (int i = 0; i < longestRowLength; i++)
                    {
                        csvGrid.Columns.Add(UIOperations.CreateTemplateColumnNoHeaders(i, "StringItem"));
                    }

                    csvGrid.ItemsSource = dataList;
                }

                // Clears the merge and split flags, which splitButton_Click leaves set.
                isMerging = false;
                isSplitting = false;

                // reset the selection
                csvGrid.SelectedIndex = 0;
                csvGrid.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Joins cells at the current column of the selected row; CancelEdit runs first so the text
        /// still being typed is not committed over the merged result.
        /// </summary>
        private void mergeButton_Click(object sender, RoutedEventArgs e)
        {
            isMerging = true;

            csvGrid.CancelEdit();

            // Uses CurrentColumn.DisplayIndex and SelectedIndex, so a current cell and a selected
            // row must exist.
            dataList = DataOperations.MergeCells(dataList, csvGrid.CurrentColumn.DisplayIndex, csvGrid.SelectedIndex);

            isMerging = false;

            ValidateRow(this.currentRow);
        }

        /// <summary>
        /// Splits the current cell at the caret into textToStay and textToSplit as captured by
        /// CSVEditor_SelectionChanged; isSplitting stays true until ReBind clears it.
        /// </summary>
        private void splitButton_Click(object sender, RoutedEventArgs e)
        {
            isSplitting = true;

            csvGrid.CancelEdit();

            dataList = DataOperations.SplitCells(dataList, csvGrid.CurrentColumn.DisplayIndex, csvGrid.SelectedIndex, textToStay, textToSplit);

            ValidateRow(this.currentRow);
        }

        private void deleteRow_Click(object sender, RoutedEventArgs e)
        {
            isDeleting = true;

            // dataList is the grid's ObservableCollection source, so the row disappears from the
            // grid without a rebind; the index excludes any detached header.
            dataList.RemoveAt(csvGrid.SelectedIndex);

            isDeleting = false;
        }

        /// <summary>
        /// Only reachable when SelectedIndex is not 0, because csvGrid_SelectionChanged disables
        /// the button on the first row.
        /// </summary>
        private void moveUpButton_Click(object sender, RoutedEventArgs e)
        {
            isMoving = true;

            int selectedIndex = csvGrid.SelectedIndex;

            dataList = DataOperations.SwapRow(dataList, RowDirection.Up, selectedIndex);

            // Moves the selection with the row so repeated clicks keep moving the same row.
            csvGrid.SelectedIndex = selectedIndex - 1;

            isMoving = false;
        }

        /// <summary>
        /// Enabled only when the selection is above the last row of dataList.
        /// </summary>
        private void moveDownButton_Click(object sender, RoutedEventArgs e)
        {
            isMoving = true;

            Items selectedRow = csvGrid.SelectedItem as Items;

            int selectedIndex = csvGrid.SelectedIndex;

            dataList = DataOperations.SwapRow(dataList, RowDirection.Down, selectedIndex);

            // With headers hidden the row follows by index; with headers shown the row object
            // captured before the swap is reselected instead.
            if(!showHeaders)
            {
                csvGrid.SelectedIndex = selectedIndex + 1;
            }
            else
            {
                csvGrid.SelectedItem = selectedRow;
            }

            isMoving = false;
        }

        /// <summary>
        /// Setting this rebinds at once if the grid already has data; otherwise it takes effect at
        /// the next load.
        /// </summary>
        public bool ShowHeaders
        {
            get 
            {
                return showHeaders;  
            }
            set 
            {
                showHeaders = value;
                Refresh();
            }
        }

        public ExcelFileType FileType
        {
            get { return fileType; }
            set { fileType = value; }
        }

        /// <summary>
        /// The getter reads only the grid's flag, so contentControl stays in step with it only when
        /// this setter is used.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return csvGrid.IsReadOnly;
            }
            set
            {
                csvGrid.IsReadOnly = value;
                contentControl.IsEnabled = !value;
            }
        }

        private void Refresh()
        {
            if (csvGrid.ItemsSource != null)
            {
                ReBind();
            }
        }

        /// <summary>
        /// The new row takes the old index, so reselecting that index selects the new row; for
        /// index 2 the old row moves to 3.
        /// </summary>
        private void insertAboveButton_Click(object sender, RoutedEventArgs e)
        {
            isInserting = true;

            int currentIndex = csvGrid.SelectedIndex;

            dataList = DataOperations.InsertRow(dataList, RowPosition.Above, currentIndex);

            csvGrid.SelectedIndex = currentIndex;

            isInserting = false;
        }

        /// <summary>
        /// The new row lands at index + 1, which is selected so the inserted row is current.
        /// </summary>
        private void insertBelowButton_Click(object sender, RoutedEventArgs e)
        {
            isInserting = true;

            int currentIndex = csvGrid.SelectedIndex;

            dataList = DataOperations.InsertRow(dataList, RowPosition.Below, currentIndex);

            csvGrid.SelectedIndex = currentIndex + 1;

            isInserting = false;
        }

        /// <summary>
        /// Export is enabled once any data has been loaded.
        /// </summary>
        private void csvGrid_LayoutUpdated(object sender, EventArgs e)
        {
            openExcelButton.IsEnabled = dataList != null;
        }

        /// <summary>
        /// Runs validation each time the grid builds or reuses a row container, so cell colours
        /// follow the row now shown.
        /// </summary>
        private void csvGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            ValidateRow(e.Row);
        }

        /// <summary>
        /// Each validator is checked against its column: columns beyond the grid are skipped, and
        /// an empty value that RequiresValueForNull flags is replaced by DefaultValueIfNull in both
        /// the displayed TextBlock and dataList. The cell is then coloured by type conversion and
        /// null rules.
        /// </summary>
        private void ValidateRow(DataGridRow row)
        {
            if(this.ValidationDescription.Validators != null && this.ValidationDescription.Validators.Count > 0 && row.DataContext != null)
            {
                var items = (Items)row.DataContext;
                foreach(ColumnValidator validator in this.ValidationDescription.Validators)
                {
                    if (csvGrid.Columns.Count <= validator.Column)
                        continue;

                    DataGridCell cell = csvGrid.Columns[validator.Column].GetCellContent(row).Parent as DataGridCell;
                    var text = items.StringItems[validator.Column].StringItem;
                    if(ColumnValidator.RequiresValueForNull(validator.DefaultValueIfNull, text))
                    {
                        (cell.Content as TextBlock).Text = validator.DefaultValueIfNull;
                        // row.GetIndex() matches the dataList index because dataList is the
                        // ItemsSource.
                        text = dataList[row.GetIndex()].StringItems[validator.Column].StringItem = validator.DefaultValueIfNull;
                    }
                    if (!ColumnValidator.IsConvertible(validator.TypeExpected, text)
                        || !ColumnValidator.PassesNullChecks(validator.NullsAllowed, text))
                    {
                        SetCellInvalidState(cell);
                    }
                    else
                    {
                        SetCellValidState(cell);
                    }
                }
            }

            // With ColumnsExpected 3 and 5 columns, the cells at display indexes 3 and 4 are
            // marked invalid in every row.
            if(this.ValidationDescription.ColumnsExpected != 0 && this.csvGrid.Columns.Count > this.ValidationDescription.ColumnsExpected)
            {
                // mark excess cells as invalid
                foreach(DataGridCell c in this.csvGrid.Columns.Where(c => c.DisplayIndex >= this.ValidationDescription.ColumnsExpected).Select(c => c.GetCellContent(row).Parent).Cast<DataGridCell>())
                {
                    SetCellInvalidState(c);
                }
            }
        }

        /// <summary>
        /// Nothing happens when read-only or during delete, move, insert or merge. A middle column
        /// always starts an edit and enables merge. The first or last column starts an edit unless
        /// splitting, with merge enabled only away from column 0: with 5 columns, index 0 disables
        /// merge and index 4 enables it.
        /// </summary>
        private void csvGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            if (!ReadOnly && !isDeleting && !isMoving && !isInserting && !isMerging)
            {
                System.Diagnostics.Debug.WriteLine(e.ToString());
                if (csvGrid.CurrentColumn != null)
                {
                    System.Diagnostics.Debug.WriteLine(sender.ToString());
                    if (csvGrid.CurrentColumn != null && csvGrid.CurrentColumn.DisplayIndex > 0 && csvGrid.CurrentColumn.DisplayIndex < csvGrid.Columns.Count - 1)
                    {
                        csvGrid.BeginEdit();
                        mergeButton.IsEnabled = true;
                    }
                    else if (!isMerging && !isSplitting)
                    {
                        csvGrid.BeginEdit();
                        mergeButton.IsEnabled = csvGrid.CurrentColumn.DisplayIndex > 0;
                    }
                    else
                    {
                        csvGrid.CancelEdit();
                    }
                }
            }
        }

        /// <summary>
        /// An edit on a cell past the row's last item is cancelled. Otherwise the text is selected
        /// and split is disabled until the caret is placed inside the text. The caret handler is
        /// attached on every edit.
        /// </summary>
        private void csvGrid_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            this.currentRow = e.Row;

            var itemCount = dataList[e.Row.GetIndex()].StringItems.Count;
            if (itemCount < e.Column.DisplayIndex + 1)
            {
                csvGrid.CancelEdit();
            }
            else
            {
                ((TextBox)e.Column.GetCellContent(csvGrid.SelectedItem)).SelectAll();
                splitButton.IsEnabled = false;
                ((TextBox)e.Column.GetCellContent(csvGrid.SelectedItem)).SelectionChanged += new RoutedEventHandler(CSVEditor_SelectionChanged);
                isEditing = true;
            }
        }

        /// <summary>
        /// Split is offered only for a bare caret strictly inside the text: "abcdef" with the caret
        /// at 2 gives textToStay "ab" and textToSplit "cdef" (length 6 - 2); a caret at 0 or 6
        /// disables it.
        /// </summary>
        private void CSVEditor_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (ReadOnly)
                return;
            TextBox cellText = sender as TextBox;

            if (cellText.SelectionLength == 0 && cellText.SelectionStart != cellText.Text.Length && cellText.SelectionStart != 0)
            {
                textToStay = cellText.Text.Substring(0, cellText.SelectionStart);
                textToSplit = cellText.Text.Substring(cellText.SelectionStart, cellText.Text.Length - textToStay.Length);
                splitButton.IsEnabled = true;
            }
            else
            {
                splitButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Row buttons depend on whether a row was just selected; move-up needs an index above 0,
        /// move-down an index below the last, and merge a current column other than the first.
        /// Split is reset until a caret is placed in an edited cell.
        /// </summary>
        private void csvGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ReadOnly)
                return;
            deleteRowButton.IsEnabled = insertAboveButton.IsEnabled = insertBelowButton.IsEnabled = e.AddedItems.Count != 0;
            moveUpButton.IsEnabled = e.AddedItems.Count != 0 && csvGrid.SelectedIndex != 0;
            moveDownButton.IsEnabled = e.AddedItems.Count != 0 && csvGrid.SelectedIndex < dataList.Count - 1;
            mergeButton.IsEnabled = e.AddedItems.Count != 0 && csvGrid.CurrentColumn.DisplayIndex > 0;
            splitButton.IsEnabled = false;
        }

        /// <summary>
        /// Exports the rows with the header only when headers are shown. CSV data goes straight to
        /// ExportExcelFile. Other types are converted to CSV text first, then sent to the Excel
        /// service on a worker thread once the user picks a file, and are written back on the UI
        /// thread.
        /// </summary>
        private void openExcelButton_Click(object sender, RoutedEventArgs e)
        {
            string[] header = null;
            if (showHeaders && headerRow != null)
            {
                header = headerRow.Select(item => item.StringItem).ToArray();
            }

            if (fileType == ExcelFileType.CSV)
            {
                DataOperations.ExportExcelFile(dataList, header);
            }
            else
            {
                SaveFileDialog dialog = new SaveFileDialog();
                if (dialog != null)
                {
                    if (fileType == ExcelFileType.CSV)
                    {
                        dialog.DefaultExt = ".csv";
                        dialog.Filter = "Comma Separated Value Files|*.csv|All Files|*.*";
                    }
                    else if (fileType == ExcelFileType.XLS)
                    {
                        dialog.DefaultExt = ".xls";
                        dialog.Filter = "Excel Files|*.xls|All Files|*.*";
                    }
                    else if (fileType == ExcelFileType.XLSX)
                    {
                        dialog.DefaultExt = ".xlsx";
                        dialog.Filter = "Excel Files|*.xlsx|All Files|*.*";
                    }
                    // Filter index 1 selects the type-specific entry rather than "All Files".
                    dialog.FilterIndex = 1;

                    // The CSV text is built before the dialog opens, so it reflects the grid as it
                    // stood at the click.
                    string csvString = DataOperations.ParseDataAndCreateCSV(dataList, header);
                    try
                    {
                        bool? saveFileDialogControl = dialog.ShowDialog();
                        if (saveFileDialogControl.GetValueOrDefault() == true)
                        {
                            SilverDispatcher.StartThread(() =>
                            {
                                byte[] data = SilverServices.ExcelServiceClient.CSVToExcel(SilverServices.Context, csvString, fileType);
                                SilverDispatcher.Send(() => DataOperations.ExportExcelFile(dialog, data, fileType));
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        NorbeTix.UI.Controls.SilverErrorPopup.ShowErrorPopup(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Loads rows already parsed by the upload control into the grid synchronously.
        /// </summary>
        private void uploadCSVChanges_CSVDataLoaded(object sender, EventArgs e)
        {
            InitializeDataGrid(uploadCSVChanges.CSVData);
        }

        /// <summary>
        /// Any pending cell edit is committed first so typed text is kept. The picked file's type
        /// is stored in fileType so a later SetCSVData and export follow it. CSV files are read as
        /// text and re-encoded as UTF-8, and other files are passed as raw bytes through
        /// SetDataEvent. Any failure is shown in an error popup.
        /// </summary>
        private void loadFromExcelButton_Click(object sender, RoutedEventArgs e)
        {
            if (isEditing)
                csvGrid.CommitEdit();
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            bool? dialogResult = dialog.ShowDialog();

            if (dialogResult.GetValueOrDefault() == true)
            {
                try
                {
                    FileStream fileStream = dialog.File.OpenRead();
                    string extension = dialog.File.Extension;

                    byte[] excelFile = null;
                    fileType = DataOperations.GetFileType(extension);
                    if (fileType == ExcelFileType.CSV)
                    {
                        var csvString = DataOperations.ImportExcelFile(fileStream);
                        if(this.SetDataEvent != null)
                        {
                            byte[] data = Encoding.UTF8.GetBytes(csvString);
                            this.SetDataEvent(null, new FileDataEventArgs()
                            {
                                FileData = new FileData(dialog.File.Name, data)
                            });
                        }
                    }
                    else
                    {
                        excelFile = DataOperations.GetBytes(fileStream);
                        if (this.SetDataEvent != null)
                        {
                            this.SetDataEvent(null, new FileDataEventArgs()
                            {
                                FileData = new FileData(dialog.File.Name, excelFile)
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    NorbeTix.UI.Controls.SilverErrorPopup.ShowErrorPopup(ex);
                }
            }
        }

        /// <summary>
        /// Colours come from the control's "InvalidBackground" and "InvalidForeground" resources;
        /// the 1-unit border makes the cell stand out.
        /// </summary>
        void SetCellInvalidState(DataGridCell cell)
        {
            cell.Background = this.Resources["InvalidBackground"] as Brush;
            cell.BorderThickness = new Thickness(1);
            cell.Foreground = this.Resources["InvalidForeground"] as Brush;
        }

        /// <summary>
        /// Resets border, background and text to the plain look that SetCellInvalidState overrides.
        /// </summary>
        void SetCellValidState(DataGridCell cell)
        {
            cell.BorderThickness = new Thickness(0);
            cell.Background = new SolidColorBrush(Colors.Transparent);
            cell.Foreground = new SolidColorBrush(Colors.Black);
        }

        /// <summary>
        /// Validates the edited cell with the first validator for its column, and blank or
        /// whitespace-only text is replaced by DefaultValueIfNull in both the editor and dataList.
        /// Cells at or beyond ColumnsExpected are marked invalid as in ValidateRow, and isEditing
        /// is cleared.
        /// </summary>
        private void csvGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            DataGridCell cell = csvGrid.Columns[e.Column.DisplayIndex].GetCellContent(e.Row).Parent as DataGridCell;
            if(this.ValidationDescription.Validators != null)
            {
                var validator = this.ValidationDescription.Validators.FirstOrDefault(v => v.Column == e.Column.DisplayIndex);
                if (validator != null)
                {
                    var text = ((TextBox)e.EditingElement).Text;
                    if(string.IsNullOrWhiteSpace(text))
                    {
                        ((TextBox)e.EditingElement).Text = validator.DefaultValueIfNull;
                        text = dataList[e.Row.GetIndex()].StringItems[e.Column.DisplayIndex].StringItem = validator.DefaultValueIfNull;
                    }
                    if (!ColumnValidator.IsConvertible(validator.TypeExpected, text)
                            || !ColumnValidator.PassesNullChecks(validator.NullsAllowed, text))
                    {
                        SetCellInvalidState(cell);
                    }
                    else
                    {
                        SetCellValidState(cell);
                    }
                }
            }

            if(this.ValidationDescription.ColumnsExpected != 0 && e.Column.DisplayIndex >= this.ValidationDescription.ColumnsExpected)
            {
                SetCellInvalidState(cell);
            }

            isEditing = false;
        }
    }
}
