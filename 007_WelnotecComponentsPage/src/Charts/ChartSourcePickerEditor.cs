/*
 * Property grid editor that shows the chosen chart source's report name in a select box and opens
 * an OK/Cancel dialog holding a ChartSourcePickerControl to change it. Initialize reads the root
 * folder settings from the editor configuration, then reloads the value if the control has already
 * loaded. ReadValue looks up the report name on a background thread. The dialog is created on the
 * first pick and reused until it closes. OK writes the picker's ChartDataSource; Reset writes an
 * empty one that keeps the previous mode.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.Design.Properties;
using Welnotec.Editors;
using Welnotec.Editors.Controls;
using DecisionsFramework.Design.Reporting;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report.Service;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.Providers;
using DecisionsFramework.SL;

namespace Welnotec.Components.Page.Charts
{
	public class ChartSourcePickerEditor : LabeledEditorBase
	{
        public ChartSourcePickerEditor()
        {
			box = new SelectEntityEditorBox();
			Content = box;

			box.PickButtonClickAction = OnPickButtonClick;
			box.ResetButtonClickAction = OnResetButtonClick;

			Loaded += OnLoaded;
        }

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Runs once; after it, later property-grid Initialize calls also reload the value and
			// the picker.
			Loaded -= OnLoaded;
			loaded = true;
		}

		public override void Initialize(DecisionsFramework.Design.Properties.IContextProvider provider, PropertyNodeInformation context)
        {
            IDictionary<string, object> settings = provider.GetEditorConfigurationValue(context.NodePath);
			var silverContext = this.GetProvidedStuff<ISilverContext>();
			// The folder comes from the designer information and is null when no designer context
			// is provided.
			this.currentFolderId = silverContext != null && silverContext.DesignerInformation != null ? silverContext.DesignerInformation.FolderId : null;
			this.rootFolderId = null;
            this.rootSystemFolder = null;
            // Missing keys leave the fields null, so settings from a previous context never carry
            // over.
            if (settings.ContainsKey("RootFolderId"))
				this.rootFolderId = provider.GetEditorConfigurationValue<string>(context.NodePath, "RootFolderId");
            if (settings.ContainsKey("SystemRootFolder"))
                this.rootSystemFolder = provider.GetEditorConfigurationValue<DecisionsFramework.ServiceLayer.Services.Folder.SystemFolder?>(context.NodePath, "SystemRootFolder");

			if (loaded) Initialize();

			base.Initialize(provider, context);
		}

		private void Initialize()
		{
			// Closes any open dialog and drops the reference, so the next pick builds a fresh
			// dialog and picker.
			if (dialog != null)
			{
				dialog.Close();
				dialog = null;
			}

			ReadValue();

			// The picker control outlives its dialog, so it is re-initialized with the newly read
			// value.
			if (chartSourcePicker != null)
				chartSourcePicker.Initialize(currentFolderId, rootFolderId, rootSystemFolder, currentChartDataSource);
		}

		protected virtual void WriteValue(object value)
		{
			// A null value (from Reset or an empty pick) becomes a source with no report id but
			// the previous mode, so the picker filter stays the same on the next pick.
			if (value == null)
			{
				var chartSource = GetValue<ChartDataSource>(false);
				value = new ChartDataSource()
				{
					Mode = chartSource != null ? chartSource.Mode : ChartDataSourceMode.Report
				};
			}

			SetValue(value);
		}

		public override void ReadValue()
		{
			currentChartDataSource = (ChartDataSource) GetValue<ChartDataSource>(false);
			// The box stays disabled with a placeholder until UpdateValue sends back the real
			// caption.
			box.SetCaption("updating...");
			box.IsEnabled = false;

            SilverDispatcher.StartSafeThread<ChartDataSource>(UpdateValue, currentChartDataSource);
		}

		/// <summary>
		/// Runs on a background thread. The caption is the registration name for ReportId, and the
		/// reset button shows only when an id is present. A missing value or id gives an empty
		/// caption.
		/// </summary>
		private void UpdateValue(object value)
		{
			string label = string.Empty;
			bool showReset = false;

			if (value != null)
			{
				currentChartDataSource = value as ChartDataSource;

				if (currentChartDataSource != null)
				{
					string id = currentChartDataSource.ReportId;

					if (!string.IsNullOrEmpty(id))
					{
						showReset = true;

                        var registration = (ElementRegistration)SilverServices.ConfigSerivce.GetByID(SilverServices.Context, id);
						if (registration != null)
							label = registration.Name;
					}
				}
			}

            SilverDispatcher.Send(() =>
			{
				box.SetCaption(label);
				box.IsEnabled = true;
				box.ShowReset = showReset;
			});
		}

		private void OnResetButtonClick()
		{
			WriteValue(null);
		}

		private void OnPickButtonClick()
		{
			if (dialog == null)
			{
				dialog = new OKCancelDialog()
				{
					CanResize = true,
					MinWidth = 300,
					MinHeight = 480
				};

				chartSourcePicker = new ChartSourcePickerControl();
				chartSourcePicker.Initialize(currentFolderId, rootFolderId, rootSystemFolder, currentChartDataSource);

				dialog.SetupDialog("Pick Chart Source", null, chartSourcePicker);
				dialog.Closed += OnDialogClosed;
			}

			dialog.Show();
		}

		private void OnDialogClosed(object sender, EventArgs e)
		{
			// Ignores Closed events from a dialog this editor no longer tracks, and unsubscribes
			// so each dialog is handled once.
			if (dialog != sender || dialog == null)
				return;

			dialog.Closed -= OnDialogClosed;
			dialog = null;

			if (((OKCancelDialog)sender).DialogResult == true)
			{
				// A null result from the picker goes through WriteValue's empty-source path, the
				// same as Reset.
				WriteValue(chartSourcePicker.GetChartDataSource());
			}
		}

		private SelectEntityEditorBox box;
		private ChartDataSource currentChartDataSource;
		private ChartSourcePickerControl chartSourcePicker;
		private OKCancelDialog dialog;
		private string currentFolderId;
		private string rootFolderId;
        private DecisionsFramework.ServiceLayer.Services.Folder.SystemFolder? rootSystemFolder;

		/// <summary>
		/// Set once the control has loaded; read by the property-grid Initialize to decide whether
		/// to reload.
		/// </summary>
		private bool loaded = false;
    }
}
