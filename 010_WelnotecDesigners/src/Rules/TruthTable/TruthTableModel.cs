using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NorbeTix.UI;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.TruthTable
{
	/// <summary>
	/// A truth table over a rule's model: the rule's root "all" group holds one "any" group whose
	/// "all" groups are the rows; the rule steps of a row are its cells, one per column
	/// (condition). Follows the model's add and remove events and tells the table view what
	/// changed; edits go to the rule edit service, whose notifications change the model.
	/// </summary>
	public sealed class TruthTableModel
	{
		private readonly AllGroupModel root;
		private AnyGroupModel anyGroup;
		private readonly List<TruthTableRule> columns = new List<TruthTableRule>();
		private readonly List<AllGroupModel> watchedRows = new List<AllGroupModel>();
		private readonly List<RuleStepModel> watchedSteps = new List<RuleStepModel>();
		private string[] rowOrder = null;
		/// <summary>
		/// Columns asked for while no row existed yet; the first row gets that many cells.
		/// </summary>
		private int pendingColumns = 0;

		public event Action<TruthTableModel, TruthTableRule, int> ColumnAdded;
		public event Action<TruthTableModel, TruthTableRule, int> ColumnRemoved;
		public event Action<TruthTableModel, AllGroupModel> RowAdded;
		public event Action<TruthTableModel, AllGroupModel> RowRemoved;
		public event Action<TruthTableModel> ReinitializeCells;
		public event Action<TruthTableModel> RebuildGrid;

		public TruthTableModel(AllGroupModel root)
		{
			if (root == null) throw new ArgumentNullException("root");
			this.root = root;
			this.root.ItemAdded += this.OnRootItemAdded;
			this.root.ItemRemoved += this.OnRootItemRemoved;
			this.SetAnyGroup(this.root.Children.OfType<AnyGroupModel>().FirstOrDefault());
			this.SyncColumns();
		}

		public string RuleSessionId
		{
			get { return this.root.RuleSessionId; }
		}

		public bool IsInDebugMode
		{
			get { return this.root.IsInDebugMode; }
		}

		/// <summary>
		/// The rows in the order last given by the server (UpdateRowOrder); rows not named there
		/// follow in model order.
		/// </summary>
		public AllGroupModel[] Rows
		{
			get
			{
				if (this.anyGroup == null)
					return new AllGroupModel[0];
				AllGroupModel[] rows = (this.anyGroup.Children ?? new IRuleItem[0]).OfType<AllGroupModel>().ToArray();
				if (this.rowOrder == null)
					return rows;
				List<string> order = this.rowOrder.ToList();
				return rows
					.Select((r, i) => new { Row = r, Index = order.IndexOf(r.Id) < 0 ? order.Count + i : order.IndexOf(r.Id) })
					.OrderBy(x => x.Index)
					.Select(x => x.Row)
					.ToArray();
			}
		}

		public TruthTableRule[] Columns
		{
			get { return this.columns.ToArray(); }
		}

		/// <summary>
		/// The step of the given row in the given column, or null when the row has no such cell.
		/// </summary>
		internal RuleStepModel GetStep(int rowIndex, int columnIndex)
		{
			AllGroupModel[] rows = this.Rows;
			if (rowIndex < 0 || rowIndex >= rows.Length)
				return null;
			RuleStepModel[] steps = (rows[rowIndex].Children ?? new IRuleItem[0]).OfType<RuleStepModel>().ToArray();
			return columnIndex >= 0 && columnIndex < steps.Length ? steps[columnIndex] : null;
		}

		/// <summary>
		/// Adds a condition: one more cell in every row. With no row yet, a row is added first and
		/// gets the cell when it arrives.
		/// </summary>
		public void AddCondition()
		{
			AllGroupModel[] rows = this.Rows;
			if (rows.Length == 0)
			{
				this.pendingColumns = Math.Max(this.pendingColumns, this.columns.Count) + 1;
				this.AddRow();
				return;
			}
			string[] rowIds = rows.Select(r => r.Id).ToArray();
			RuleServiceHelper.ExecuteOnRuleEditService(client =>
			{
				foreach (string rowId in rowIds)
					client.AddStep(SilverServices.Context, this.RuleSessionId, rowId);
			}, "Error adding condition.", "Error adding a condition to the truth table rows.");
		}

		/// <summary>
		/// Adds a row; the first row also creates the "any" group that holds the rows.
		/// </summary>
		public void AddRow()
		{
			AnyGroupModel any = this.anyGroup;
			string rootId = this.root.Id;
			RuleServiceHelper.ExecuteOnRuleEditService(client =>
			{
				if (any == null)
					client.AddAnyGroupStep(SilverServices.Context, this.RuleSessionId, rootId);
				else
					client.AddAllGroupStep(SilverServices.Context, this.RuleSessionId, any.Id);
			}, "Error adding row.", "Error adding a row to the truth table.");
		}

		/// <summary>
		/// Removes the cells of one column from every row.
		/// </summary>
		internal void RemoveColumn(int columnIndex)
		{
			string[] stepIds = this.Rows
				.Select(r => (r.Children ?? new IRuleItem[0]).OfType<RuleStepModel>().ElementAtOrDefault(columnIndex))
				.Where(s => s != null)
				.Select(s => s.Id)
				.ToArray();
			if (stepIds.Length == 0)
				return;
			RuleServiceHelper.ExecuteOnRuleEditService(client =>
			{
				foreach (string stepId in stepIds)
					client.RemoveStep(SilverServices.Context, this.RuleSessionId, stepId);
			}, "Error deleting condition.", "Error deleting a condition from the truth table rows.");
		}

		/// <summary>
		/// The server's order of the rows (by row id); the grid is built again in that order.
		/// </summary>
		public void UpdateRowOrder(string[] rowIds)
		{
			this.rowOrder = rowIds;
			if (this.RebuildGrid != null)
				this.RebuildGrid(this);
		}

		private void SetAnyGroup(AnyGroupModel group)
		{
			if (this.anyGroup == group)
				return;
			if (this.anyGroup != null)
			{
				this.anyGroup.ItemAdded -= this.OnAnyItemAdded;
				this.anyGroup.ItemRemoved -= this.OnAnyItemRemoved;
				foreach (AllGroupModel row in this.watchedRows.ToArray())
					this.UnwatchRow(row);
			}
			this.anyGroup = group;
			if (this.anyGroup != null)
			{
				this.anyGroup.ItemAdded += this.OnAnyItemAdded;
				this.anyGroup.ItemRemoved += this.OnAnyItemRemoved;
				foreach (AllGroupModel row in (this.anyGroup.Children ?? new IRuleItem[0]).OfType<AllGroupModel>())
					this.WatchRow(row);
			}
		}

		private void WatchRow(AllGroupModel row)
		{
			if (this.watchedRows.Contains(row))
				return;
			this.watchedRows.Add(row);
			row.ItemAdded += this.OnRowItemAdded;
			row.ItemRemoved += this.OnRowItemRemoved;
			foreach (RuleStepModel step in (row.Children ?? new IRuleItem[0]).OfType<RuleStepModel>())
				this.WatchStep(step);
		}

		private void UnwatchRow(AllGroupModel row)
		{
			this.watchedRows.Remove(row);
			row.ItemAdded -= this.OnRowItemAdded;
			row.ItemRemoved -= this.OnRowItemRemoved;
			foreach (RuleStepModel step in (row.Children ?? new IRuleItem[0]).OfType<RuleStepModel>())
				this.UnwatchStep(step);
		}

		private void WatchStep(RuleStepModel step)
		{
			if (this.watchedSteps.Contains(step))
				return;
			this.watchedSteps.Add(step);
			step.PropertyChanged += this.OnStepPropertyChanged;
		}

		private void UnwatchStep(RuleStepModel step)
		{
			this.watchedSteps.Remove(step);
			step.PropertyChanged -= this.OnStepPropertyChanged;
		}

		private void OnRootItemAdded(IRuleCollection group, IRuleItem item)
		{
			if (!(item is AnyGroupModel))
				return;
			this.SetAnyGroup((AnyGroupModel)item);
			// A new "any" group without rows gets its first row.
			if (this.Rows.Length == 0)
				this.AddRow();
			this.SyncColumns();
			if (this.RebuildGrid != null)
				this.RebuildGrid(this);
		}

		private void OnRootItemRemoved(IRuleCollection group, IRuleItem item)
		{
			if (item != this.anyGroup)
				return;
			this.SetAnyGroup(null);
			this.SyncColumns();
			if (this.RebuildGrid != null)
				this.RebuildGrid(this);
		}

		private void OnAnyItemAdded(IRuleCollection group, IRuleItem item)
		{
			AllGroupModel row = item as AllGroupModel;
			if (row == null)
				return;
			this.WatchRow(row);

			// A new row gets as many cells as the table has columns.
			int wanted = Math.Max(this.columns.Count, this.pendingColumns);
			int missing = wanted - (row.Children ?? new IRuleItem[0]).OfType<RuleStepModel>().Count();
			this.pendingColumns = 0;
			if (missing > 0)
			{
				string rowId = row.Id;
				RuleServiceHelper.ExecuteOnRuleEditService(client =>
				{
					for (int i = 0; i < missing; i++)
						client.AddStep(SilverServices.Context, this.RuleSessionId, rowId);
				}, "Error adding row.", "Error adding the conditions of a new truth table row.");
			}

			if (this.RowAdded != null)
				this.RowAdded(this, row);
			this.SyncColumns();
		}

		private void OnAnyItemRemoved(IRuleCollection group, IRuleItem item)
		{
			AllGroupModel row = item as AllGroupModel;
			if (row == null)
				return;
			this.UnwatchRow(row);
			if (this.RowRemoved != null)
				this.RowRemoved(this, row);
			this.SyncColumns();
		}

		private void OnRowItemAdded(IRuleCollection group, IRuleItem item)
		{
			if (item is RuleStepModel)
				this.WatchStep((RuleStepModel)item);
			this.SyncColumns();
		}

		private void OnRowItemRemoved(IRuleCollection group, IRuleItem item)
		{
			if (item is RuleStepModel)
				this.UnwatchStep((RuleStepModel)item);
			this.SyncColumns();
		}

		private void OnStepPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Headers read their labels from the first row's steps.
			foreach (TruthTableRule rule in this.columns)
				rule.OnStepChanged();
		}

		/// <summary>
		/// Makes the column count follow the widest row. Column objects stand for positions: a
		/// removed condition drops the last column object and the cells read their steps again,
		/// so the remaining columns are renumbered by position.
		/// </summary>
		private void SyncColumns()
		{
			AllGroupModel[] rows = this.Rows;
			int count = rows.Length == 0 ? 0 : rows.Max(r => (r.Children ?? new IRuleItem[0]).OfType<RuleStepModel>().Count());

			while (this.columns.Count > count)
			{
				int index = this.columns.Count - 1;
				TruthTableRule rule = this.columns[index];
				this.columns.RemoveAt(index);
				if (this.ColumnRemoved != null)
					this.ColumnRemoved(this, rule, index);
			}
			while (this.columns.Count < count)
			{
				TruthTableRule rule = new TruthTableRule(this, this.columns.Count);
				this.columns.Add(rule);
				if (this.ColumnAdded != null)
					this.ColumnAdded(this, rule, rule.ColumnIndex);
			}

			foreach (TruthTableRule rule in this.columns)
				rule.OnStepChanged();
			if (this.ReinitializeCells != null)
				this.ReinitializeCells(this);
		}
	}

	/// <summary>
	/// One column (condition) of a truth table. Its anchor and verb are those of the first row's
	/// cell; setting them applies to the cells of every row.
	/// </summary>
	public sealed class TruthTableRule : INotifyPropertyChanged
	{
		internal TruthTableRule(TruthTableModel model, int columnIndex)
		{
			this.Model = model;
			this.ColumnIndex = columnIndex;
		}

		public TruthTableModel Model { get; private set; }

		public int ColumnIndex { get; private set; }

		/// <summary>
		/// The first row's cell of this column, or null when there is no row.
		/// </summary>
		public RuleStepModel FirstStep
		{
			get { return this.Model.GetStep(0, this.ColumnIndex); }
		}

		public string LeftLabel
		{
			get { return this.FirstStep == null ? null : this.FirstStep.AnchorInfo; }
		}

		public string RightLabel
		{
			get { return this.FirstStep == null ? null : this.FirstStep.VerbInfo; }
		}

		/// <summary>
		/// Deletes this condition from every row.
		/// </summary>
		public void Delete()
		{
			this.Model.RemoveColumn(this.ColumnIndex);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		internal void OnStepChanged()
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs("LeftLabel"));
				this.PropertyChanged(this, new PropertyChangedEventArgs("RightLabel"));
			}
		}
	}
}
