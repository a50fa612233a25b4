using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Controls.PropertyGrid;
using SilverDispatcher = DecisionsFramework.SL.SilverDispatcher;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using Welnotec.Designers.Rules.Models;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Contexts;
using Welnotec.Designers.Rules.Containers;
using Welnotec.Designers.Rules;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Flow.Service;
using System.Collections.Generic;

namespace Welnotec.Designers.Rules.TruthTable
{
	public partial class TruthTableCell : ContentControl
	{
		public TruthTableRule Rule { get; private set; }
		public RuleStepModel Step { get; private set; }
		private int rowIndex;
		public TruthTableCell(TruthTableRule rule, int rowIndex) : base()
		{
			if (rule == null) throw new ArgumentNullException("rule");
			this.Rule = rule;
			this.rowIndex = rowIndex;
			this.InitializeComponent();

			this.ReInitialize();
		}

		internal void ReInitialize()
		{
			RuleStepModel step = null;
			try
			{
				// The step is picked by the rule's column index among the row's step children
				// only, so non-step children in the row do not shift the position.
				step = this.Rule.Model.Rows[this.rowIndex].Children.OfType<RuleStepModel>().ToArray()[this.Rule.ColumnIndex];
			}
			catch (IndexOutOfRangeException /* new row being set up */)
			{
				// No value. This is a new row. Column is not set up yet, or row is incomplete while renumbering columns.
				if (this.Step != null) this.Step.PropertyChanged -= this.OnStepPropertyChanged;
				this.Step = null;
				this.Visibility = Visibility.Collapsed; // Hide cells while in transition for newly added columns
				return;
			}
			catch (Exception)
			{
				// The only place this should throw is accessing the step row, column, and in the step having
				//	the right type.
				if (this.Step != null) this.Step.PropertyChanged -= this.OnStepPropertyChanged;
				this.Step = null;
				this.lbl.Text = "[error]";
				return;
			}

			// Returning here also skips re-adding the click handler, which would otherwise fire
			// the popup once per ReInitialize call.
			if (step == this.Step) return; // This does happen
			if (this.Step != null) this.Step.PropertyChanged -= this.OnStepPropertyChanged;
			this.Step = step;
			this.Visibility = Visibility.Visible; // shown again once its step has arrived
			if (this.Step != null) this.Step.PropertyChanged += this.OnStepPropertyChanged;

			this.UpdateLabel();
			this.lbl.Click -= this.OnLabelClick; // a cell that is initialized again keeps one handler
			this.lbl.Click += this.OnLabelClick;
			// The bottom separator line is drawn on every row except the last one.
			this.border.Visibility = this.rowIndex < this.Rule.Model.Rows.Length - 1 ? Visibility.Visible : Visibility.Collapsed;
		}
		private void OnStepPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.UpdateLabel();
		}
		private void OnLabelClick(RuleBuilderItemText source)
		{
			this.OnLabelClick(source, false);
		}

		internal void OnLabelClick(RuleBuilderItemText source, bool editRowResult)
		{
			TruthTableContainer container = this.GetProvidedStuff<TruthTableContainer>();
			if (container == null || this.Step == null)
				return;

			ContextEditor view = new ContextEditor()
			{
				ShowOkCancelButtons = false,
				DisplayObjectEditors = false,
			};

			// When editRowResult is true the popup edits the row result rather than the condition
			// step, and the ignore button is not offered.
			view.SetContextBuilder(new RuleStepContextBuilder(Rule.Model.RuleSessionId, Step.Id, editRowResult, null));

			container.ShowPopup(view, source, this.OnLabelPopupClosed, !editRowResult);
		}

		private void OnLabelPopupClosed(UIElement view, bool ignoreClicked)
		{
			// Apply only if it is actually "stuck"
			if(view is ContextEditor)
			{
				// Set the focus in the hopes that it will not be called twice
				if (Application.Current.RootVisual is Control)
					((Control)Application.Current.RootVisual).Focus();

				// Once the Popup layer is closed, save off any settings
				IContextProvider context = ((ContextEditor)view).Context;
				if (context != null)
					context.EditComplete(EditCompleteType.Saved); // No error message to be had, error will be displayed in model as invalid anyway
			}
			// Separated out here, if ignoring before this point, it would have saved off some kind of value in it instead of ignoring it
			if (ignoreClicked)
				this.IgnoreRuleStep();
		}

		private void IgnoreRuleStep()
		{
			// The service call must not run on the UI thread, so the method re-enters itself from
			// the pool and the second pass does the work.
			if (SilverDispatcher.IsOnUIThread)
			{
				RemoteContextProvider.ExecuteInPool(this.IgnoreRuleStep);
				return;
			}

			RuleEditServiceClient client = new RuleEditServiceClient();
			client.SetTruthTableStepDisabled(SilverServices.Context, this.Step.RuleSessionId, this.Step.Id, true);
			// Pulls pending client events right away so the ignored state reaches the step and the
			// label updates through PropertyChanged.
			ClientEventsHandler.GetNow();
		}

		private void UpdateLabel()
		{
			// Ignored wins over any value, and an empty or whitespace value shows as "[n/a]".
			if (this.Step.DisplayData != null && this.Step.DisplayData.IsIgnored)
				this.lbl.Text = "[ignored]";
			else
				this.lbl.Text = string.IsNullOrWhiteSpace(this.Step.ValueInfo) ? "[n/a]" : this.Step.ValueInfo;

			// Outside debug mode the label style is left as it was.
			if (this.Step.IsInDebugMode)
			{
				if (this.Step.DisplayData != null && this.Step.DisplayData.IsIgnored)
					ThemeManager.SetStyleKey(this.lbl, "TruthTable_Debug_Normal");
				else if (this.Step.DebugSuccess)
					ThemeManager.SetStyleKey(this.lbl, "TruthTable_Debug_Pass");
				else if (this.Step.DebugFailure)
					ThemeManager.SetStyleKey(this.lbl, "TruthTable_Debug_Fail");
				else
					ThemeManager.SetStyleKey(this.lbl, "TruthTable_Debug_Normal");
			}
		}
	}

	public partial class TruthTableContainer : ContentControl
	{
		private TruthTableModel model;
		private TruthTableRow[] rows = null;

		public TruthTableContainer()
		{
			this.InitializeComponent();
		}

		public TruthTableContainer(AllGroupModel rootModel) : this()
		{
			this.model = new TruthTableModel(rootModel);
			// Any structural change in the model rebuilds the grid layout; row removal and full
			// rebuilds clear it first so stale cells do not keep old row positions.
			this.model.ColumnAdded += (m, r, i) => this.RefreshGrid();
			this.model.ColumnRemoved += (m, r, i) => this.RefreshGrid();
			this.model.RowAdded += (m, r) => this.RefreshGrid();
			this.model.RowRemoved += (m, r) =>
			{
				this.ClearGrid();
				this.RefreshGrid();
			};
			// Cells re-read their step in place without rebuilding the grid, for changes that keep
			// the shape of the table.
			this.model.ReinitializeCells += (m) =>
			{
				foreach (TruthTableCell cell in this.grid.Children.OfType<TruthTableCell>())
					cell.ReInitialize();
			};
			this.model.RebuildGrid += (s) =>
			{
				this.ClearGrid();
				this.RefreshGrid();
			};
			this.RefreshGrid();
		}

		private void ClearGrid()
		{
			foreach (UIElement child in this.grid.Children.ToArray())
			{
				// Preserve the row color and result backgrounds
				if (child == this.gridHeaderBg || child == this.gridResultBg)
					continue;

				this.grid.Children.Remove(child);
			}

			// One auto-height row is kept for the headers so the grid is never left without a
			// header row.
			this.grid.ColumnDefinitions.Clear();
			this.grid.RowDefinitions.Clear();
			this.grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
			this.rows = null;
		}
		private void RefreshGrid()
		{
			// A null row set is treated as empty, giving a header-only table.
			AllGroupModel[] modelRows = this.model.Rows ?? new AllGroupModel[0];

			// These operations do not make any changes if they are not needed
			this.SetupColumns(this.model.Columns);
			this.EnsureRows(modelRows);

			// The result background is placed over the last column, which is the row result
			// column, spanning the header and all rows.
			this.gridResultBg.Visibility = Visibility.Collapsed;
			Grid.SetColumn(this.gridResultBg, this.grid.ColumnDefinitions.Count - 1);
			Grid.SetRowSpan(this.gridResultBg, this.grid.RowDefinitions.Count);
			this.gridResultBg.Visibility = Visibility.Visible;

			// Remove the cells that no longer qualify based on row index.
			TruthTableCell[] controls = this.grid.Children.OfType<TruthTableCell>().ToArray();
			// Cells positioned past the last row definition belong to removed rows and are
			// dropped.
			foreach (TruthTableCell ctrl in controls)
				if(Grid.GetRow(ctrl) >= this.grid.RowDefinitions.Count)
					this.grid.Children.Remove(ctrl);

			if (this.model.IsInDebugMode)
			{
				btnAddCondition.Visibility = System.Windows.Visibility.Collapsed;
				btnAddRow.Visibility = System.Windows.Visibility.Collapsed;
			}
			else
			{
				btnAddCondition.Visibility = System.Windows.Visibility.Visible;
				btnAddRow.Visibility = System.Windows.Visibility.Visible;
			}
		}
		private void SetupColumns(TruthTableRule[] columns)
		{
			// Number of columns is set by amount of rules, plus one for the row result column
			int count = (columns ?? new TruthTableRule[0]).Count();
			// One column per rule plus the row result column, so three rules give four column
			// definitions.
			if (this.grid.ColumnDefinitions.Count == count + 1) return;

			// Remove rule columns
			while (this.grid.ColumnDefinitions.Count > count)
			{
				this.grid.ColumnDefinitions.RemoveAt(this.grid.ColumnDefinitions.Count - 1);
				// Since column is removed above, count is the index of the missing column here, should have no row result columns
				this.ClearColumn(this.grid.ColumnDefinitions.Count);
			}

			// Add back rule columns below count
			while (this.grid.ColumnDefinitions.Count <= count)
			{
				this.grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			}


			// Automatic column headers
			TruthTableHeader[] headers = this.grid.Children.OfType<TruthTableHeader>().ToArray();
			for (int i = 0; i < count; i++)
			{
				TruthTableHeader header = headers.FirstOrDefault(h => Grid.GetColumn(h) == i);
				// Only the header in column 0 is compared to its rule; later headers are replaced
				// only if they are missing.
				if(header != null && header.Rule != columns[0]) // Only check the first column
				{
					// Correct rule for column is set, UI automatically renumbers after columns are removed, companion object
					//	will also be consistent with indices
					this.grid.Children.Remove(header);
					header = null;
				}

				if (header == null)
				{
					header = new TruthTableHeader(columns[i]);
					Grid.SetRow(header, 0);
					Grid.SetColumn(header, i);
					header.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
					this.grid.Children.Add(header);
				}
			}

			// Row result Column header
			TruthTableHeader rowHeader = headers.FirstOrDefault(h => Grid.GetColumn(h) == count);
			// The header in the result column must carry a null rule; a rule header found there
			// was left from before columns shifted.
			if(rowHeader != null && rowHeader.Rule != null)
			{
				// Mis-placed header, may have been moved
				this.grid.Children.Remove(rowHeader);
				rowHeader = null;
			}
			if(rowHeader == null)
			{
				rowHeader = new TruthTableHeader(null);
				Grid.SetRow(rowHeader, 0);
				Grid.SetColumn(rowHeader, count);
				rowHeader.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
				this.grid.Children.Add(rowHeader);
			}

			Grid.SetColumnSpan(this.gridHeaderBg, this.grid.ColumnDefinitions.Count);
		}
		private void EnsureRows(AllGroupModel[] rows)
		{
			List<TruthTableRow> rowList = new List<TruthTableRow>(this.rows ?? new TruthTableRow[0]);

			int newCount = rows.Length;

			// Grid row 0 is the header, so model row i sits in grid row i + 1.
			if (this.grid.RowDefinitions.Count != newCount + 1) // Header row
			{
				while (this.grid.RowDefinitions.Count > newCount + 1)
				{
					this.grid.RowDefinitions.RemoveAt(this.grid.RowDefinitions.Count - 1);
					
					// Last row removed should be newCount + 1, no cells should be in it outside of row result bg
				}
				while (this.grid.RowDefinitions.Count < newCount + 1)
				{
					this.grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
				}
			}

			while (rowList.Count > newCount)
			{
				// Surplus row objects clear their own controls before being dropped.
				rowList[rowList.Count - 1].Clear();
				rowList.RemoveAt(rowList.Count - 1);
			}

			while(rowList.Count < newCount)
			{
				// rowList.Count is equal to the row index
				rowList.Add(new TruthTableRow(this.grid, rowList.Count + 1, this.model, rows[rowList.Count], true));
			}

			this.rows = rowList.ToArray();
			for (int i = 0; i < rows.Length; i++)
			{
				// Every row, old or new, is rebound to the current model row so reordered rows
				// show the right data.
				this.rows[i].ReInitialize(rows[i]);
			}
		}
		private void ClearColumn(int column)
		{
			FrameworkElement[] matchingElements = this.grid.Children.OfType<FrameworkElement>().ToArray();
			foreach(FrameworkElement elem in matchingElements)
			{
				// Preserve the row color and result backgrounds
				if (elem == this.gridHeaderBg || elem == this.gridResultBg)
					continue;

				if (Grid.GetColumn(elem) != column)
					continue;
				this.grid.Children.Remove(elem);
				// Removed elements that hold resources are disposed, not just detached.
				if (elem is IDisposable)
					((IDisposable)elem).Dispose();
			}
		}

		private void OnAddConditionButtonlick(object sender, RoutedEventArgs e)
		{
			this.model.AddCondition();
		}


		private TruthTableEditLayer layer = null;

		public void ShowPopup(UIElement view, UIElement stickTo, Action<UIElement, bool> popupClosed, bool canIgnore)
		{
			// Only one popup is open at a time; opening another closes the current one first.
			if (this.layer != null)
				this.ClosePopup();

			this.layer = new TruthTableEditLayer(this.GetProvidedStuff<ISilverContext>(), stickTo, view, canIgnore);
			this.layer.AfterClose += this.OnLayerAfterClose;
			this.layer.IgnoreButtonClick += this.OnLayerIgnoreButtonClick;
			// The close callback rides on the layer's Tag and is read back when the layer closes.
			this.layer.Tag = popupClosed;
			this.layer.Show();
		}

		private void OnLayerIgnoreButtonClick()
		{
			TruthTableEditLayer layer = this.layer;
			// The callback runs with ignore set, then the layer reference is cleared before Close
			// so the after-close handler sees a different layer and does not fire the callback a
			// second time.
			this.ClosePopup(true);
			this.layer = null;
			if (layer != null)
				layer.Close();
		}

		protected void ClosePopup()
		{
			if (this.layer == null)
				return;

			this.layer.Close();
		}

		private void OnLayerAfterClose(object sender, SilverLayerEventArgs args)
		{
			// Close events from a layer that is no longer the current one are ignored.
			if (args.Layer != this.layer)
				return;

			this.ClosePopup(false);
		}

		private void ClosePopup(bool ignoreClicked)
		{
			try
			{
				// The callback gets the editor placed inside the layer content, or null if that
				// content is not the expected type.
				if (this.layer.Tag is Action<UIElement, bool>)
				{
					Action<UIElement, bool> action = (Action<UIElement, bool>)this.layer.Tag;
					if (action != null)
					{
						TruthTableLayerContent layerContent = this.layer == null ? null : this.layer.Content as TruthTableLayerContent;
						UIElement content = layerContent == null ? null : layerContent.Content as UIElement;
						action(content, ignoreClicked);
					}
				}
			}
			finally
			{
				// The layer is always released, even if the callback throws, so the next popup
				// starts fresh.
				this.layer.Tag = null;
				this.layer = null;
			}
		}

		private void OnAddRowButtonClick(object sender, RoutedEventArgs e)
		{
			this.model.AddRow();
		}
		internal void RefreshDebugTimeRowValues()
		{
			if (this.model == null || this.rows == null || this.rows.Length == 0 || !this.model.IsInDebugMode)
				return;
			foreach(TruthTableRow row in this.rows)
			{
				row.RefreshDebugTimeValue();
			}
		}

		internal void UpdateRowOrder(string[] newRowIds)
		{
			this.model.UpdateRowOrder(newRowIds);
		}
	}

	public sealed class TruthTableDebugView : Grid
	{
		private TruthTableContainer container = null;
		public TruthTableDebugView() : base()
		{
		}

		internal void Initialize(AllGroupModel rootModel)
		{
			this.CleanUp();
			this.Setup(rootModel);
		}
		private void CleanUp()
		{
			if (this.container != null)
			{
				this.Children.Remove(this.container);
				this.container = null;
			}
		}

		private void Setup(AllGroupModel rootModel)
		{
			this.container = new TruthTableContainer(rootModel);
			// The debug table shows results only and takes no mouse input.
			this.container.IsHitTestVisible = false;
			this.container.Background = null;
			this.Children.Add(this.container);
		}

		internal void RefreshRowResults()
		{
			if (this.container == null)
				return;

			this.container.RefreshDebugTimeRowValues();
		}
	}
}
