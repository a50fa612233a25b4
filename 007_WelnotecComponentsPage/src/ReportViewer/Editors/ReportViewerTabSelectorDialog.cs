/*
 * Lists the report views a viewer can open on, as (display text, stored value) pairs in a ListBox.
 * Initialize reads the report id from "Report Setup"/"DefaultReportID". When that id changes, it
 * marks the list as loading and starts LoadValues. LoadValues queries ReportViewServiceClient on a
 * worker thread and then refills the list on the UI thread through SilverDispatcher.Send. The
 * current selection follows the value stored at the context's NodePath. Only user picks raise
 * ItemSelected, with the stored value. Programmatic list changes are masked by the ignoreSelection
 * flag.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Components.Page.ReportViewer.Editors
{
	public sealed class ReportViewerTabSelectorDialog : System.Windows.Controls.ContentControl
	{
		private System.Windows.Controls.ListBox list = null;
		private System.Tuple<string, string>[] values = null;
		/// <summary>
		/// isLoading is set on the UI thread and cleared by the worker; ignoreSelection is true
		/// only while FillList runs.
		/// </summary>
		private bool isLoading = false, ignoreSelection = false;
		private string lastReportId = null;
		private string lastValue = null;

		public ReportViewerTabSelectorDialog()
		{
			NorbeTix.UI.Themes.ThemeManager.SetStyleKey(this, "SilverComboBoxDialog");
		}

		/// <summary>
		/// Called when [apply template].
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Detaches from any earlier ListBox so that applying the template again does not
			// double the handlers.
			if (this.list != null)
				this.list.SelectionChanged -= this.OnListSelectionChanged;
			this.list = this.GetTemplateChild("PART_ListBox") as System.Windows.Controls.ListBox;
			if (this.list != null)
				this.list.SelectionChanged += this.OnListSelectionChanged;

			// Initialize may have run before the template existed, so the list is filled here as
			// well.
			this.FillList();
		}

		/// <summary>
		/// Called when [list selection changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data.</param>
		private void OnListSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (this.ignoreSelection)
				return;

			System.Tuple<string, string> selectedItem = this.list.SelectedItem as System.Tuple<string, string>;
			// Anything that is not a pair, or an empty selection, is reported as an empty string.
			this.OnItemSelected(selectedItem != null ? selectedItem.Item2 : string.Empty);
		}

		private void FillList()
		{
			if (this.list == null)
				return;

			try
			{
				// Replacing ItemsSource clears a current selection, which is not a user pick
				// either.
				this.ignoreSelection = true;
				// While loading, the list shows one disabled plain-string placeholder, so no
				// display member path applies.
				if (isLoading)
				{
					this.list.IsEnabled = false;
					this.list.ItemsSource = new[] { "loading..." };
					this.list.DisplayMemberPath = string.Empty;
				}
				else if (this.values == null || this.values.Length == 0)
				{
					// Used until values have been loaded, for example when the report id was null
					// on the first call; it offers only the two default entries.
					this.list.IsEnabled = true;
					this.list.ItemsSource = new System.Tuple<string, string>[] {
						new System.Tuple<string, string>("Use Designer Settings", "[Designer Default]"), 
						new System.Tuple<string, string>("Current View", "[Default]")};
					this.list.DisplayMemberPath = "Item1";
					this.SetListSelection();
				}
				else
				{
					this.list.IsEnabled = true;
					this.list.ItemsSource = this.values;
					this.list.DisplayMemberPath = "Item1";
					this.SetListSelection();
				}
			}
			finally
			{
				this.ignoreSelection = false;
			}
		}

		private void SetListSelection()
		{
			if (this.list == null)
				return;

			// FillList's finally block clears this flag, so the selection set here is not reported
			// as a user pick.
			this.ignoreSelection = true;
			// The loading placeholder is not a pair array, so it leaves nothing selected. A
			// lastValue matching no entry does the same.
			var items = this.list.ItemsSource as System.Tuple<string, string>[];
			if (items == null || items.Length == 0)
				this.list.SelectedItem = null;
			else
				this.list.SelectedItem = items.FirstOrDefault(i => i != null && i.Item2 == lastValue);
		}

		internal void Initialize(DecisionsFramework.Design.Properties.IContextProvider provider, NorbeTix.UI.Controls.PropertyGrid.PropertyNodeInformation context)
		{
			// A values reload starts only when the report id differs from the last one seen. A
			// null id on the first call therefore starts no load.
			string newReportId = provider.GetValue(new[] { "Report Setup", "DefaultReportID" }) as string;
			if (this.lastReportId != newReportId)
			{
				this.lastReportId = newReportId;

				// get the loading process going
				this.isLoading = true;
				this.LoadValues();
			}

			// The current value is re-read on every call, even when the report id is unchanged.
			this.lastValue = provider.GetValue(context.NodePath) as string;
			// Shows either the loading placeholder or the current entries right away.
			this.FillList();
		}

		private void LoadValues()
		{
			// Called on the UI thread, it restarts itself on a worker thread, so the service call
			// below never blocks the UI.
			if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
				DecisionsFramework.SL.SilverDispatcher.StartThread(LoadValues);
			else
			{
				try
				{
					// Initialize marked the list loading and shows it, on the UI thread.
					// build the report view info service client
					var client = new DecisionsFramework.Design.Report.Service.ReportViewServiceClient();
					DecisionsFramework.Design.Report.Service.Comunication.ReportViewInfo viewInfo = null;

					// Any failure of the service call leaves just the two default entries.
					try { viewInfo = client.GetReportViewInfo(NorbeTix.UI.SilverServices.Context, this.lastReportId); }
					catch { viewInfo = null; }

					var tempValues = new List<System.Tuple<string, string>>();

					// always show the "designer" and "default" options
					tempValues.Add(new System.Tuple<string, string>("Use Designer Settings", "[Designer Default]"));
					tempValues.Add(new System.Tuple<string, string>("Current View", "[Default]"));

					if (viewInfo != null)
					{
						if (viewInfo.HasColumns)
							tempValues.Add(new System.Tuple<string, string>("Data", "[Data Grid]"));
						if (viewInfo.HasMatrix)
							tempValues.Add(new System.Tuple<string, string>("Matrix", "[Matrix]"));
						// Each non-blank chart name becomes "|CHART|" plus the name;
						// ReportViewerTabSelector parses that form back for its label.
						if (viewInfo.HasCharts && viewInfo.ChartNames != null && viewInfo.ChartNames.Length > 0)
							foreach (var c in viewInfo.ChartNames)
							{
								if (string.IsNullOrWhiteSpace(c))
									continue;
								tempValues.Add(new System.Tuple<string, string>(string.Format("Chart: {0}", c), "|CHART|" + c));
							}
						if (viewInfo.HasBlurbSummary)
							tempValues.Add(new System.Tuple<string, string>("Blurb", "[Blurb]"));
						if (viewInfo.HasTextSummary)
							tempValues.Add(new System.Tuple<string, string>("Text", "[Text]"));
						if (viewInfo.ShowCellsTemplate)
							tempValues.Add(new System.Tuple<string, string>("Cells", "[Cells]"));
						if (viewInfo.HasCalendar)
							tempValues.Add(new System.Tuple<string, string>("Calendar", "[Calendar]"));
					}

					// The whole array is replaced in one assignment, so FillList sees either the
					// old list or the complete new one.
					this.values = tempValues.ToArray();
				}
				finally
				{
					// Runs even when building the list throws, so the loading placeholder never
					// stays up; Send hands FillList back to the UI thread.
					this.isLoading = false;
					DecisionsFramework.SL.SilverDispatcher.Send(this.FillList);
				}
			}
		}

		#region Item selection

		/// <summary>
		/// Occurs when [item selected].
		/// </summary>
		public event System.Action<string> ItemSelected;

		/// <summary>
		/// Called when [item selected].
		/// </summary>
		/// <param name="item">The column.</param>
		private void OnItemSelected(string item)
		{
			// With no subscriber, a pick is dropped.
			if (this.ItemSelected != null)
				this.ItemSelected(item);
		}

		#endregion
	}
}
