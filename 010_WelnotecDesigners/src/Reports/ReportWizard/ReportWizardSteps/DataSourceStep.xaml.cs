/*
 * Drives the data-source step of a report wizard: the user picks data sources from a category tree
 * and moves them into a list, and each one is registered with the reporting service. Service calls
 * run on a worker thread, and the bookkeeping is then sent back to the UI thread. State is shared
 * with the wizard screen through SelectedDataSources, SelectedFilters and
 * AddedFiltersContextStorage, which maps a remote context id to a registration id. Screen events
 * for added, deleted or renamed filters and for added elements keep that list and the tree in
 * step. Next copies the selected sources into Context.Filters and moves the wizard on from step
 * index 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using DecisionsFramework.Design.Report.Service.Comunication;
using Welnotec.Designers.Reports.Components;
using Welnotec.Designers.Reports.ToolBox;
using SilverControls = NorbeTix.UI.Controls;
using ContextBuilder = NorbeTix.UI.Core.ContextBuilder;
using ContextEditor = NorbeTix.UI.Controls.PropertyGrid.ContextEditor;
using RemoteContextBuilder = NorbeTix.UI.Core.RemoteContextBuilder;
using Welnotec.Designers.Reports.Core;
using Welnotec.Core;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps
{
    public partial class DataSourceStep : UserControl
    {
        /// <summary>
        /// The screen owns every shared collection. reportDataSourceNode stays null until
        /// ReportDataSourceModel is first read, and the constructor does that read.
        /// </summary>
        ReportWizardScreen rptWizardScreen;
        ReportCategoryRootNode reportDataSourceNode;

        /// <summary>
        /// One editor instance is reused for every edit; SetEditingContextId only swaps its context
        /// builder before showing it.
        /// </summary>
        ContextEditor _ContextEditor = new ContextEditor();
        protected ContextEditor ContextEditor
        {
            get
            {
                return _ContextEditor;
            }
        }
        
        /// <summary>
        /// Order matters here: the constructor subscribes to the screen events, binds the list and
        /// builds the tree root before it mounts itself as the screen's LayoutRoot child.
        /// </summary>
        public DataSourceStep(ReportWizardScreen rptWizardScreen)
        {
            InitializeComponent();
            this.rptWizardScreen = rptWizardScreen;
            this.rptWizardScreen.ReportFilterAdded += rptWizardScreen_ReportFilterAdded;
            this.rptWizardScreen.ReportFiltersDeleted += rptWizardScreen_ReportFiltersDeleted;
            this.rptWizardScreen.FilterNameChanged += rptWizardScreen_FilterNameChanged;
            this.rptWizardScreen.ReportElementAdded += rptWizardScreen_ReportElementAdded;
            lstSelectedSources.Edit += lstSelectedSource_Edit;
            lstSelectedSources.ItemsSource = this.rptWizardScreen.SelectedDataSources;
            // Reading ReportDataSourceModel creates reportDataSourceNode, which the event handlers
            // and the move/remove buttons dereference later without a null check.
            dsTree.RootModelNode = ReportDataSourceModel;
            this.rptWizardScreen.LayoutRoot.Child = this;
        }

        /// <summary>
        /// The payload arrives as the sender, not in the EventArgs. Only the first selected source
        /// whose RemoteContextID matches is renamed.
        /// </summary>
        private void rptWizardScreen_FilterNameChanged(object sender, EventArgs e)
        {
            var info = sender as FilterNameChanged;
            if(info != null)
            {
                if(info.FilterContextId != null)
                {
                   SilverReportElement source =  rptWizardScreen.SelectedDataSources.Where(p => p.RemoteContextID == info.FilterContextId).FirstOrDefault();
                    if(source != null)
                    {
                        source.ComponentName = info.Name;
                        // Rebinding makes the list read ComponentName again, so the new name
                        // appears.
                        RefreshDataSourceItem();
                    }
                }
            }
        }

        /// <summary>
        /// Each deleted filter id is passed to RemoveFilter on the UI thread through
        /// SilverDispatcher.Send. After that the tree, the report's preview and the list are
        /// refreshed.
        /// </summary>
        void rptWizardScreen_ReportFiltersDeleted(object sender, EventArgs e)
        {
            DecisionsFramework.Design.Report.Service.Comunication.ReportFiltersDeleted info = sender as DecisionsFramework.Design.Report.Service.Comunication.ReportFiltersDeleted;
            // Skipped when the id array is null or empty; the three refresh steps below run in
            // either case.
            if (info.ReportFilters != null && info.ReportFilters.Length != 0)
                Array.ForEach(info.ReportFilters, (id) => DecisionsFramework.SL.SilverDispatcher.Send<string>(RemoveFilter, id));
            reportDataSourceNode.RefreshAsync();
            rptWizardScreen.RefreshPreviewData(info.ReportContextId);
            RefreshDataSourceItem();
        }

        /// <summary>
        /// An added filter changes no collection here; it only refreshes the tree, the preview for
        /// that report context and the list.
        /// </summary>
        void rptWizardScreen_ReportFilterAdded(object sender, EventArgs e)
        {
            DecisionsFramework.Design.Report.Service.Comunication.ReportFilterAdded info = sender as DecisionsFramework.Design.Report.Service.Comunication.ReportFilterAdded;

            if (info == null)
                return;
            reportDataSourceNode.RefreshAsync();
            rptWizardScreen.RefreshPreviewData(info.ReportContextId);
            RefreshDataSourceItem();
        }

        void rptWizardScreen_ReportElementAdded(object sender, EventArgs e)
        {
            var elementInfo = sender as ReportElementAdded;
            if (elementInfo == null)
                return;

            // Elements from any other report context are ignored, so only this wizard's report is
            // recorded.
            if (rptWizardScreen.Context.ReportContextID != elementInfo.ReportContextId)
                return;

            UpdateReportElementInfo(elementInfo.ReportElementInfo);
        }

        /// <summary>
        /// Sends the element to SelectedDataSources or SelectedFilters according to IsDataSource.
        /// An element counts as a duplicate only when its name, registration id and filter context
        /// id all match. For example, two elements with the same registration id but different
        /// FilterContextID values are both added.
        /// </summary>
        internal void UpdateReportElementInfo(ReportElementInfo elementInfo)
        {
            SilverReportElement source = new SilverReportElement(elementInfo);
            if (source.IsDataSource)
            {
                if (!(rptWizardScreen.SelectedDataSources.Any(s => s.ComponentName == elementInfo.Name && s.ElementRegistrationID == elementInfo.ElementRegistrationID && s.RemoteContextID == elementInfo.FilterContextID)))
                    rptWizardScreen.SelectedDataSources.Add(source);
            }
            else
            {
                if (!(rptWizardScreen.SelectedFilters.Any(s => s.ComponentName == elementInfo.Name && s.ElementRegistrationID == elementInfo.ElementRegistrationID && s.RemoteContextID == elementInfo.FilterContextID)))
                    rptWizardScreen.SelectedFilters.Add(source);
            }
        }

        void lstSelectedSource_Edit(object sender, RoutedEventArgs e)
        {
            // The row's Edit button carries its element in CommandParameter; any other parameter
            // type is ignored.
            var Pmmbtn = ((Button)sender).CommandParameter as SilverReportElement;

            if (Pmmbtn != null)
            {
                ShowPropertyGridForDataSource(Pmmbtn);
            }

        }

        void ShowPropertyGridForDataSource(ISilverReportComponent target)
        {
            IRemoteContextIDProvider idProvider = target as IRemoteContextIDProvider;//anything that creates a remote context
            // A provider with an empty RemoteContextID has no service-side context, so nothing
            // opens. A target that is not a provider at all also does nothing.
            if (idProvider != null && string.IsNullOrEmpty(idProvider.RemoteContextID))//DataSource that is not added to reporting service, can't be used
                return;
            else if (idProvider != null)
                SetEditingContextId(idProvider.RemoteContextID);
        }

        void SetEditingContextId(string contextId)
        {
            // Off the UI thread the method calls itself again through SilverDispatcher.Send, so
            // the editor is only touched on the UI thread.
            if (!DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send<string>(SetEditingContextId, contextId);
            }
            else if (string.IsNullOrEmpty(contextId))
            {
                // With an empty id the editor still opens, but with no builder attached.
                ContextEditor.SetContextBuilder(null);
                ContextEditor.ShowInWindow();
            }
            else
            {
                RemoteContextBuilder builder = new RemoteContextBuilder(contextId, false);
                ContextEditor.SetContextBuilder(builder);
                ContextEditor.ShowInWindow();
            }
        }

        void RefreshDataSourceItem()
        {
            // Setting the source to an empty string first clears the binding, so assigning the
            // same collection again makes the list rebuild its items.
            lstSelectedSources.ItemsSource = "";
            lstSelectedSources.ItemsSource = rptWizardScreen.SelectedDataSources;
        }
        void btnMoveToSelectedSource_Click(object sender, RoutedEventArgs e)
        {
            if (dsTree.SelectedNode != null)
            {
                // Only DataSourceNode selections are handled; other tree nodes do nothing.
                DataSourceNode node = dsTree.SelectedNode.NodeData as DataSourceNode;
                if (node != null)
                {
                    // ComponentName (the tree label) is what the list shows and what is sent to the service.
                    SilverReportElement element = new SilverReportElement(node);

                    // A registration id that is already a value in the storage is not added again,
                    // so each data source type can be added only once.
                    if (!rptWizardScreen.AddedFiltersContextStorage.ContainsValue(element.ElementRegistrationID))
                    {
                        reportDataSourceNode.Model.Reset();
                        AddFilterToReport(element);
                    }
                }
            }
        }
        void AddFilterToReport(SilverReportElement reportElement)
        {
            // When called on the UI thread, the method restarts itself on a worker thread and
            // returns, because the service calls below are synchronous.
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
            {
                DecisionsFramework.SL.SilverDispatcher.StartThread<SilverReportElement>(AddFilterToReport, reportElement);
                return;
            }

            try
            {
                // The service returns the new remote context id, which becomes the element's key
                // in AddedFiltersContextStorage.
                reportElement.RemoteContextID = NorbeTix.UI.SilverServices.ReportingService.AddFilterToReport(NorbeTix.UI.SilverServices.Context, rptWizardScreen.ReportContextID, reportElement.ElementRegistrationID, reportElement.ComponentName);
                // Adding a source can change the report's columns, so AvailableFields is fetched
                // again right away.
                rptWizardScreen.Context.AvailableFields = NorbeTix.UI.SilverServices.ReportingService.GetColumnsForReport(NorbeTix.UI.SilverServices.Context, rptWizardScreen.Context.ReportContextID);

                // The shared collections and the list change only on the UI thread. If a service
                // call throws, this block never runs and the element is not recorded.
                DecisionsFramework.SL.SilverDispatcher.Send(() =>
                {
                    rptWizardScreen.AddedFiltersContextStorage.Add(reportElement.RemoteContextID, reportElement.ElementRegistrationID);
                    rptWizardScreen.SelectedDataSources.Add(reportElement);
                    lstSelectedSources.UpdateLayout();
                    RefreshDataSourceItem();
                });
            }
            catch (Exception ex)
            {
                NorbeTix.UI.Controls.SilverErrorPopup.ShowExeption(ex);
            }
        }

        /// <summary>
        /// Lazily creates the data-source category root from the screen's ToolboxLoader and returns
        /// the same node on every later read.
        /// </summary>
        public NorbeTix.UI.Tree.ISilverNodeModel ReportDataSourceModel
        {
            get
            {
                if (reportDataSourceNode == null)
                    reportDataSourceNode = new ReportCategoryRootNode(ReportingCategoryType.DataSource, rptWizardScreen.ToolboxLoader, false);
                return reportDataSourceNode;
            }
        }

        void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Each selected source becomes a ReportElementInfo of type Filter, whatever its kind,
            // and this snapshot replaces Context.Filters.
            rptWizardScreen.Context.Filters = rptWizardScreen.SelectedDataSources.Select(p => new ReportElementInfo()
            {
                Name = p.ComponentName,
                ElementRegistrationID = p.ElementRegistrationID,
                ElementType = ReportElementType.Filter,
                FilterContextID = p.RemoteContextID
            }).ToArray();
            // A new DataFilterStep is built on every Next, so it reads the current selections. The
            // current step is set to index 1 before the wizard is asked for the next visible step.
            rptWizardScreen.ReportWizard.Steps[1].UI = new DataFilterStep(rptWizardScreen);
            rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[1];
            rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
        }

        void btnRemoveFromSelectedSource_Click(object sender, RoutedEventArgs e)
        {
            if (lstSelectedSources.SelectedItem != null)
            {
                SilverReportElement Pmmbtn = lstSelectedSources.SelectedItem as SilverReportElement;
                if (Pmmbtn != null)
                {
                    // Remove from SelectedDataSources
                    rptWizardScreen.SelectedDataSources.Remove(Pmmbtn);
                    if (rptWizardScreen.AddedFiltersContextStorage.ContainsKey(Pmmbtn.RemoteContextID ?? string.Empty))
                    {
                        reportDataSourceNode.Model.Reset();
                        RemoveFilterFromReport(Pmmbtn);
                    }
                }
            }
        }

        void RemoveFilterFromReport(SilverReportElement rptElement)
        {
            // This uses the same worker-thread pattern as AddFilterToReport: the service work runs
            // off the UI thread, and the storage update is sent back to it.
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
            {
                DecisionsFramework.SL.SilverDispatcher.StartThread<SilverReportElement>(RemoveFilterFromReport, rptElement);
                return;
            }

            try
            {
                NorbeTix.UI.SilverServices.ReportingService.RemoveFilterFromReport(NorbeTix.UI.SilverServices.Context, rptWizardScreen.ReportContextID, rptElement.RemoteContextID);
                rptWizardScreen.Context.AvailableFields = NorbeTix.UI.SilverServices.ReportingService.GetColumnsForReport(NorbeTix.UI.SilverServices.Context, rptWizardScreen.Context.ReportContextID);

                DecisionsFramework.SL.SilverDispatcher.Send
                (() =>
                {
                    try
                    {
                        // Removing a data source can drop columns, so the preview merge text is
                        // pruned against the AvailableFields that were just fetched.
                        if (rptElement.IsDataSource)
                            UpdateReportSummaryData();
                        // The storage entry is removed only after the service call succeeds. After
                        // a failure the id stays recorded.
                        rptWizardScreen.AddedFiltersContextStorage.Remove(rptElement.RemoteContextID);
                    }
                    catch (Exception ex)
                    {
                        NorbeTix.UI.Controls.SilverErrorPopup.ShowExeption(ex);
                    }
                }
                );
            }
            catch (Exception ex)
            {
                NorbeTix.UI.Controls.SilverErrorPopup.ShowExeption(ex);
            }
        }

        public void RemoveFilter(string filterContextID)
        {
            // Removes only the first match. The break is needed because removing from a collection
            // while its Where query is still being enumerated would break the enumeration.
            foreach (var source in rptWizardScreen.SelectedDataSources.Where(filter => filter.RemoteContextID == filterContextID))
            {
                rptWizardScreen.SelectedDataSources.Remove(source);
                break;
            }

            foreach (var filter in rptWizardScreen.SelectedFilters.Where(filter => filter.RemoteContextID == filterContextID))
            {
                rptWizardScreen.SelectedFilters.Remove(filter);
                break;
            }

            // The loop runs over a ToList copy, so removing keys from the storage does not disturb
            // it.
            foreach (var s in rptWizardScreen.AddedFiltersContextStorage.ToList().Where(s => s.Key == filterContextID))
            {
                rptWizardScreen.AddedFiltersContextStorage.Remove(s.Key);
            }
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The wizard closes only on Yes: WindowCloseState is set to true and then Close is
            // called. No closes only the dialog.
            NorbeTix.UI.Dialogs.MessageDialog.Show("ReportWizard Cancellation", "Are you sure you want to cancel the ReportWizard", NorbeTix.UI.Dialogs.MessageDialogButton.YesNo, NorbeTix.UI.Dialogs.MessageDialogIcon.Question, (s,a) =>
            {
                if (a.MessageDialogResult == NorbeTix.UI.Dialogs.MessageDialogButton.Yes)
                {
                    rptWizardScreen.WindowCloseState = true;
                    rptWizardScreen.Close();
                }
            });
        }

        /// <summary>
        /// For each of the three preview merge strings, this gets the referenced field names and
        /// removes every name missing from Context.AvailableFields. For example, if
        /// PreviewMergeData refers to A and B and only A is still available, B is removed and A
        /// stays.
        /// </summary>
        void UpdateReportSummaryData()
        {
            // Validate PreviewMergeText
            var textPreviewData = DecisionsFramework.Utilities.Data.MergeDataUtility.GetDataFields(rptWizardScreen.PreviewMergeTextData, true);
            if (textPreviewData != null && textPreviewData.Length > 0)
            {
                // remove columns that are not among the available fields
                foreach (string textSummaryColumn in textPreviewData.Where(textSummaryColumn => rptWizardScreen.Context.AvailableFields.Any(s => s.FieldName == textSummaryColumn) == false))
                {
                    // Each removal assigns a new string to the screen property. The loop keeps
                    // enumerating the names taken before any edit.
                    rptWizardScreen.PreviewMergeTextData = DecisionsFramework.Utilities.Data.MergeDataUtility.RemoveDataField(rptWizardScreen.PreviewMergeTextData, textSummaryColumn);
                }
            }

            // Validate PreviewMergeListBlurb
            var blurbPreview = DecisionsFramework.Utilities.Data.MergeDataUtility.GetDataFields(rptWizardScreen.PreviewMergeListData, true);
            // Unlike the text block above, this one and the next do not check for a null or empty
            // field array.
            foreach (string blurbSummaryColumn in blurbPreview.Where(blurbSummaryColumn => rptWizardScreen.Context.AvailableFields.Any(s => s.FieldName == blurbSummaryColumn) == false))
            {
                rptWizardScreen.PreviewMergeListData = DecisionsFramework.Utilities.Data.MergeDataUtility.RemoveDataField(rptWizardScreen.PreviewMergeListData, blurbSummaryColumn);
            }

            // Validate PreviewMergeData
            var defaultPreview = DecisionsFramework.Utilities.Data.MergeDataUtility.GetDataFields(rptWizardScreen.PreviewMergeData, true);
            foreach (string defaultSummaryColumn in defaultPreview.Where(defaultSummaryColumn => rptWizardScreen.Context.AvailableFields.Any(s => s.FieldName == defaultSummaryColumn) == false))
            {
                rptWizardScreen.PreviewMergeData = DecisionsFramework.Utilities.Data.MergeDataUtility.RemoveDataField(rptWizardScreen.PreviewMergeData, defaultSummaryColumn);
            }
        }
    }
}
