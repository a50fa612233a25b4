/*
 * Keeps a sparse grid of report table cells, each found by its row and column and holding an array
 * of cell data templates, and lets a designer query and edit that grid. The grid lives in a
 * TableTemplate whose Cells array is rebuilt on every edit. AddCellDataTemplate creates a cell on
 * demand, RemoveCellDataTemplate drops cells left with no items, and each then raises its own
 * event. A separate TableTemplateModel, attached through Model, receives the Add*CellTemplate,
 * Remove and SelectCell calls, so the Add*CellTemplate calls and SelectCell need Model set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.Utilities;
using Welnotec.Components;

namespace Welnotec.Designers.Reports.Templates
{
    public class TableTemplateController
    {
        /// <summary>
        /// Can be null until Model is assigned; only Remove guards against that.
        /// </summary>
        private TableTemplateModel model;
    
        private void model_CellDataRemoved(object sender, CellTemplateEventArgs e)
        {

        }

        private void model_CellDataMoved(object sender, CellTemplateEventArgs e)
        {
        }

        private void model_CellDataAdded(object sender, CellTemplateEventArgs e)
        {

        }

        public TableTemplateModel Model
        {
            get { return model; }
            // Detaches the handlers from the previous model before switching, so a replaced model
            // no longer calls into this controller; assigning null just detaches.
            set
            {
                if (model != null)
                {
                    model.CellDataAdded -= model_CellDataAdded;
                    model.CellDataMoved -= model_CellDataMoved;
                    model.CellDataRemoved -= model_CellDataRemoved;
                }
                model = value;
                if (model != null)
                {
                    model.CellDataAdded += model_CellDataAdded;
                    model.CellDataMoved += model_CellDataMoved;
                    model.CellDataRemoved += model_CellDataRemoved;
                }
            }
        }

        public void Remove(CellDataTemplateModel dataTemplateModel)
        {
            // Does nothing while no model is attached.
            if (model != null)
                model.RemoveCellDataTemplateModel(dataTemplateModel);
        }

        #region Constructor

        /// <summary>
        /// Goes through the property setter so that Cells starts as an empty array rather than
        /// null.
        /// </summary>
        public TableTemplateController()
        {
            TableTemplate = new TableTemplate();
        }

        #endregion

        #region CellDataAdded Event

        private EventHandler<CellTemplateEventArgs> cellDataAdded;

        /// <summary>
        /// Subscriptions are combined lock-free. Each pass reads the current delegate, builds the
        /// new chain, and stores it only if no other thread changed the field meanwhile, so
        /// concurrent subscribers are not lost.
        /// </summary>
        public event EventHandler<CellTemplateEventArgs> CellDataAdded
        {
            add
            {
                EventHandler<CellTemplateEventArgs> original;
                // This local shadows the field, which is why the field is reached through this.
                EventHandler<CellTemplateEventArgs> cellDataAdded = this.cellDataAdded;
                do
                {
                    original = cellDataAdded;
                    EventHandler<CellTemplateEventArgs> combined =
                        (EventHandler<CellTemplateEventArgs>) Delegate.Combine(original, value);
                    // CompareExchange returns the field's value before the call. If that differs
                    // from original, another thread won the race and the loop retries from the
                    // value just returned.
                    cellDataAdded =
                        System.Threading.Interlocked.CompareExchange(ref this.cellDataAdded, combined,
                                                                     original);
                } while (cellDataAdded != original);
            }
            remove
            {
                EventHandler<CellTemplateEventArgs> original;
                EventHandler<CellTemplateEventArgs> cellDataAdded = this.cellDataAdded;
                do
                {
                    original = cellDataAdded;
                    EventHandler<CellTemplateEventArgs> remaining =
                        (EventHandler<CellTemplateEventArgs>) Delegate.Remove(original, value);
                    cellDataAdded =
                        System.Threading.Interlocked.CompareExchange(ref this.cellDataAdded, remaining,
                                                                     original);
                } while (cellDataAdded != original);
            }
        }

        #endregion

        #region CellDataRemoved Event

        private EventHandler<CellTemplateEventArgs> cellDataRemoved;

        /// <summary>
        /// Same compare-and-retry pattern as CellDataAdded, applied to the removal handlers.
        /// </summary>
        public event EventHandler<CellTemplateEventArgs> CellDataRemoved
        {
            add
            {
                EventHandler<CellTemplateEventArgs> original;
                EventHandler<CellTemplateEventArgs> cellDataRemoved = this.cellDataRemoved;
                do
                {
                    original = cellDataRemoved;
                    EventHandler<CellTemplateEventArgs> combined =
                        (EventHandler<CellTemplateEventArgs>) Delegate.Combine(original, value);
                    cellDataRemoved =
                        System.Threading.Interlocked.CompareExchange(ref this.cellDataRemoved, combined,
                                                                     original);
                } while (cellDataRemoved != original);
			}
            remove
            {
                EventHandler<CellTemplateEventArgs> original;
                EventHandler<CellTemplateEventArgs> cellDataRemoved = this.cellDataRemoved;
                do
                {
                    original = cellDataRemoved;
                    EventHandler<CellTemplateEventArgs> remaining =
                        (EventHandler<CellTemplateEventArgs>) Delegate.Remove(original, value);
                    cellDataRemoved =
                        System.Threading.Interlocked.CompareExchange(ref this.cellDataRemoved, remaining,
                                                                     original);
                } while (cellDataRemoved != original);
            }
        }

        #endregion

        #region TableTemplate Property

        private TableTemplate tableTemplate;

        public TableTemplate TableTemplate
        {
            get { return tableTemplate; }
            set
            {
                // Null is replaced by a fresh template and a null Cells by an empty array, so the
                // count and edit methods can read Cells.Length and query Cells without null
                // checks.
                tableTemplate = value ?? new TableTemplate();
                if (tableTemplate.Cells == null) tableTemplate.Cells = new CellTemplate[0];
            }
        }

        #endregion

        #region GetCells()

        /// <summary>
        /// Returns an empty array, never null, when no cell sits at the position or that cell has
        /// no Items.
        /// </summary>
        public IEnumerable<CellDataTemplate> GetCells(int rowIndex, int columnIndex)
        {
            var cell = (tableTemplate.Cells ?? new CellTemplate[0]).FirstOrDefault(
                item => item.Row == rowIndex && item.Column == columnIndex);
            return cell?.Items ?? new CellDataTemplate[0];
        }

        #endregion

        #region GetRowCount()

        public int GetRowCount()
        {
            var rowCount = 0;
            if (tableTemplate.Cells.Length > 0)
            {
                // Counts are derived from the highest index, not from how many cells exist. For
                // example, cells only at rows 0 and 3 give 3 + 1 = 4 rows, with rows 1 and 2
                // empty.
                rowCount = tableTemplate.Cells.Max((CellTemplate cell) => cell.Row) + 1;
            }
            return rowCount;
        }

        #endregion

        #region GetColumnCount()

        public int GetColumnCount()
        {
            var colCount = 0;
            if (tableTemplate.Cells.Length > 0)
            {
                // Same rule as GetRowCount: cells only at columns 2 and 5 give 6 columns.
                colCount = tableTemplate.Cells.Max((CellTemplate cell) => cell.Column) + 1;
            }
            return colCount;
        }

        #endregion

        #region SelectCell()

        public void SelectCell(CellTemplateBaseModel cellModel)
        {
            // A null selection is ignored, so the current SelectedItem stays unchanged.
            if (cellModel != null) model.SelectedItem = cellModel;
        }

        #endregion

        #region AddTextCellTemplate

        public void AddTextCellTemplate(int row, int column)
        {
            // This and the other Add*CellTemplate methods pass straight to the model. They do not
            // touch tableTemplate and raise no CellDataAdded event from this controller.
            model.AddTextCellTemplate(row, column);
        }

        #endregion

        #region AddFieldCellTemplate

        public void AddFieldCellTemplate(int row, int column)
        {
            model.AddFieldCellTemplate(row, column);
        }

        #endregion

        #region AddImageCellTemplate

        public void AddImageCellTemplate(int row, int column)
        {
            model.AddImageCellTemplate(row, column);
        }

        #endregion

        #region AddSpacerCellTemplate

        public void AddSpacerCellTemplate(int row, int column)
        {
            model.AddSpacerCellTemplate(row, column);
        }

        #endregion

        #region AddCellDataTemplate()

        public void AddCellDataTemplate(int row, int column, CellDataTemplate dataTemplate)
        {
            // Cells is not null here because the TableTemplate setter guarantees at least an empty
            // array.
            var cell = tableTemplate.Cells.FirstOrDefault(item => item.Row == row && item.Column == column);
            if (cell == null)
            {
                cell = new CellTemplate
                {
                    Row = row,
                    Column = column
                };
                // A missing cell is created and appended by building a new array, so callers
                // holding the old Cells array do not see the addition.
                tableTemplate.Cells = (tableTemplate.Cells ?? new CellTemplate[0]).Union(new[] {cell}).ToArray();
            }

            // Union has set semantics, so adding a template that equals one already present leaves
            // a single entry.
            cell.Items = (cell.Items ?? new CellDataTemplate[0]).Union(new[] {dataTemplate}).ToArray();

            // The event is raised after both the cell and its items are updated, so handlers see
            // the new state.
            OnCellDataAdded(row, column, dataTemplate);
        }

        #endregion

        #region RemoveCellDataTemplate()

        public void RemoveCellDataTemplate(int row, int column, CellDataTemplate dataTemplate)
        {
            var cell = tableTemplate.Cells.FirstOrDefault(item => item.Row == row && item.Column == column);
            if (cell == null)
                return;

            // Except also collapses any duplicate items in the result, and removing a template
            // that is absent leaves the other items in place.
            cell.Items = (cell.Items ?? new CellDataTemplate[0]).Except(new[] {dataTemplate}).ToArray();

            // This drops every cell whose Items is empty, not only the one just edited, which
            // keeps the row and column counts from stretching over empty cells.
            tableTemplate.Cells = tableTemplate.Cells.Except(tableTemplate.Cells.Where(
                item => item.Items.IsEmpty())).ToArray();

            // The event is raised even when the template was not in the cell, as long as the cell
            // existed.
            OnCellDataRemoved(row, column, dataTemplate);
        }

        #endregion

        /// <summary>
        /// Handlers run synchronously on the calling thread, with the controller as sender.
        /// </summary>
        private void OnCellDataAdded(int row, int column, CellDataTemplate dataTemplate)
        {
            if (cellDataAdded != null)
                cellDataAdded(this, new CellTemplateEventArgs(row, column, dataTemplate));
        }

        private void OnCellDataRemoved(int row, int column, CellDataTemplate dataTemplate)
        {
            if (cellDataRemoved != null)
                cellDataRemoved(this, new CellTemplateEventArgs(row, column, dataTemplate));
        }
    }
}
