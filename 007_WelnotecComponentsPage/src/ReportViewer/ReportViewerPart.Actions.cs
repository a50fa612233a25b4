using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Providers;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Controls.DataGrid;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Controls.Matrix;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Design;
using DecisionsFramework.Design.Page;
using DecisionsFramework.Design.Report.Service;
using DecisionsFramework.Design.Report.Service.Comunication;

using Welnotec.Core;

#if Version5
using ImageTools;
using ImageTools.IO.Png;
#endif

using System.ComponentModel;
using DecisionsFramework.Utilities;
using DecisionsFramework.Data.RelationalDatabases;
using DecisionsFramework.ServiceLayer.Actions.Context;
using DecisionsFramework.ServiceLayer;
using System.Globalization;
using NorbeTix.UI.Controls.Menu;
using DecisionsFramework.ServiceLayer.Actions.Context.Reports;
using DecisionsFramework.Design.Report.Service.ReportActions;
using Welnotec.Controls.ReportDesigner;

using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Extenders;
using Welnotec.Controls.Actions.Interfaces;
using Welnotec.Controls.Actions;
using System.Windows.Data;
using C1.Silverlight.RichTextBox;
using NorbeTix.UI.Export;

namespace Welnotec.Components.Page.ReportViewer
{
    public partial class ReportViewerPart : SilverPart, IBeforeWrite, IPrintExport, IElementLinkProvider, IRunFlowHandler, IReportSourceProvider, ITableTemplateProvider, IPrintExportEx
    {
        OptionShowMode showReportSaveButton;
        OptionShowMode showChartButtonsMode;
        ViewSwitchMode viewSwitchMode;
        Views reportViews;
        Views currentView;

        private bool isReportLoaded;
        private ReportContextInfo reportContextInfo;
        private ReportViewerContext reportViewerContext;

        private Exception lastException;

        #region XAML Visual Tree
        internal SilverDataPager dataPager;
        internal EditEntityPanel embeddedFilterEditor;
        internal ToggleButton toggleExpandGroups;
        #endregion

        UIElement menuTarget = null;
        private int previousPageIndex;

        private List<ReportTextCellModel> selectedTextCells;

        private void ToggleGridGroups()
        {
            if (toggleExpandGroups.IsChecked == true)
            {
                grid.CollapseGroups();
            }
            else
            {
                grid.ExpandGroups();
            }
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e == null) return;

            switch (e.PropertyName)
            {
                case "IsCollapsed":
                    if (base.EnvironmentState != SilverEnvironmentState.Design && !base.IsCollapsed && !this.isReportLoaded)
                        LoadReport(this.reportContextInfo);
                    break;
                case "SilverPartType":
                    OnPropertyChanged("DesignTimeInfoBorderThickness");
                    break;
                case "DefaultReportID":
                    if (IsInDesignMode) UpdateDesignTimeReportInfo();
                    break;
                default:
                    break;
            }
        }

        private void OnShowExceptionButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.lastException != null) SilverErrorPopup.ShowExeption(this.lastException);
        }

        public override void ShowActionsMenu(UIElement target)
        {
            this.menuTarget = target;
            base.ShowActionsMenu(target);
        }

        public override ContextMenuItem[] GetActionsMenuItems()
        {
            List<ContextMenuItem> menuItems = new List<ContextMenuItem>();

            if (ShowExportButton == OptionShowMode.Menu)
                menuItems.Add(new ContextMenuItem("Export Page", (cmi) => { this.Export(); }));

            if (ShowRefreshButton == OptionShowMode.Menu)
                menuItems.Add(new ContextMenuItem("Refresh", (cmi) => { this.RefreshData(); }));

            if (reportContextInfo != null
                && ShowFavoriteButton == OptionShowMode.Menu)
                menuItems.Add(new ContextMenuItem(reportContextInfo.IsReportFavorite ? "Remove from Favorites" : "Add to Favorites", (cms) => { this.ChangeFavoritesAsync(); }));

            if (ShowRTEButton == OptionShowMode.Menu)
            {
                bool canShow = false;
                if (ShowFiltersMode == ShowFiltersMode.Form) canShow = true;
                else canShow = IsEmbeddedFilterEditorVisible == Visibility.Collapsed;

                if (canShow)
                    menuItems.Add(new ContextMenuItem("Edit Filters", (cmi) => { this.ShowRTEFilters(); }));
            }

            if (showReportSaveButton == OptionShowMode.Menu
                && reportContextInfo != null)
                menuItems.Add(new ContextMenuItem("Save Report", (cmi) => { this.SaveReportDefinition(); }));

            if (ShowGroupExpanderMode == OptionShowMode.Menu && grid.HasGroups)
            {
                menuItems.Add(new ContextMenuItem("Collapse Groups", (cmi) => { this.grid.CollapseGroups(); }));
                menuItems.Add(new ContextMenuItem("Expand Groups", (cmi) => { this.grid.ExpandGroups(); }));
            }

            if (this.reportContextInfo != null
                && !String.IsNullOrWhiteSpace(this.reportContextInfo.ReportId))
            {
                menuItems.Add(new ContextMenuItem("Print/Send Report", (cmi) =>
                {
                    this.ViewOutputReportAsync();
                }));
            }

            if (this.showChartButtonsMode == OptionShowMode.Menu)
            {
                if (grid.HasGroups)
                    menuItems.Add(new ContextMenuItem("Add Ad Hoc Chart", (cmi) => { this.AddAdHocChart(); }));

                if (tabReport.SelectedItem is AdHocTabItem)
                    menuItems.Add(new ContextMenuItem("Remove Chart", (cmi) =>
                    {
                        this.RemoveAdHocChart();
                    }));
            }

            if (this.SaveGridSettingsMode != SettingsSaveMode.No
                && this.IsGridViewEnabled
                && this.HasSettings)
                menuItems.Add(new ContextMenuItem("Reset Grid to Defaults", (cmi) => { this.DiscardReportChanged(); }));

            if (this.reportContextInfo != null
                && this.reportContextInfo.ReportViewContext != null
                && this.reportContextInfo.ReportViewContext.CanEditReport)
                menuItems.Add(new ContextMenuItem("Edit Report",
                    (cmi) => { 
                        LocalServicesHelper.DesignerService.ShowReportDesigner(this.reportContextInfo.ReportId); 
                    }));

            if (viewSwitchMode == ViewSwitchMode.Menu)
            {
                int insertLocation = menuItems.Count;

                if (((Views.Data & ReportViewerContext.AvailableViews) == Views.Data))
                    menuItems.Add(new ContextMenuItem(String.Format("View Mode: {0}", "Data"), (cmi) => 
                    {   
                        DisplayDataView(); 
                    }));

                if (((Views.Matrix & ReportViewerContext.AvailableViews) == Views.Matrix))
                    menuItems.Add(new ContextMenuItem(String.Format("View Mode: {0}", "Matrix"), (cmi) => { this.DisplayView(Views.Matrix); }));

                if (((Views.Charts & ReportViewerContext.AvailableViews) == Views.Charts))
                {
                    List<ContextMenuItem> chartViews = new List<ContextMenuItem>();
                    foreach (TabItem chart in this.tabReport.Items.Where(x => ChartTabPredicate(x)).OfType<TabItem>())
                        chartViews.Add(new ContextMenuItem(chart.Header.ToString(), item => { tabReport.SelectedItem = chart; DisplayChartView(); }));

                    ContextMenuView chartMenu = new ContextMenuView(chartViews);
                    if (chartViews.Count == 1)
                    {
                        ContextMenuItem singleChart = chartViews[0];

                        singleChart.Label = string.Format("View Chart: {0}", singleChart.Label);

                        menuItems.Add(singleChart);
                    }
                    else if (chartViews.Count > 1)
                    {
                        menuItems.Add(new ContextMenuItem(String.Format("View Mode: {0}", "Charts"), chartViews.ToArray()));
                    }
                }

                if (((Views.Tiles & ReportViewerContext.AvailableViews) == Views.Tiles))
                    menuItems.Add(new ContextMenuItem(String.Format("View Mode: {0}", "Tiles"), (cmi) => { this.DisplayView(Views.Tiles); }));

                if (((Views.Blurb & ReportViewerContext.AvailableViews) == Views.Blurb))
                    menuItems.Add(new ContextMenuItem(String.Format("View Mode: {0}", "Rich Text"), (cmi) => { this.DisplayView(Views.Blurb); }));

                if (((Views.Text & ReportViewerContext.AvailableViews) == Views.Text))
                    menuItems.Add(new ContextMenuItem(String.Format("View Mode: {0}", "Text List"), (cmi) => { this.DisplayView(Views.Text); }));

                if (((Views.Cells & ReportViewerContext.AvailableViews) == Views.Cells))
                    menuItems.Add(new ContextMenuItem(String.Format("View Mode: {0}", "Layout Based View"), (cmi) => { this.DisplayView(Views.Cells); }));

                if (((Views.Calendar & ReportViewerContext.AvailableViews) == Views.Calendar))
                    menuItems.Add(new ContextMenuItem(String.Format("View Mode: {0}", "Calendar"), (cmi) => { this.DisplayView(Views.Calendar); }));

                if(insertLocation < menuItems.Count)
                    menuItems.Insert(insertLocation, ContextMenuItem.SeparatorItem);
            }

            return menuItems.ToArray();
        }

        public void SmartRefreshAction()
        {
            this.previousPageIndex = this.reportContextInfo.ReportViewContext.PageIndex;
            UpdateContextConfiguration();
            UpdateReport(this.dataPager.PageIndex, true);
        }

        private void EnsureGridSelection(ReportGridView gridView, int index)
        {
            if (gridView.AllowMultipleSelection)
                return;

            if (index > -1)
            {
                if (index >= gridView.GridItemCount)
                    index = gridView.GridItemCount;

                bool couldMove = false;
                if (gridView.SelectedIndex != -1)
                {

                    try
                    {
                        couldMove = gridView.CollectionView.MoveCurrentToPosition(index);
                    }
                    catch (Exception)
                    {
                        couldMove = false;
                    }
                }

                if (!couldMove)
                    gridView.ResetSelection();
            }
            else
            {
                gridView.ResetSelection();
            }
        }

        private void InitializeViews()
        {
            if (this.DefaultView == (this.DefaultView & this.reportViews))
            {
                this.currentView = this.DefaultView;
            }
            else
            {
                this.currentView = Views.None;

                if (Views.Data == (this.reportViews & Views.Data))
                    this.currentView = Views.Data;
                else if (Views.Blurb == (this.reportViews & Views.Blurb))
                    this.currentView = Views.Blurb;
                else if (Views.Text == (this.reportViews & Views.Text))
                    this.currentView = Views.Text;
                else if (Views.Cells == (this.reportViews & Views.Cells))
                    this.currentView = Views.Cells;
                else if (Views.Matrix == (this.reportViews & Views.Matrix))
                    this.currentView = Views.Matrix;
                else if (Views.Charts == (this.reportViews & Views.Charts))
                    this.currentView = Views.Charts;
                else if (Views.Tiles == (this.reportViews & Views.Tiles))
                    this.currentView = Views.Tiles;
                else if (Views.Calendar == (this.reportViews & Views.Calendar))
                    this.currentView = Views.Calendar;                
            }

            if (this.reportViewerContext != null)
            {
                this.reportViewerContext.CurrentView = this.currentView;
            }
        }

        private void ResetReport()
        {
            this.reportViewerContext.IsInitialized = false;

            this.reportViewerContext.CurrentView = Views.None;

            this.errorContainer.Visibility = Visibility.Collapsed;
            this.lastException = null;

            this.AutoPagingInfoHost.Visibility = Visibility.Collapsed;

            this.tabReport.Visibility = Visibility.Collapsed;
            this.rebuildingTabs = true;
            this.tabReport.SelectedItem = null;

            this.tabReport.Items.RemoveAll(x => ChartTabPredicate(x));
            this.tabReport.SelectedItem = null; // WPF selects a neighbour of a tab removed while none is selected
            this.rebuildingTabs = false;

            this.tiGrid.Visibility = Visibility.Collapsed;
            this.tiMatrix.Visibility = Visibility.Collapsed;
            this.tiBlurbView.Visibility = Visibility.Collapsed;
            this.tiTextView.Visibility = Visibility.Collapsed;
            this.tiStackedView.Visibility = Visibility.Collapsed;
            this.tiCalendarView.Visibility = Visibility.Collapsed;
            this.tiCellsView.Visibility = Visibility.Collapsed;

            this.selectedTextCells.Clear();

            this.matrixOutputHost.Reset();

            this.blurbList.Visibility = Visibility.Collapsed;
            this.blurbList.DataSource = null;

            this.textModeGrid.Visibility = Visibility.Collapsed;
            this.textModeGrid.DataSource = null;

            this.cellsList.Visibility = Visibility.Collapsed;
            this.cellsList.DataSource = null;

            this.currentView = Views.None;

            this.dataPager.UpdatePager(0, 0, false);

            this.lnkQuickAddColumn.Visibility = Visibility.Collapsed;

            if (this.embeddedFilterEditor != null)
                this.embeddedFilterEditor.Close();

            OnPropertyChanged("IsNoControlVisible");
            OnPropertyChanged("IsSaveReportButtonVisible");
            OnPropertyChanged("IsSaveAsReportButtonVisible");
            OnPropertyChanged("IsSaveSnapshotButtonVisible");
            OnPropertyChanged("GridGroupsVisibility");
            OnPropertyChanged("IsGroupExpanderButtonVisible");
            OnPropertyChanged("AreChartButtonsVisible");
            OnPropertyChanged("IsAddChartButtonVisible");
            OnPropertyChanged("IsRemoveChartButtonVisible");
            OnPropertyChanged("HasMatrix");
            OnPropertyChanged("RuntimeFiltersCount");
            
        }

        protected override void OnPartException(Exception ex)
        {
            if (LocalServicesHelper.SilverApplication != null)
            {
                if (LocalServicesHelper.SilverApplication.IsShutingDown || !LocalServicesHelper.SilverApplication.IsSHMAvailable) return;
            }

            SilverErrorPopup.LogException(ex.Message, ex);
            this.lastException = ex;

            this.tabReport.Visibility = Visibility.Collapsed;
            this.OnPropertyChanged("IsNoControlVisible");

            this.errorContainer.Visibility = Visibility.Visible;
        }
    }
}
