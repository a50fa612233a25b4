/*
 * Lets the user pick a report as a chart source and choose one of its series, then returns that
 * choice as a ChartDataSource. Initialize sets up the entity picker with folder settings and a
 * report filter that depends on the mode. It also preloads any source picked before. When the
 * picker moves to a different report, LoadCurrentChartSource fetches that report's chart sources
 * off the UI thread, keeps the first one in currentSource, and fills the series combo box back on
 * the UI thread. GetChartDataSource and Validate both depend on a series being selected in that
 * combo box.
 */
using System;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Properties.Attributes;
using System.Linq;
using DecisionsFramework.Design.Report.Service;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report.SubcalcFields;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.SearchFilters;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using Welnotec.Controls;

namespace Welnotec.Components.Page.Charts
{
	public partial class ChartSourcePickerControl : UserControl, IValidableEditor
	{
		public ChartSourcePickerControl()
		{
			InitializeComponent();
			// Bindings in the XAML resolve against this control's own members.
			DataContext = this;
		}

		/// <summary>
		/// Only LoadCurrentChartSource sets this; it stays null until a load returns a non-null
		/// source.
		/// </summary>
		private ChartSourceForTree currentSource;
		/// <summary>
		/// Fixed by Initialize and used as the fallback mode when the picker selection changes.
		/// </summary>
		private ChartDataSourceMode sourceMode;

		public ChartDataSource GetChartDataSource()
		{
			// Returns null until a source has loaded and a series is selected. The mode comes from
			// currentSource.UseMatrix, not from the sourceMode field.
			if (currentSource != null && !string.IsNullOrEmpty(cbSeries.GetSelectedItemText()))
			{
                return new ChartDataSource()
                {
                    Mode = currentSource.UseMatrix ? ChartDataSourceMode.Matrix : ChartDataSourceMode.Report,
                    ReportId = currentSource.Id,
                    Series = currentSource.Series,
                    DefaultSeries = cbSeries.GetSelectedItemText()
                };
			}
			return null;
		}

        public void Initialize(string currentFolderId, string rootFolderId, DecisionsFramework.ServiceLayer.Services.Folder.SystemFolder? rootSystemFolder, ChartDataSource pickedChartSource)
		{
		    EntityPickerSettings elementRegistationSettings = EntityPickerSettingsRegistry.GetDefault(typeof(DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementRegistration).FullName);

            elementRegistationSettings.CurrentFolderId = currentFolderId;
           
			// The root folder settings are applied only when a source was already picked;
			// otherwise only CurrentFolderId is set.
			if (pickedChartSource != null)
            {
				elementRegistationSettings.PickedEntityId = pickedChartSource.ReportId;
                elementRegistationSettings.CurrentFolderId = currentFolderId;
                elementRegistationSettings.RootFolderId = rootFolderId;
                if (rootSystemFolder.HasValue)
                {
                    elementRegistationSettings.UseSystemFolderAsRoot = true;
                    elementRegistationSettings.RootSystemFolder = rootSystemFolder.Value;
                }
                if (!string.IsNullOrEmpty(pickedChartSource.ReportId))
				    LoadCurrentChartSource(pickedChartSource.ReportId, pickedChartSource.Mode, pickedChartSource.DefaultSeries );
			}

            // With no prior source the mode defaults to Report, which filters for reports with
            // subtotals or grouping. Matrix mode uses the matrix element filter instead.
            sourceMode = pickedChartSource != null ? pickedChartSource.Mode : ChartDataSourceMode.Report;
            string filterType = sourceMode == ChartDataSourceMode.Report
                                     ? typeof(ReportWithSubTotalsOrGroupingFilter).FullName
                                     : typeof(ReportWithMatrixElementTypeFilter).FullName;
            var model = new ElementRegistrationPickerModel(new[] { filterType }, elementRegistationSettings);
			picker.Initialize(model);
		}

        private void LoadCurrentChartSource(string reportId, ChartDataSourceMode sourceMode = ChartDataSourceMode.Report, string defaultSeries = null)
		{
            // A call on the UI thread restarts itself on a background thread and returns, so the
            // service call below never blocks the UI. The background call skips this branch.
            if (SilverDispatcher.IsOnUIThread)
			{
                SilverDispatcher.StartSafeThread(() => LoadCurrentChartSource(reportId, sourceMode, defaultSeries));
				return;
			}

            var serviceClient = new ReportViewServiceClient();
            ChartSourceForTree[] chartSources = serviceClient.BuildChartsSourcesFromReport(SilverServices.Context, reportId, sourceMode == ChartDataSourceMode.Matrix);
            // Only the first non-null source is kept. A null or all-null result leaves
            // currentSource null and the series list empty.
            this.currentSource = chartSources?.FirstOrDefault(er => er != null);
            SubCalcFieldDefinition[] series = new SubCalcFieldDefinition[0];
			if (currentSource != null)
			{
                series = currentSource.Series;
			}
			SubCalcFieldDefinition selectedSeries = null;
            if (!ArrayUtilities.IsEmpty(series))
            {
                // Example: if defaultSeries is "Total" and one series has OutputName "Total", that
                // series is selected. An empty or unmatched name falls back to series[0].
                if (!String.IsNullOrEmpty(defaultSeries) && series.Any(sd => sd.OutputName == defaultSeries))
                {
                    selectedSeries = series.FirstOrDefault(sd => sd.OutputName == defaultSeries);
                }
                else
                {
                    selectedSeries = series[0];
                }
            }

            // Combo box changes must run on the UI thread, so they are sent back through the
            // dispatcher.
            SilverDispatcher.SafeSend(() =>
            {
                cbSeries.ItemsSource = series;
                cbSeries.SelectedItem = selectedSeries;
            });
		}

		private void Picker_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
			// Reloads only when the picked id is non-empty and differs from currentSource.Id.
			// Clearing the picker keeps the old source and series.
			bool change = false;
			if (!string.IsNullOrEmpty(picker.GetPickedEntityId()))
			{
				if (currentSource != null)
				{
					change = currentSource.Id != picker.GetPickedEntityId();
				}
				else
				{
					change = true;
				}
			}

			if (change)
			{
                // Example: if the initial mode was Report but the loaded source uses a matrix, the
                // next load uses Matrix.
                ChartDataSourceMode currentSourceMode = ChartDataSourceMode.Report;
                if (currentSource != null && currentSource.UseMatrix)
                {
                    currentSourceMode = ChartDataSourceMode.Matrix;
                }
                else
                {
                    currentSourceMode = this.sourceMode;
                }
                // No default series is passed here, so a new report preselects its first series.
                LoadCurrentChartSource(picker.GetPickedEntityId(), currentSourceMode);
			}
		}

		string[] IValidableEditor.Validate(bool? dialogResult)
		{
			string[] errors = new string[0];
			// Only an OK result is checked; a cancel or null result returns an empty error array.
			if (dialogResult == true)
			{
				if (picker.PickedItem == null)
				{
				    errors = new[] { "Chart source is not picked" };
				}
				else if (string.IsNullOrEmpty(cbSeries.GetSelectedItemText()))
				{
					errors = new[] { "No series selected for chart source" };
				}
			    
			}
			return errors;
		}
	}
}
