using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Services.Excel;

namespace CSVModifier.HelperClass
{
    /// <summary>
    /// The CSV editor's table work: reading CSV text into rows of cells and writing it back, the
    /// row and cell edits of the toolbar, and reading and saving the files.
    /// </summary>
    public static class DataOperations
    {
        /// <summary>
        /// Reads CSV text into rows. Fields are split on commas; a field in double quotes may hold
        /// commas, line breaks and doubled quotes (""). A line break ends a row, and a last empty
        /// line adds no row. Null or empty text gives no rows.
        /// </summary>
        public static ObservableCollection<Items> GetData(string csvData)
        {
            var rows = new ObservableCollection<Items>();
            if (string.IsNullOrEmpty(csvData))
                return rows;

            Items row = new Items();
            var field = new StringBuilder();
            bool quoted = false;
            bool rowHasData = false;
            for (int i = 0; i < csvData.Length; i++)
            {
                char c = csvData[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < csvData.Length && csvData[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                        quoted = false;
                    else
                        field.Append(c);
                }
                else if (c == '"')
                {
                    quoted = true;
                    rowHasData = true;
                }
                else if (c == ',')
                {
                    row.StringItems.Add(new Strings(field.ToString()));
                    field.Clear();
                    rowHasData = true;
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < csvData.Length && csvData[i + 1] == '\n')
                        i++;
                    row.StringItems.Add(new Strings(field.ToString()));
                    field.Clear();
                    rows.Add(row);
                    row = new Items();
                    rowHasData = false;
                }
                else
                {
                    field.Append(c);
                    rowHasData = true;
                }
            }
            if (rowHasData || field.Length > 0)
            {
                row.StringItems.Add(new Strings(field.ToString()));
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Writes the rows as CSV text, one line per row (CRLF), after the header line when one is
        /// given. A value holding a comma, a quote or a line break is put in quotes, its quotes
        /// doubled.
        /// </summary>
        public static string ParseDataAndCreateCSV(ObservableCollection<Items> dataList, string[] header = null)
        {
            var lines = new List<string>();
            if (header != null)
                lines.Add(string.Join(",", header.Select(ToCsvField)));
            if (dataList != null)
                lines.AddRange(dataList.Select(row => string.Join(",", row.StringItems.Select(s => ToCsvField(s.StringItem)))));
            return string.Join("\r\n", lines);
        }

        private static string ToCsvField(string value)
        {
            if (value == null)
                return string.Empty;
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// The number of cells of the longest row, 0 for no rows.
        /// </summary>
        public static int FindLongestRow(ObservableCollection<Items> dataList)
        {
            if (dataList == null || dataList.Count == 0)
                return 0;
            return dataList.Max(row => row.StringItems.Count);
        }

        /// <summary>
        /// Adds empty cells to the end of each row shorter than length, so every row has a cell
        /// for each column.
        /// </summary>
        public static ObservableCollection<Items> PadDataList(ObservableCollection<Items> dataList, int length)
        {
            foreach (Items row in dataList)
            {
                while (row.StringItems.Count < length)
                    row.StringItems.Add(new Strings());
            }
            return dataList;
        }

        /// <summary>
        /// Removes the empty cells at the end of each row, so a column left empty by an edit goes
        /// away when the table is padded again. The rows themselves stay.
        /// </summary>
        public static ObservableCollection<Items> TrimDataList(ObservableCollection<Items> dataList)
        {
            foreach (Items row in dataList)
            {
                while (row.StringItems.Count > 0 && string.IsNullOrEmpty(row.StringItems[row.StringItems.Count - 1].StringItem))
                    row.StringItems.RemoveAt(row.StringItems.Count - 1);
            }
            return dataList;
        }

        /// <summary>
        /// Joins the cell at columnIndex of the row to the end of the cell before it; the cells
        /// after it move one column left and an empty cell is added at the end. This undoes
        /// SplitCells.
        /// </summary>
        public static ObservableCollection<Items> MergeCells(ObservableCollection<Items> dataList, int columnIndex, int rowIndex)
        {
            var cells = dataList[rowIndex].StringItems;
            if (columnIndex <= 0 || columnIndex >= cells.Count)
                return dataList;
            cells[columnIndex - 1].StringItem = cells[columnIndex - 1].StringItem + cells[columnIndex].StringItem;
            cells.RemoveAt(columnIndex);
            cells.Add(new Strings());
            return dataList;
        }

        /// <summary>
        /// Splits the cell at columnIndex of the row: it keeps textToStay, and textToSplit goes into
        /// a new cell right after it, moving the cells after it one column right.
        /// </summary>
        public static ObservableCollection<Items> SplitCells(ObservableCollection<Items> dataList, int columnIndex, int rowIndex, string textToStay, string textToSplit)
        {
            var cells = dataList[rowIndex].StringItems;
            cells[columnIndex].StringItem = textToStay;
            cells.Insert(columnIndex + 1, new Strings(textToSplit));
            return dataList;
        }

        /// <summary>
        /// Swaps the row at index with the row above (Up) or below (Down); at the first or last row
        /// nothing moves.
        /// </summary>
        public static ObservableCollection<Items> SwapRow(ObservableCollection<Items> dataList, RowDirection direction, int index)
        {
            int other = direction == RowDirection.Up ? index - 1 : index + 1;
            if (index < 0 || index >= dataList.Count || other < 0 || other >= dataList.Count)
                return dataList;
            dataList.Move(index, other);
            return dataList;
        }

        /// <summary>
        /// Inserts an empty row, as wide as the longest row, above or below the row at index.
        /// </summary>
        public static ObservableCollection<Items> InsertRow(ObservableCollection<Items> dataList, RowPosition position, int index)
        {
            var row = new Items();
            int length = FindLongestRow(dataList);
            for (int i = 0; i < length; i++)
                row.StringItems.Add(new Strings());
            int at = position == RowPosition.Above ? index : index + 1;
            dataList.Insert(Math.Max(0, Math.Min(at, dataList.Count)), row);
            return dataList;
        }

        /// <summary>
        /// The file type of a file extension (with or without the dot, any case): csv, xls or xlsx.
        /// </summary>
        public static ExcelFileType GetFileType(string extension)
        {
            switch ((extension ?? string.Empty).TrimStart('.').ToLowerInvariant())
            {
                case "csv":
                    return ExcelFileType.CSV;
                case "xls":
                    return ExcelFileType.XLS;
                case "xlsx":
                    return ExcelFileType.XLSX;
                default:
                    throw new ArgumentException(string.Format("'{0}' is not a csv, xls or xlsx file", extension), "extension");
            }
        }

        /// <summary>
        /// Reads a CSV file's text (UTF-8, or the encoding its byte order mark names).
        /// </summary>
        public static string ImportExcelFile(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Reads the whole stream from its current position.
        /// </summary>
        public static byte[] GetBytes(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>
        /// Asks where to save the table as a CSV file and writes it there (UTF-8). Must run from a
        /// user action such as a click, like every file dialog.
        /// </summary>
        public static void ExportExcelFile(ObservableCollection<Items> dataList, string[] header)
        {
            var dialog = new SaveFileDialog
            {
                DefaultExt = ".csv",
                Filter = "Comma Separated Value Files|*.csv|All Files|*.*",
                FilterIndex = 1
            };
            if (dialog.ShowDialog() == true)
                ExportExcelFile(dialog, Encoding.UTF8.GetBytes(ParseDataAndCreateCSV(dataList, header)), ExcelFileType.CSV);
        }

        /// <summary>
        /// Writes the file's bytes to the file chosen in the dialog.
        /// </summary>
        public static void ExportExcelFile(SaveFileDialog dialog, byte[] data, ExcelFileType fileType)
        {
            if (data == null)
                throw new ArgumentNullException("data", "no " + fileType + " file was made");
            using (Stream stream = dialog.OpenFile())
                stream.Write(data, 0, data.Length);
        }
    }
}
