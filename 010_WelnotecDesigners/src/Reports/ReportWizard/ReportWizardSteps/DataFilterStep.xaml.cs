/*
 * Runs the wizard step where the user picks data filters from a toolbox tree, registers them with
 * the reporting service, edits their settings and then moves on. The chosen filters live in the
 * wizard screen's SelectedFilters list and its AddedFiltersContextStorage map, and this control
 * keeps the two in step: adding stores the context id returned by the service, keyed to the
 * registration id, and removing drops that entry. Service calls run off the UI thread through
 * SilverDispatcher.StartThread, and their results come back through Send. Screen events for added,
 * deleted or renamed filters trigger refreshes, and Next copies the selections into the wizard
 * context before advancing.
 */
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.SL;
using Welnotec.Designers.Reports.Components;
using Welnotec.Designers.Reports.Core;
using Welnotec.Designers.Reports.ReportWizard.Controls;
using Welnotec.Designers.Reports.ToolBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps
{
	public partial class DataFilterStep : UserControl
	{
		private ReportWizardScreen rptWizardScreen;
		private ReportCategoryRootNode reportFilterNode;
		/// <summary>
		/// A single editor instance is reused for every edit; each edit only swaps its context
		/// builder.
		/// </summary>
		protected ContextEditor ContextEditor => contextEditor;
        private ContextEditor contextEditor = new ContextEditor();

		/// <summary>
		/// This constructor does not call InitializeComponent or wire any events, so
		/// rptWizardScreen and reportFilterNode stay null.
		/// </summary>
		public DataFilterStep()
		{

		}
		public DataFilterStep(ReportWizardScreen rptWizardScreen)
		{
			InitializeComponent();
			this.rptWizardScreen = rptWizardScreen;
			this.rptWizardScreen.ReportFilterAdded +=rptWizardScreen_ReportFilterAdded;
			this.rptWizardScreen.ReportFiltersDeleted +=rptWizardScreen_ReportFiltersDeleted;
			this.rptWizardScreen.FilterNameChanged += rptWizardScreen_FilterNameChanged;
			this.lstSelectedFilters.Edit +=lstSelectedFilters_Edit;
			this.lstSelectedFilters.ItemsSource = this.rptWizardScreen.SelectedFilters;
			// Reading ReportFilterModel here creates reportFilterNode, which the added and deleted
			// handlers later refresh.
			rfTree.RootModelNode = ReportFilterModel;
			this.rptWizardScreen.LayoutRoot.Child = this;
		}

        void rptWizardScreen_FilterNameChanged(object sender, EventArgs e)
        {
		    // The rename payload arrives as the sender, not in the EventArgs, and any other sender
		    // type is ignored.
		    var info = sender as FilterNameChanged;
		    if (info == null)
		        return;
		    if (info.FilterContextId != null)
		    {
		        // The filter is matched by its service context id, and only the first match is
		        // renamed.
		        var resourceToChange = rptWizardScreen.SelectedFilters.Where(p => p.RemoteContextID == info.FilterContextId).FirstOrDefault();
		        if (resourceToChange != null)
		        {
		            resourceToChange.ComponentName = info.Name;
                    RefreshReportFilterItem();
		        }
		    }
        }
		private void rptWizardScreen_ReportFiltersDeleted(object sender, EventArgs e)
		{
			ReportFiltersDeleted resourcesDeleted = sender as ReportFiltersDeleted;
			if (resourcesDeleted != null)
			{
				// The tree, the preview for the report context and the selected list are each
				// refreshed in turn.
				reportFilterNode.RefreshAsync();
				rptWizardScreen.RefreshPreviewData(resourcesDeleted.ReportContextId);
				RefreshReportFilterItem();
			}
		}

		private void rptWizardScreen_ReportFilterAdded(object sender, EventArgs e)
		{
			ReportFilterAdded reportFiltersAdded = sender as ReportFilterAdded;
			if (reportFiltersAdded != null)
			{
				reportFilterNode.RefreshAsync();
				rptWizardScreen.RefreshPreviewData(reportFiltersAdded.ReportContextId);
				RefreshReportFilterItem();
			}

		}

		private void lstSelectedFilters_Edit(object sender, RoutedEventArgs e)
		{
			// The Edit button's CommandParameter carries the list item, and a null parameter opens
			// nothing.
			SilverReportElement ctrl=(SilverReportElement)((Button)sender).CommandParameter;
			if (ctrl != null)
            {
				ShowPropertyGridForDataFilter(ctrl);
            }
		}

        private void ShowPropertyGridForDataFilter(ISilverReportComponent target)
        {
            // A component with no RemoteContextID has not been registered with the service yet, so
            // no editor is shown for it.
            IRemoteContextIDProvider provider = target as IRemoteContextIDProvider;
            if (provider!=null && !String.IsNullOrEmpty(provider.RemoteContextID))
                this.SetEditingContextId(provider.RemoteContextID);
        }
        
        private void SetEditingContextId(String contextId)
        {
            // When called from a worker thread, the method re-runs itself on the UI thread through
            // Send and returns, because it touches UI controls.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send<String>(new Action<String>(this.SetEditingContextId), contextId);
                return;
            }
            if (!String.IsNullOrEmpty(contextId))
            {
                RemoteContextBuilder builder = new RemoteContextBuilder(contextId, false);
                this.ContextEditor.SetContextBuilder(builder);
                NorbeTix.UI.Controls.Layers.Extenders.ShowInWindow(this.ContextEditor);
            }
            else
            {
                // With an empty id the builder is cleared but the window still opens.
                // ShowPropertyGridForDataFilter never reaches this branch, because it skips empty
                // ids.
                this.ContextEditor.SetContextBuilder(null);
                NorbeTix.UI.Controls.Layers.Extenders.ShowInWindow(this.ContextEditor);
            }
               

            
        }
		private void RefreshReportFilterItem()
		{

			// An empty string is an enumerable with no items, so this clears the list. Assigning
			// the collection again then makes the list re-read every item, for example a renamed
			// ComponentName.
			lstSelectedFilters.ItemsSource = ""; 
			lstSelectedFilters.ItemsSource = rptWizardScreen.SelectedFilters; 

		}

		/// <summary>
		/// It takes the node selected in the ReportFilterModel tree, creates a SilverReportElement from it
		/// and adds that SilverReportElement to the report if it is not added yet
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnMoveToSelectedFilter_Click(object sender, RoutedEventArgs e)
		{
			if (rfTree.SelectedNode!=null)
			{
				ReportElementToolboxNode reportElement = rfTree.SelectedNode.NodeData as ReportElementToolboxNode;
				if (reportElement != null)
				{
					SilverReportElement rptElement = new SilverReportElement(reportElement);
					// Duplicates are found by registration id among the stored values, so each
					// toolbox element can be added only once.
					if (!rptWizardScreen.AddedFiltersContextStorage.ContainsValue(rptElement.ElementRegistrationID))
					{
						AddFilterToReport(rptElement);		
					}
				}
			}
		}

		/// <summary>
		/// It will add a filter to the Report 
		/// </summary>
		/// <param name="reportElement"></param>
		private void AddFilterToReport(SilverReportElement reportElement)
		{
			// A call on the UI thread restarts this method on a worker thread. The blocking
			// service call happens only in the else branch.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread<SilverReportElement>(this.AddFilterToReport,reportElement);
			}
			else
			{
				try
				{


                    // The service returns the new filter's context id, which becomes the element's
                    // RemoteContextID and its key in the storage map.
                    reportElement.RemoteContextID	 = NorbeTix.UI.SilverServices.ReportingService.AddFilterToReport(
                    NorbeTix.UI.SilverServices.Context, rptWizardScreen.ReportContextID, reportElement.ElementRegistrationID, reportElement.ComponentName);

					// Both collections are updated back on the UI thread, since the list control
					// is bound to SelectedFilters.
					SilverDispatcher.Send(()=>
					{
						rptWizardScreen.AddedFiltersContextStorage.Add(reportElement.RemoteContextID, reportElement.ElementRegistrationID);
						rptWizardScreen.SelectedFilters.Add(reportElement);

					});
				}
				catch (Exception ex)
				{
					// On failure, neither collection is changed, so the filter does not appear as
					// added.
					SilverErrorPopup.ShowExeption(ex);
				}
			}
		}

		/// <summary>
		///  It creates a Model for Report Filter Node i.e all available elements for our report
		/// </summary>
		public ISilverNodeModel ReportFilterModel 
		{
			get
			{
				if (reportFilterNode == null)
				{
					// The node is created once, on first read, and the same node is then returned
					// every time.
					reportFilterNode = new ReportCategoryRootNode(ReportingCategoryType.ReportFilter, this.rptWizardScreen.ToolboxLoader, false);
				}

				return reportFilterNode;
			}
		}

		private void btnNext_Click(object sender, RoutedEventArgs e)
		{
			// Each selected filter is copied into a ReportElementInfo of type DataFilter, carrying
			// its service context id.
			rptWizardScreen.Context.Filters =
		(from p in rptWizardScreen.SelectedFilters
		 select new ReportElementInfo()
		 {
			 Name = p.ComponentName,
			 ElementRegistrationID = p.ElementRegistrationID,
			 ElementType = ReportElementType.DataFilter,
             FilterContextID = p.RemoteContextID
		 }).ToArray();

			// Step 2 gets a new OutputTypeStep on every Next. CurrentStep is set to that step
			// first, and then to whatever NavigateToNextVisibleStep returns.
			rptWizardScreen.ReportWizard.Steps[2].UI = new OutputTypeStep(rptWizardScreen);
			rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[2];
			rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
			

			
		}

		private void btnRemoveFromSelectedFilter_Click(object sender, RoutedEventArgs e)
		{
			if (lstSelectedFilters.SelectedItem != null)
			{
				SilverReportElement selectedElement = lstSelectedFilters.SelectedItem as SilverReportElement;
				if (selectedElement != null)
				{
					// The item leaves the list before the service call. A filter with a null
					// context id is looked up as an empty key, so no service call is made for it.
					rptWizardScreen.SelectedFilters.Remove(selectedElement);
					if (rptWizardScreen.AddedFiltersContextStorage.ContainsKey(selectedElement.RemoteContextID ?? String.Empty))
					{
						RemoveFilterFromReport(selectedElement);
					}
			
				}
			}
		}

		/// <summary>
		///  It takes a filter element to be removed from the report 
		///  We are getting contextID of that 
		///  passing that context id to Reporting Service RemoveFilterFromReport method
		/// </summary>
		/// <param name="rptElement"></param>
		private void RemoveFilterFromReport(SilverReportElement rptElement)
		{
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread<SilverReportElement>(this.RemoveFilterFromReport,rptElement);
			}
			else
			{
				try
				{
					NorbeTix.UI.SilverServices.ReportingService.RemoveFilterFromReport(
                        NorbeTix.UI.SilverServices.Context, rptWizardScreen.ReportContextID, rptElement.RemoteContextID);
					// The storage entry is dropped only after the service call succeeds. If the
					// call fails, the element has already left the list but stays in the map.
					SilverDispatcher.Send(()=>
					{
						rptWizardScreen.AddedFiltersContextStorage.Remove(rptElement.RemoteContextID);
					});
				}
				catch (Exception ex)
				{
					SilverErrorPopup.ShowExeption(ex);
				}
			}
		}

		private void btnBack_Click(object sender, RoutedEventArgs e)
		{
			rptWizardScreen.CurrentStep= rptWizardScreen.ReportWizard.NavigateToPreviousVisibleStep();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			// The wizard closes only when the user answers Yes, and WindowCloseState is set before
			// Close is called.
			MessageDialog.Show("ReportWizard Cancellation", "Are you sure you want to cancel the ReportWizard", MessageDialogButton.YesNo, MessageDialogIcon.Question, (s, a) =>
			{
				if (a.MessageDialogResult == MessageDialogButton.Yes)
				{
					this.rptWizardScreen.WindowCloseState = true;
					this.rptWizardScreen.Close();
				}
			});
		}


		
		
	}
}
