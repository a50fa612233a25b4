/*
 * Keeps the report's column settings from the last preview and answers every header question (can
 * sort, can group, sort mode, sorted or grouped) by matching a grid column's field name against
 * them. Header menu choices and grid reorder and resize events become the Should... or Changed
 * events below. Until InitializeGrid runs, no column matches, so every column action does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.DataGrid;
using Welnotec.Controls.ReportDesigner;

namespace Welnotec.Designers.Reports.Controls
{
    /// <summary>
    /// The preview grid of the report designer. It shows the report's columns with the sorting and
    /// grouping the report defines; a change the user asks for in a column header (sort, group,
    /// rename, edit, delete, resize, reorder) is not applied here but raised as a Should... event,
    /// so the designer changes the report on the server and the grid is filled again.
    /// </summary>
    public class ReportDesignerDataGrid : ReportGridView
    {
        /// <summary>
        /// While this is empty, GetColumnInfo returns null for every column, so every check answers
        /// false and every action raises nothing.
        /// </summary>
        private ReportColumnInfo[] reportColumns = new ReportColumnInfo[0];

        /// <summary>
        /// The column events carry the column's ObjectContextID; ColumnResized carries its Id
        /// instead, and ShouldRenameColumn also carries the new title.
        /// </summary>
        public event Action<ReportDesignerDataGrid, string> ShouldDeleteColumn;
        public event Action<ReportDesignerDataGrid, string> ShouldEditColumn;
        /// <summary>
        /// Carries the whole new list of grouped field names, not only the one that changed.
        /// </summary>
        public event Action<ReportDesignerDataGrid, string[]> ShouldGroupColumns;
        public event Action<ReportDesignerDataGrid, string, string> ShouldRenameColumn;
        public event Action<ReportDesignerDataGrid, string> ShouldSelectColumn;
        public event Action<ReportDesignerDataGrid, string, SortOrder> ShouldSortColumn;
        public event Action<ReportDesignerDataGrid, string> ShouldSetPrimarySorting;
        public event Action<ReportDesignerDataGrid, string[]> ColumnsOrderChanged;
        public event Action<ReportDesignerDataGrid, string, double> ColumnResized;

        /// <summary>Fills the grid with a preview and keeps its columns' report settings.</summary>
        public new void InitializeGrid(ViewReportResultData viewData, string folderId = null)
        {
            // A null preview or one without columns leaves an empty array, not null, so the
            // lookups need no null check.
            this.reportColumns = (viewData == null ? null : viewData.Columns) ?? new ReportColumnInfo[0];
            base.InitializeGrid(viewData, folderId);
        }

        /// <summary>The fields the report is sorted by.</summary>
        public string[] SortByColumns
        {
            get
            {
                // Columns whose sorting is None or Unknown are left out; the names keep the
                // report's column order.
                return this.reportColumns
                    .Where(c => c.SortingOrder == SortOrder.Ascending || c.SortingOrder == SortOrder.Descending)
                    .Select(c => c.FieldName)
                    .ToArray();
            }
        }

        public bool CanSort(DataGridColumn column)
        {
            ReportColumnInfo info = this.GetColumnInfo(column);
            return info != null && info.AllowSort;
        }

        public override bool CanGroup(DataGridColumn column)
        {
            ReportColumnInfo info = this.GetColumnInfo(column);
            return info != null && info.AllowGroup;
        }

        /// <summary>The column's sort in the report; None when it is not sorted.</summary>
        public new SortOrder GetColumnSortMode(DataGridColumn column)
        {
            ReportColumnInfo info = this.GetColumnInfo(column);
            // A column with no report settings and one whose sorting is Unknown both come back as
            // None.
            if (info == null || info.SortingOrder == SortOrder.Unknown)
                return SortOrder.None;
            return info.SortingOrder;
        }

        public bool IsSortedByColumn(DataGridColumn column)
        {
            return this.SortByColumns.Contains(column.GetColumnFieldName());
        }

        public bool IsGroupedByColumn(DataGridColumn column)
        {
            return this.GroupByColumns.Contains(column.GetColumnFieldName());
        }

        public void GroupColumn(string fieldName)
        {
            // An empty name or a field that is already grouped raises nothing.
            if (string.IsNullOrEmpty(fieldName) || this.GroupByColumns.Contains(fieldName))
                return;
            // The new field goes last: grouped [Region] plus Product asks for [Region, Product].
            this.RaiseShouldGroupColumns(this.GroupByColumns.Concat(new[] { fieldName }).ToArray());
        }

        public void UngroupColumn(string fieldName)
        {
            if (!this.GroupByColumns.Contains(fieldName))
                return;
            // Every other grouped field keeps its place: [Region, Product] without Region asks for
            // [Product].
            this.RaiseShouldGroupColumns(this.GroupByColumns.Where(f => f != fieldName).ToArray());
        }

        public void SetColumnSorting(DataGridColumn column, SortOrder sortOrder)
        {
            ReportColumnInfo info = this.GetColumnInfo(column);
            if (info != null && this.ShouldSortColumn != null)
                this.ShouldSortColumn(this, info.ObjectContextID, sortOrder);
        }

        public void SetPrimarySorting(DataGridColumn column)
        {
            ReportColumnInfo info = this.GetColumnInfo(column);
            if (info != null && this.ShouldSetPrimarySorting != null)
                this.ShouldSetPrimarySorting(this, info.ObjectContextID);
        }

        public void SelectColumn(DataGridColumn column)
        {
            ReportColumnInfo info = this.GetColumnInfo(column);
            if (info != null && this.ShouldSelectColumn != null)
                this.ShouldSelectColumn(this, info.ObjectContextID);
        }

        /// <summary>Tells the designer the new width of a column, when it differs from the report's.</summary>
        public void ColumnSizeChanged(DataGridColumn column, double newWidth)
        {
            ReportColumnInfo info = this.GetColumnInfo(column);
            // A width equal to the report's stored one sends nothing.
            if (info != null && info.Width != newWidth && this.ColumnResized != null)
                this.ColumnResized(this, info.Id, newWidth);
        }

        public override void EditColumn(DataGridColumn column)
        {
            ReportColumnInfo info = this.GetColumnInfo(column);
            if (info != null && this.ShouldEditColumn != null)
                this.ShouldEditColumn(this, info.ObjectContextID);
        }

        public override void DeleteColumn(DataGridColumn column)
        {
            ReportColumnInfo info = this.GetColumnInfo(column);
            if (info != null && this.ShouldDeleteColumn != null)
                this.ShouldDeleteColumn(this, info.ObjectContextID);
        }

        /// <summary>Shows the actions of a column below its header.</summary>
        public void DisplayColumnMenu(DataGridColumnHeader columnHeader, DataGridColumn column)
        {
            ReportColumnInfo info = this.GetColumnInfo(column);
            if (info == null)
                return;

            var items = new List<ContextMenuItem>();
            // Edit, Rename and Delete appear for any column with report settings; the sort and
            // group entries depend on AllowSort and AllowGroup.
            items.Add(new ContextMenuItem("Edit", item => this.EditColumn(column)));
            items.Add(new ContextMenuItem("Rename", item => this.RenameColumn(info)));
            if (this.CanSort(column))
            {
                items.Add(new ContextMenuItem("Sort Ascending", item => this.SetColumnSorting(column, SortOrder.Ascending)));
                items.Add(new ContextMenuItem("Sort Descending", item => this.SetColumnSorting(column, SortOrder.Descending)));
                // Clear Sort sends SortOrder.None through ShouldSortColumn, and it is offered only
                // for a column that is sorted.
                if (this.IsSortedByColumn(column))
                    items.Add(new ContextMenuItem("Clear Sort", item => this.SetColumnSorting(column, SortOrder.None)));
            }
            if (this.CanGroup(column))
            {
                string fieldName = column.GetColumnFieldName();
                // Only one of Ungroup and Group By is offered, chosen by whether the field is
                // already in GroupByColumns.
                if (this.IsGroupedByColumn(column))
                    items.Add(new ContextMenuItem("Ungroup", item => this.UngroupColumn(fieldName)));
                else
                    items.Add(new ContextMenuItem("Group By", item => this.GroupColumn(fieldName)));
            }
            items.Add(new ContextMenuItem("Delete", item => this.DeleteColumn(column)));

            new ContextMenuView(items) { Highlighted = true, AutoHideMenu = true, AutoCloseMenu = true }.ShowAtBottom(columnHeader);
        }

        protected override void SubscribeToGridEvents(DataGrid grid)
        {
            base.SubscribeToGridEvents(grid);
            // The base call keeps the base class's subscriptions; this adds only the reorder
            // handler.
            grid.ColumnReordered += this.OnGridColumnReordered;
        }

        protected override void UnsubscribeFromGridEvents(DataGrid grid)
        {
            // Unhooks in the reverse order of SubscribeToGridEvents, so a grid that is let go no
            // longer raises ColumnsOrderChanged.
            grid.ColumnReordered -= this.OnGridColumnReordered;
            base.UnsubscribeFromGridEvents(grid);
        }

        private void OnGridColumnReordered(object sender, DataGridColumnEventArgs e)
        {
            if (this.ColumnsOrderChanged == null || this.Grid == null)
                return;
            // Reads all columns sorted by DisplayIndex, so listeners get the full new order rather
            // than just the moved column; columns with no field name are skipped.
            string[] fieldNames = this.Grid.Columns
                .OrderBy(c => c.DisplayIndex)
                .Select(c => c.GetColumnFieldName())
                .Where(f => !string.IsNullOrEmpty(f))
                .ToArray();
            this.ColumnsOrderChanged(this, fieldNames);
        }

        private void RenameColumn(ReportColumnInfo info)
        {
            // The dialog starts with the current title, and the rename is raised only when it
            // closes with DialogResult true.
            var dialog = new RenameColumnControl { ColumnTitle = info.Title };
            dialog.Closed += (s, a) =>
            {
                if ((dialog.DialogResult ?? false) && this.ShouldRenameColumn != null)
                    this.ShouldRenameColumn(this, info.ObjectContextID, dialog.ColumnTitle);
            };
            dialog.Show();
        }

        private void RaiseShouldGroupColumns(string[] columns)
        {
            if (this.ShouldGroupColumns != null)
                this.ShouldGroupColumns(this, columns);
        }

        private ReportColumnInfo GetColumnInfo(DataGridColumn column)
        {
            string fieldName = column.GetColumnFieldName();
            // Takes the first report column with the same FieldName; a grid column with no field
            // name never matches.
            return string.IsNullOrEmpty(fieldName) ? null : this.reportColumns.FirstOrDefault(c => c.FieldName == fieldName);
        }
    }
}
