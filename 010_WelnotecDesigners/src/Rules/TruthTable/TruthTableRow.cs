using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using Welnotec.Designers.Rules.Containers;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.TruthTable
{
	/// <summary>
	/// The controls of one truth table row in the table's grid: a cell per column and, when the
	/// table shows results, the row result in the column after the last condition.
	/// </summary>
	public sealed class TruthTableRow
	{
		private readonly Grid grid;
		private readonly int gridRow;
		private readonly TruthTableModel model;
		private readonly bool hasResult;
		private readonly RuleBuilderItemText resultLabel;
		private AllGroupModel row;

		/// <param name="gridRow">Grid row of this table row; row 0 holds the headers.</param>
		/// <param name="hasResult">Whether the row result column is shown.</param>
		public TruthTableRow(Grid grid, int gridRow, TruthTableModel model, AllGroupModel row, bool hasResult)
		{
			if (grid == null) throw new ArgumentNullException("grid");
			if (model == null) throw new ArgumentNullException("model");
			this.grid = grid;
			this.gridRow = gridRow;
			this.model = model;
			this.hasResult = hasResult;

			if (this.hasResult)
			{
				this.resultLabel = new RuleBuilderItemText { Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
				this.resultLabel.Click += this.OnResultLabelClick;
				Grid.SetRow(this.resultLabel, this.gridRow);
				this.grid.Children.Add(this.resultLabel);
			}
			this.ReInitialize(row);
		}

		private int RowIndex
		{
			get { return this.gridRow - 1; }
		}

		private TruthTableCell[] Cells
		{
			get { return this.grid.Children.OfType<TruthTableCell>().Where(c => Grid.GetRow(c) == this.gridRow).ToArray(); }
		}

		/// <summary>
		/// Binds the row to a model row: adds the cells of new columns, makes every cell read its
		/// step again and moves the result to the last column.
		/// </summary>
		public void ReInitialize(AllGroupModel row)
		{
			if (this.row != row)
			{
				if (this.row != null)
					this.row.PropertyChanged -= this.OnRowPropertyChanged;
				this.row = row;
				if (this.row != null)
					this.row.PropertyChanged += this.OnRowPropertyChanged;
			}

			TruthTableRule[] columns = this.model.Columns;
			TruthTableCell[] cells = this.Cells;
			for (int i = 0; i < columns.Length; i++)
			{
				TruthTableCell cell = cells.FirstOrDefault(c => Grid.GetColumn(c) == i);
				if (cell == null)
				{
					cell = new TruthTableCell(columns[i], this.RowIndex);
					Grid.SetRow(cell, this.gridRow);
					Grid.SetColumn(cell, i);
					this.grid.Children.Add(cell);
				}
				else
					cell.ReInitialize();
			}

			if (this.resultLabel != null)
			{
				Grid.SetColumn(this.resultLabel, columns.Length);
				if (!this.grid.Children.Contains(this.resultLabel))
					this.grid.Children.Add(this.resultLabel);
			}
			this.RefreshDebugTimeValue();
		}

		/// <summary>
		/// Shows the row result (the first cell's result info) and, in a debug run, whether the
		/// row held.
		/// </summary>
		public void RefreshDebugTimeValue()
		{
			if (this.resultLabel == null)
				return;
			RuleStepModel first = this.model.GetStep(this.RowIndex, 0);
			this.resultLabel.Text = first == null || string.IsNullOrWhiteSpace(first.OverrideValueInfo) ? "[n/a]" : first.OverrideValueInfo;

			if (this.model.IsInDebugMode && this.row != null)
			{
				if (this.row.DebugSuccess)
					ThemeManager.SetStyleKey(this.resultLabel, "TruthTable_Debug_Pass");
				else if (this.row.DebugFailure)
					ThemeManager.SetStyleKey(this.resultLabel, "TruthTable_Debug_Fail");
				else
					ThemeManager.SetStyleKey(this.resultLabel, "TruthTable_Debug_Normal");
			}
		}

		/// <summary>
		/// Removes the row's controls from the grid.
		/// </summary>
		public void Clear()
		{
			if (this.row != null)
				this.row.PropertyChanged -= this.OnRowPropertyChanged;
			foreach (TruthTableCell cell in this.Cells)
				this.grid.Children.Remove(cell);
			if (this.resultLabel != null)
			{
				this.resultLabel.Click -= this.OnResultLabelClick;
				this.grid.Children.Remove(this.resultLabel);
			}
		}

		private void OnRowPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!string.IsNullOrWhiteSpace(e.PropertyName) && e.PropertyName.StartsWith("Debug"))
				this.RefreshDebugTimeValue();
		}

		/// <summary>
		/// The row result is edited through the first cell's step; the designer's property editor
		/// shows the row's own edit context meanwhile.
		/// </summary>
		private void OnResultLabelClick(RuleBuilderItemText source)
		{
			RuleDesigner designer = this.grid.GetProvidedStuff<RuleDesigner>();
			if (designer != null && this.row != null)
				designer.SetContextBuilder(new TruthTableRowContextBuilder(this.model.RuleSessionId, this.row.Id));
			TruthTableCell first = this.Cells.FirstOrDefault(c => Grid.GetColumn(c) == 0);
			if (first != null && first.Step != null)
				first.OnLabelClick(source, true);
		}
	}
}
