using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.Design.Report;
using NorbeTix.UI.Controls.Matrix;
using NorbeTix.UI.Utilities;
using System.Windows.Media;


namespace Welnotec.Designers.Reports.Templates
{
    public class TableTemplateModel : INotifyPropertyChanged
    {
        // properties

        internal static TableTemplate DefaultTableTemplate
        {
            get
            {
                return new TableTemplate
                {
                    PaddingLeft = 5, PaddingRight = 5
                };
            }
        }

        /// <summary>
        /// Builds a new style on each get: a 1-unit black border on all four sides and a bottom
        /// margin of 5. Template applies it only when the incoming template has no Style.
        /// </summary>
        internal static TableTemplateStyle DefaultTableTemplateStyle
        {
            get
            {
                TableTemplateStyle style = new TableTemplateStyle();
                style.MarginBottom = 5;
                style.Border = DesignerColorUtilities.ConvertToDesignerColor(Colors.Black);
                style.BorderThickness = 1;
                style.HasLeftBorder = true;
                style.HasTopBorder = true;
                style.HasRightBorder = true;
                style.HasBottomBorder = true;
                return style;
            }
        }
        
        // ctors

        public TableTemplateModel()
        {
            // The lists exist from construction, so the Template setter can Clear them without a
            // null check.
            cells = new List<CellTemplateModel>();
            configuredRows = new List<TableSlotInfoModel>();
            configuredColumns = new List<TableSlotInfoModel>();
        }

        // fields

        List<CellTemplateModel> cells;
        /// <summary>
        /// Slot models for rows and columns that have their own settings, matched by Index rather
        /// than by list position.
        /// </summary>
        List<TableSlotInfoModel> configuredRows;
        List<TableSlotInfoModel> configuredColumns;
        /// <summary>
        /// Null until Template is first assigned; the style getters and slot methods below
        /// dereference it, so Template must be set first.
        /// </summary>
        TableTemplate template;
        CellTemplateBaseModel selectedItem;

        // properties

        public TableTemplate Template
        {
            get { return template; }
            // Normalises the template in place before building models: the default table style,
            // then a default style plus empty LabelAttributes for each of the cell, text, field
            // and image defaults, so later reads of TextAttributes need no null checks.
            set
            {
                template = value;
                if (template == null)
                {
                    template = DefaultTableTemplate;
                }

                if (template.Style == null)
                    template.Style = DefaultTableTemplateStyle;
                    
                if (template.CellDefaultStyle == null)
                    template.CellDefaultStyle = CellTemplateStyleUtils.GetDefaultTemplateStyle();
                if (template.CellDefaultStyle != null && template.CellDefaultStyle.TextAttributes == null)
                    template.CellDefaultStyle.TextAttributes = new LabelAttributes();

                if (template.TextDefaultStyle == null)
                    template.TextDefaultStyle = CellTemplateStyleUtils.GetDefaultTemplateStyle();
                if (template.TextDefaultStyle != null && template.TextDefaultStyle.TextAttributes == null)
                    template.TextDefaultStyle.TextAttributes = new LabelAttributes();

                if (template.FieldDefaultStyle == null)
                    template.FieldDefaultStyle = CellTemplateStyleUtils.GetDefaultTemplateStyle();
                if (template.FieldDefaultStyle != null && template.FieldDefaultStyle.TextAttributes == null)
                    template.FieldDefaultStyle.TextAttributes = new LabelAttributes();

                if (template.ImageDefaultStyle == null)
                    template.ImageDefaultStyle = CellTemplateStyleUtils.GetDefaultTemplateStyle();
                if (template.ImageDefaultStyle != null && template.ImageDefaultStyle.TextAttributes == null)
                    template.ImageDefaultStyle.TextAttributes = new LabelAttributes();

                // Only template cells with at least one item become models; empty CellTemplate
                // entries stay in the template's array but are not shown or counted.
                cells.Clear();
                foreach (CellTemplate cell in template.Cells ?? new CellTemplate[0])
                {
                    if (cell.Items != null && cell.Items.Length > 0)
                        cells.Add(new CellTemplateModel(this, cell));
                }

                configuredRows.Clear();
                // The bool passed to TableSlotInfoModel is true for row slots and false for column
                // slots, the same flags the Get*SlotInfoModel methods use.
                foreach (TableSlotInfo row in template.ConfiguredRows ?? new TableSlotInfo[0])
                {
                    configuredRows.Add(new TableSlotInfoModel(row, true));
                }

                configuredColumns.Clear();
                foreach (TableSlotInfo column in template.ConfiguredColumns ?? new TableSlotInfo[0])
                {
                    configuredColumns.Add(new TableSlotInfoModel(column, false));
                }
            }
        }

        /// <summary>
        /// These getters pass straight through to the template, so edits made through them change
        /// the template itself.
        /// </summary>
        public TableTemplateStyle Style
        {
            get
            {
                return template.Style;
            }
        }

        public CellTemplateStyle CellDefaultStyle
        {
            get
            {
                return template.CellDefaultStyle;
            }
        }

        public CellTemplateStyle TextDefaultStyle
        {
            get
            {
                return template.TextDefaultStyle;
            }
        }

        public CellTemplateStyle FieldDefaultStyle
        {
            get
            {
                return template.FieldDefaultStyle;
            }
        }

        public CellTemplateStyle ImageDefaultStyle
        {
            get
            {
                return template.ImageDefaultStyle;
            }
        }

        public CellTemplateBaseModel SelectedItem
        {
            get { return selectedItem; }
            // Only a real change clears IsSelected on the old item, sets it on the new one and
            // raises PropertyChanged; assigning the current item again does nothing, and null
            // clears the selection.
            set
            {
                if (selectedItem != value)
                {
                    if (selectedItem != null)
                        selectedItem.IsSelected = false;

                    selectedItem = value;

                    if (selectedItem != null)
                        selectedItem.IsSelected = true;
                    
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        public IEnumerable<CellTemplateModel> Cells { get { return cells; } }

        // methods

        public CellTemplateModel GetCellTemplateModel(int row, int column)
        {
            // Returns null when nothing sits at that position; it never creates a cell, unlike
            // EnsureCellTemplateModel.
            return cells.FirstOrDefault(cell => cell.Row == row && cell.Column == column);
        }

        /// <summary>
        /// Finds the row slot with this Index, or creates one. A new slot is appended both to
        /// template.ConfiguredRows (by copying the array and adding to it) and to configuredRows,
        /// so repeat calls for the same row return the same model.
        /// </summary>
        public TableSlotInfoModel GetRowSlotInfoModel(int row)
        {
            TableSlotInfoModel slot = null;
            foreach (var item in configuredRows)
            {
                if (item.Index == row)
                {
                    slot = item;
                    break;
                }
            }

            if (slot == null)
            {
                TableSlotInfo info = new TableSlotInfo { Index = row };
                List<TableSlotInfo> designTables = new List<TableSlotInfo>(template.ConfiguredRows ?? new TableSlotInfo[0]);
                designTables.Add(info);
                template.ConfiguredRows = designTables.ToArray();

                slot = new TableSlotInfoModel(info, true);
                configuredRows.Add(slot);
            }
            return slot;
        }

        /// <summary>
        /// A slot counts as configured only if one of its settings differs from the defaults:
        /// NullValueBehavior other than AutoDetect, LengthType other than Variable, or a Height
        /// set. A slot made by GetRowSlotInfoModel with no changes still gives false.
        /// </summary>
        public bool IsConfigured(int index, bool isRow)
        {
            var item = (isRow ? configuredRows : configuredColumns).FirstOrDefault(slot => slot.Index == index);
            return item != null && (item.NullValueBehavior != TableSlotBehavior.AutoDetect || item.LengthType != LengthType.Variable || item.Height.HasValue);
        }

        /// <summary>
        /// Same find-or-create logic as GetRowSlotInfoModel, but for template.ConfiguredColumns and
        /// with the column flag false.
        /// </summary>
        public TableSlotInfoModel GetColumnSlotInfoModel(int column)
        {
            TableSlotInfoModel slot = null;
            foreach (var item in configuredColumns)
            {
                if (item.Index == column)
                {
                    slot = item;
                    break;
                }
            }

            if (slot == null)
            {
                TableSlotInfo info = new TableSlotInfo { Index = column };
                List<TableSlotInfo> designTables = new List<TableSlotInfo>(template.ConfiguredColumns ?? new TableSlotInfo[0]); 
                designTables.Add(info);
                template.ConfiguredColumns = designTables.ToArray();

                slot = new TableSlotInfoModel(info, false);
                configuredColumns.Add(slot);
            }
            return slot;
        }

        /// <summary>
        /// Counts rows as the highest Row index plus one, so empty rows in between are included:
        /// cells in rows 0 and 3 give 4. No cells gives 0.
        /// </summary>
        public int GetRowCount()
        {
            int rowCount = 0;
            if (cells.Count > 0)
            {
                rowCount = cells.Max(cell => cell.Row) + 1;
            }
            return rowCount;
        }

        /// <summary>
        /// Same rule for columns: cells in columns 1 and 4 give a column count of 5.
        /// </summary>
        public int GetColumnCount()
        {
            int columnCount = 0;
            if (cells.Count > 0)
            {
                columnCount = cells.Max(cell => cell.Column) + 1;
            }
            return columnCount;
        }

        /// <summary>
        /// A cell's span counts as configured when, in its SpanDirection, the span is larger than 1
        /// or its span behavior is not AutoDetect. Any other direction, or a null cell, gives
        /// false.
        /// </summary>
        private bool IsCellModelSpanConfigured(CellTemplateModel cellModel)
        {
            bool isConfigured =  false;
            if (cellModel != null)
            {
                if (cellModel.SpanDirection == SpanDirection.Horizontal)
                {
                    if (cellModel.ColumnSpan > 1)
                    {
                        isConfigured = true;
                    }
                    else
                    {
                        isConfigured = cellModel.ColumnSpanBehavior != SpanBehavior.AutoDetect;
                    }
                }
                else if (cellModel.SpanDirection == SpanDirection.Vertical)
                {
                    if (cellModel.RowSpan > 1)
                    {
                        isConfigured = true;
                    }
                    else
                    {
                        isConfigured = cellModel.RowSpanBehavior != SpanBehavior.AutoDetect;
                    }
                }
            }
            return isConfigured;
        }

        public void AddTextCellTemplate(int row, int column)
        {
            AddCellDataTemplate(row, column, new CellTextTemplate());
        }

        public void AddFieldCellTemplate(int row, int column)
        {
            AddCellDataTemplate(row, column, new CellFieldTemplate());
        }

        public void AddImageCellTemplate(int row, int column)
        {
            // New image items start at 64 by 64.
            AddCellDataTemplate(row, column, new CellImageTemplate { DefaultWidth = 64, DefaultHeight = 64 });
        }

        public void AddSpacerCellTemplate(int row, int column)
        {
            AddCellDataTemplate(row, column, new CellSpacerTemplate());
        }

        /// <summary>
        /// Gets or creates the cell at (row, column), then adds the item. Only when the cell
        /// returns a new item model is it marked IsNew, CellDataAdded raised and the item selected,
        /// in that order, so listeners see the add before the selection change.
        /// </summary>
        public void AddCellDataTemplate(int row, int column, CellDataTemplate dataTemplate)
        {
            CellTemplateModel model = EnsureCellTemplateModel(row, column);
            if (model != null)
            {
                var item = model.AddCellDataTemplate(dataTemplate);
                if (item != null)
                {
                    item.IsNew = true;
                    OnCellDataAdded(row, column, dataTemplate);
                    SelectedItem = item;
                }
            }
        }

        public void RemoveCellDataTemplateModel(CellDataTemplateModel model)
        {
            if (model == null)
                return;

            // Finds the cell whose items hold the same DataTemplate. The break leaves only the
            // inner loop, so if several cells match, the last one scanned wins. No match does
            // nothing.
            CellTemplateModel cell = null;
            foreach (var item in cells)
            {
                foreach (var cellInner in item.Items.OfType<CellDataTemplateModel>())
                {
                    if (cellInner.DataTemplate == model.DataTemplate)
                    {
                        cell = item;
                        break;
                    }
                }
            }

            if (cell != null)
            {
                RemoveCellDataTemplate(cell.Row, cell.Column, model.DataTemplate);
            }
        }

        public void RemoveCellDataTemplate(int row, int column, CellDataTemplate dataTemplate)
        {
            // Removes the item; once the cell has no children its model is dropped from cells, so
            // it no longer affects the row and column counts. CellDataRemoved is raised whenever
            // the cell exists.
            CellTemplateModel cell = Cells.FirstOrDefault(item => item.Row == row && item.Column == column);
            if (cell != null)
            {
                cell.RemoveCellDataTemplate(dataTemplate);
                if (!cell.HasChildren)
                    cells.Remove(cell);
                
                OnCellDataRemoved(row, column, dataTemplate);
            }
        }

        /// <summary>
        /// Moves a whole cell. Within one row or column, when moving forward, cells at or past the
        /// target are first shifted one place along. Example: in row 2, moving column 1 to column 3
        /// moves cells at columns 3 and above to 4 and up, so EnsureCellTemplateModel creates an
        /// empty cell at column 3. The two models then trade positions, leaving that empty cell at
        /// column 1. Moving backward does no shift, so the two cells just swap. No cell at the old
        /// position stops the move after any shift.
        /// </summary>
        public void MoveCellTemplate(int oldRow, int oldColumn, int newRow, int newColumn)
        {
            if (oldRow == @newRow && oldColumn == @newColumn)
                return;

            if (oldRow == @newRow)
            {
                foreach (var item in cells.Where(item => item.Row == @newRow && item.Column >= @newColumn).ToArray())
                {
                    if (oldColumn < @newColumn)
                        item.Column = item.Column + 1;
                }
            }
            else if (oldColumn == @newColumn)
            {
                foreach (var item in cells.Where(item => item.Row >= @newRow && item.Column == @newColumn).ToArray())
                {
                    if (oldRow < @newRow)
                        item.Row = item.Row + 1;
                }
            }

            var model = Cells.FirstOrDefault(item => item.Row == oldRow && item.Column == oldColumn);
            if (model == null)
                return;

            CellTemplateModel newModel = EnsureCellTemplateModel(@newRow, @newColumn);
            if (newModel == null)
                return;

            // The two models' positions are swapped. CellDataMoved carries a null data template to
            // show that the whole cell moved.
            model.Row = @newRow;
            model.Column = @newColumn;

            newModel.Row = oldRow;
            newModel.Column = oldColumn;

            OnCellDataMoved(oldRow, oldColumn, @newRow, @newColumn, null);
        }

        /// <summary>
        /// Moves one item between cells. The target is found or created before the item leaves the
        /// source, and an emptied source cell is removed. The moved item becomes the selection,
        /// then CellDataMoved is raised.
        /// </summary>
        public void MoveCellDataTemplate(int oldRow, int oldColumn, int newRow, int newColumn, CellDataTemplate dataTemplate)
        {
            if (oldRow == newRow && oldColumn == newColumn)
                return;

            var model = Cells.FirstOrDefault(item => item.Row == oldRow && item.Column == oldColumn);
            if (model == null)
                return;

            CellTemplateModel newModel = EnsureCellTemplateModel(newRow, newColumn);
            if (newModel == null)
                return;
           
            model.RemoveCellDataTemplate(dataTemplate);
            if (!model.HasChildren)
                cells.Remove(model);

            SelectedItem = newModel.AddCellDataTemplate(dataTemplate);
            OnCellDataMoved(oldRow, oldColumn, newRow, newColumn, dataTemplate);
        }

        /// <summary>
        /// Reorders an item inside its own cell. The event is raised with the same old and new
        /// position, and the item's template tells listeners what moved. Items with no Owner are
        /// ignored.
        /// </summary>
        public void ChangeCellDataTemplateModelIndex(CellDataTemplateModel model, int index)
        {
            if (model.Owner == null)
                return;

            model.Owner.ChangeIndex(model, index);
            OnCellDataMoved(model.Owner.Row, model.Owner.Column, model.Owner.Row, model.Owner.Column, model.DataTemplate);
        }

        /// <summary>
        /// Opens a gap at index by shifting every cell and configured column at or past it up by
        /// one: inserting at 2 moves columns 2 and 5 to 3 and 6. The Where results are turned into
        /// arrays first, so the filter sees the original indexes. Only ModelChanged is raised.
        /// </summary>
        public void InsertColumnAt(int index)
        {
            foreach (var item in cells.Where(item => item.Column >= index).ToArray())
            {
                item.Column += 1;
            }

            foreach (var item in configuredColumns.Where(item => item.Index >= index).ToArray())
            {
                item.Index += 1;
            }

            OnModelChanged();
        }

        /// <summary>
        /// The row version of InsertColumnAt: cell Rows and configured row slot Indexes at or past
        /// index go up by one.
        /// </summary>
        public void InsertRowAt(int index)
        {
            foreach (var item in cells.Where(item => item.Row >= index).ToArray())
            {
                item.Row += 1;
            }

            foreach (var item in configuredRows.Where(item => item.Index >= index).ToArray())
            {
                item.Index += 1;
            }

            OnModelChanged();
        }

        /// <summary>
        /// Find-or-create for a cell position. A created cell is added to both cells and
        /// template.Cells, so later lookups return the same model.
        /// </summary>
        private CellTemplateModel EnsureCellTemplateModel(int row, int column)
        {
            var cell = Cells.FirstOrDefault(item => item.Row == row && item.Column == column);
            if (cell == null)
            {
                cell = CreateCellTemplateModel(row, column);
                cells.Add(cell);
            }
            return cell;
        }

        private CellTemplateModel CreateCellTemplateModel(int row, int column)
        {
            var dataTemplate = new CellTemplate { Row = row, Column = column };
            // Union appends the new CellTemplate to a copy of the template's array, dropping
            // duplicates under the type's default equality, and the copy replaces the template's
            // array.
            template.Cells = (template.Cells ?? new CellTemplate[0]).Union(new CellTemplate[] { dataTemplate }).ToArray();

            return new CellTemplateModel(this, dataTemplate);
        }

        // events

        public event EventHandler<CellTemplateEventArgs> CellDataAdded;

        public event EventHandler<CellTemplateEventArgs> CellDataRemoved;

        public event EventHandler<CellTemplateEventArgs> CellDataMoved;

        public event EventHandler<CellTemplateEventArgs> CellSpanBehaviorChanged;

        public event EventHandler ModelChanged;

        /// <summary>
        /// Handlers are raised on the calling thread; each On* method does nothing when nothing is
        /// subscribed.
        /// </summary>
        internal void OnCellDataAdded(int row, int column, CellDataTemplate dataTemplate)
        {
            if (CellDataAdded != null)
                CellDataAdded(this, new CellTemplateEventArgs(row, column, dataTemplate));
        }

        internal void OnCellDataRemoved(int row, int column, CellDataTemplate dataTemplate)
        {
            if (CellDataRemoved != null)
                CellDataRemoved(this, new CellTemplateEventArgs(row, column, dataTemplate));
        }

        /// <summary>
        /// For whole-cell moves dataTemplate is null, and for reorders inside one cell the old and
        /// new positions are the same.
        /// </summary>
        internal void OnCellDataMoved(int oldRow, int oldColumn, int newRow, int newColumn, CellDataTemplate dataTemplate)
        {
            if (CellDataMoved != null)
                CellDataMoved(this, new CellTemplateEventArgs(oldRow, oldColumn, newRow, newColumn, dataTemplate));
        }

        /// <summary>
        /// Internal so cell models can report span behavior changes through this table model.
        /// </summary>
        internal void OnCellSpanBehaviorChanged(int row, int column, CellDataTemplate dataTemplate)
        {
            if (CellSpanBehaviorChanged != null)
                CellSpanBehaviorChanged(this, new CellTemplateEventArgs(row, column, dataTemplate));
        }

        /// <summary>
        /// Used only by the row and column inserts, which shift many positions at once instead of
        /// raising one event per cell.
        /// </summary>
        private void OnModelChanged()
        {
            if (ModelChanged != null)
                ModelChanged(this, EventArgs.Empty);
        }

        // INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// SelectedItem is the only caller here.
        /// </summary>
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
