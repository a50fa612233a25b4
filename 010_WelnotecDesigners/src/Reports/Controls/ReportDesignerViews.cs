/*
 * Keeps a list of report views in step with a tab control that holds the report's tabs.
 * UpdateViews rebuilds the list from the context's Show flags in a fixed order and then appends
 * one entry per chart tab; each entry is linked to its tab by matching header text. Selection is
 * mirrored both ways: choosing a list entry selects its tab, and selecting a tab selects its
 * entry. The add button opens a menu of views that are not shown; choosing one sets its flag,
 * inserts it at its place in the fixed order and posts a message on a notification bus, and
 * removal does the reverse. InitializeViews must run before UpdateViews(SilverTabControl), or the
 * list stays empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Charting;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Messaging;

using Action = System.Action;
using Control = System.Windows.Controls.Control;
using ListBox = System.Windows.Controls.ListBox;
using Button = System.Windows.Controls.Button;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using SelectionChangedEventHandler = System.Windows.Controls.SelectionChangedEventHandler;
using RoutedEventArgs = System.Windows.RoutedEventArgs;
using Visibility = System.Windows.Visibility;
using ItemsControl = System.Windows.Controls.ItemsControl;
using FrameworkElement = System.Windows.FrameworkElement;
using ButtonBase = System.Windows.Controls.Primitives.ButtonBase;
using Selector = System.Windows.Controls.Primitives.Selector;
using TabControl = System.Windows.Controls.TabControl;
using TabItem = System.Windows.Controls.TabItem;
using TemplatePartAttribute = System.Windows.TemplatePartAttribute;
using Math = System.Math;

namespace Welnotec.Designers.Reports.Controls
{
    /// <summary>
    /// Report views control.
    /// </summary>
    [TemplatePart(Name = AddViewPartName, Type = typeof(Button))]
    [TemplatePart(Name = ViewListPartName, Type = typeof(ListBox))]
    public class ReportDesignerViews : Control
    {
        #region Constants

        /// <summary>
        /// OnApplyTemplate looks these template parts up by name; a missing part leaves its field
        /// null, and the features tied to it do nothing.
        /// </summary>
        private const string AddViewPartName = "AddView_PART";
        private const string ViewListPartName = "ViewsList_Part";
        /// <summary>
        /// These headers are both the labels shown in the list and the keys used to find tabs, so a
        /// tab is found only if its Header equals this text exactly.
        /// </summary>
        private readonly string DataTabHeader = EnumUtility.GetName(typeof(ReportView), ReportView.Data);
        private readonly string MatrixTabHeader = EnumUtility.GetName(typeof(ReportView), ReportView.Matrix);
        /// <summary>
        /// Unlike the others, this header is a literal, not a ReportView name, so the row summary
        /// tab must carry exactly this text.
        /// </summary>
        private readonly string RowSummaryTabHeader = "Row Summary";
        private readonly string BlurbSummaryTabHeader = EnumUtility.GetName(typeof(ReportView), ReportView.BlurbSummaryFromMatrix);
        private readonly string TextSummaryTabHeader = EnumUtility.GetName(typeof(ReportView), ReportView.TextSummaryFromMatrix);
        private readonly string CellSummaryTabHeader = EnumUtility.GetName(typeof(ReportView), ReportView.CellSummaryFromMatrix);
        private readonly string CalendarSummaryTabHeader = EnumUtility.GetName(typeof(ReportView), ReportView.CalendarSummaryFromMatrix);
        private readonly string TilesTabHeader = EnumUtility.GetName(typeof(ReportView), ReportView.Tiles);

        #endregion

        #region Members

        /// <summary>
        /// Set either from the template in OnApplyTemplate or directly through SetViewsList.
        /// </summary>
        private ListBox viewsList;
        private Button addViewButton;
        private DesignReportContext context;
        /// <summary>
        /// Assigned by UpdateViews(SilverTabControl); while it is null, selection syncing, refresh
        /// and rebuild all return early.
        /// </summary>
        private SilverTabControl viewsController;
        /// <summary>
        /// Created once and never replaced, so a list bound to it stays bound; UpdateViews clears
        /// and refills it in place.
        /// </summary>
        private ObservableCollection<ReportDesignerViewInfo> views;
        /// <summary>
        /// Supplied by the owner; chart tabs are removed only through this handler, and nothing
        /// happens when it is null.
        /// </summary>
        private Action<TabItem> removeChartViewHandler;
        /// <summary>
        /// Supplied by the owner; when it is null, the add menu offers no chart types.
        /// </summary>
        private Action<ChartType> addChartViewHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportDesignerViews"/> class.
        /// </summary>
        public ReportDesignerViews()
        {
            views = new ObservableCollection<ReportDesignerViewInfo>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the remove chart view handler.
        /// </summary>
        /// <value>The remove chart view handler.</value>
        public Action<TabItem> RemoveChartViewHandler
        {
            get { return removeChartViewHandler; }
            set { removeChartViewHandler = value; }
        }

        /// <summary>
        /// Gets or sets the add chart view handler.
        /// </summary>
        /// <value>The add chart view handler.</value>
        public Action<ChartType> AddChartViewHandler
        {
            get { return addChartViewHandler; }
            set { addChartViewHandler = value; }
        }

        /// <summary>
        /// Gets the views.
        /// </summary>
        /// <value>The views.</value>
        public ObservableCollection<ReportDesignerViewInfo> Views
        {
            // This returns the live collection, so any change a caller makes shows up in the bound
            // list at once.
            get { return views; }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Detaching from the previous button first means a second template pass leaves no
            // handler on the old part and adds no second handler.
            if (addViewButton != null) addViewButton.Click -= OnAddViewButtonClick;
            addViewButton = GetTemplateChild(AddViewPartName) as Button;
            if (addViewButton != null) addViewButton.Click += OnAddViewButtonClick;

            if (viewsList != null)
            {
                viewsList.SelectionChanged -= OnSelectedViewChanged;
            }
            viewsList = GetTemplateChild(ViewListPartName) as ListBox;
            if (viewsList != null)
            {
                // The list shows the views collection directly, so adding, inserting and removing
                // views updates it without further calls.
                viewsList.ItemsSource = views;
                viewsList.SelectionChanged += OnSelectedViewChanged;
                // The tab index is copied straight across, so the right entry is picked only when
                // list order and tab order line up; an index of -1 clears the list selection.
                if (viewsController != null &&
                    viewsController.SelectedIndex < views.Count)
                    viewsList.SelectedIndex = viewsController.SelectedIndex;
            }
        }

        /// <summary>
        /// Called when the selected view changed.
        /// </summary>
        private void OnSelectedViewChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null while views is being cleared or rebuilt, and returning here
            // avoids casting null.
            if (viewsController == null || viewsList.SelectedItem == null) return;

            var viewInfo = (ReportDesignerViewInfo) viewsList.SelectedItem;

            //
            // If tab is hidden there is no item
            //
            if (viewInfo.TabItem != null) viewsController.SelectedItem = viewInfo.TabItem;
        }

        /// <summary>
        /// Called when the views controller selection changed.
        /// </summary>
        private void OnViewsControllerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tab selection can change before any list exists, through a template or SetViewsList.
            if (viewsList == null) return;

            //
            // Check for a selected tab.
            //
            var selectedTabItem = viewsController.SelectedItem as TabItem;
            if (selectedTabItem != null)
            {
                // Tabs are matched by reference; a tab with no entry, such as a collapsed one,
                // leaves the list selection as it is.
                foreach (ReportDesignerViewInfo viewInfo in views)
                {
                    if (selectedTabItem.Equals(viewInfo.TabItem))
                    {
                        viewsList.SelectedItem = viewInfo;
                        break;
                    }
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Initializes the views.
        /// </summary>
        public void InitializeViews(DesignReportContext context)
        {
            // Only stores the context; the list is not built until UpdateViews(SilverTabControl)
            // runs with a non-null controller.
            this.context = context;
        }

        /// <summary>
        /// Updates the views.
        /// </summary>
        public void UpdateViews(SilverTabControl viewsController)
        {
            // The handler is detached from the old controller here and attached to the new one at
            // the end of UpdateViews(), so repeated calls never stack handlers; if context is
            // still null, the new controller gets no handler.
            if (this.viewsController != null) this.viewsController.SelectionChanged -= OnViewsControllerSelectionChanged;
            this.viewsController = viewsController;
            UpdateViews();
        }

        /// <summary>
        /// Selects the view.
        /// </summary>
        public void SelectView(ReportDesignerViewInfo view)
        {
            // Setting the list selection raises OnSelectedViewChanged, which selects the matching
            // tab.
            if (viewsList != null) viewsList.SelectedItem = view;
        }

        /// <summary>
        /// The layout's own list of views, for this control is only a resource and gets no template.
        /// </summary>
        internal void SetViewsList(ListBox list)
        {
            // Unlike OnApplyTemplate, this neither sets ItemsSource nor detaches a previous list.
            viewsList = list;
            viewsList.SelectionChanged += OnSelectedViewChanged;
        }

        /// <summary>
        /// Refresh views
        /// </summary>
        public void RefreshViews()
        {
            // All three must be set, because matching views against tabs needs both the list and
            // the controller.
            if (viewsList == null) return;
            if (context == null) return;
            if (viewsController == null) return;

            // Views to drop are gathered first, because removing items from an
            // ObservableCollection while enumerating it throws InvalidOperationException.
            var removeViews = new List<ReportDesignerViewInfo>();
            foreach (var viewInfo in Views)
            {
                // Views are matched to tabs by header text equal to the view label. Any view whose
                // tab no longer exists is removed from the list. Hidden views have no tab and stay.
                if (!viewInfo.IsHidden && null == viewsController.Items.OfType<TabItem>().FirstOrDefault(item => item.Header.Equals(viewInfo.Label)))
                    removeViews.Add(viewInfo);
            }
            // Each Remove raises CollectionChanged, so the bound list drops the entry right away.
            foreach (var viewInfo in removeViews)
                Views.Remove(viewInfo);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Updates the views.
        /// </summary>
        private void UpdateViews()
        {
            if (context == null) return;
            if (viewsController == null) return;

            // The selection index is saved before Clear, which resets it; with no list there is
            // nothing to restore, so 0 is used.
            var currentIndex = viewsList != null ? viewsList.SelectedIndex : 0;
            // Clear resets the list selection to nothing, so OnSelectedViewChanged sees a null
            // item and returns without touching the tabs.
            views.Clear();

            // This order (Data, Matrix, Row Summary, Blurb, Text, Cell, Calendar, Tiles) is the
            // one each Add method rebuilds by counting the flags before its own.
            if (context.ShowDataView) views.Add(BuildDataViewInfo());
            if (context.ShowMatrixView) views.Add(BuildMatrixViewInfo());
            if (context.ShowRowSummaryView) views.Add(BuildRowSummaryViewInfo());
            if (context.ShowBlurbSummaryView) views.Add(BuildBlurbSummaryViewInfo());
            if (context.ShowTextSummaryView) views.Add(BuildTextSummaryViewInfo());
            if (context.ShowCellSummaryView) views.Add(BuildCellSummaryViewInfo());
            if (context.ShowCalendarSummaryView) views.Add(BuildCalendarSummaryViewInfo());
            if (context.ShowTileView) views.Add(BuildTileViewInfo());

            // 
            // Charts
            //
            foreach (
                var chartTabItem in
                    viewsController.Items.OfType<DesignerChartTabItem>().ToArray()
                )
            {
                views.Add(BuildChartViewInfo(chartTabItem));
            }

            if (viewsList != null)
            {
                // Clamped to the new count. For example, index 5 with 3 views becomes 2, and with
                // no views it becomes -1, which clears the selection.
                currentIndex = Math.Min(currentIndex, views.Count - 1);
                viewsList.SelectedIndex = currentIndex;
            }

            // The handler is attached after the list is rebuilt, so the sync handlers only ever
            // see the finished list.
            viewsController.SelectionChanged += OnViewsControllerSelectionChanged;
        }

        /// <summary>
        /// Removes the view.
        /// </summary>
        private void RemoveView(object view)
        {
            // The command parameter must be a ReportDesignerViewInfo; anything else throws
            // InvalidCastException.
            var viewInfo = (ReportDesignerViewInfo)view;
            // If the view is not in the list, the tab is still collapsed and the removal message
            // is still sent.
            var index = views.IndexOf(viewInfo);
            if (index > -1)
            {
                views.RemoveAt(index);
                viewsList.SelectedIndex = 0;
            }

            // The tab is collapsed, not removed, so it stays in the controller's Items, and the
            // Build method can make it visible again when the view is added back.
            if (viewInfo.TabItem != null) viewInfo.TabItem.Visibility = Visibility.Collapsed;
            // Listeners get the view's label, which is its header text.
            SendViewRemovedNotification(viewInfo.Label);
        }

        /// <summary>
        /// Only hands the tab to RemoveChartViewHandler; views itself is not changed here, so the
        /// entry stays until the list is rebuilt or refreshed.
        /// </summary>
        private void RemoveChartView(object view)
        {
            var viewInfo = (ReportDesignerViewInfo)view;
            if (viewInfo.IsChart && RemoveChartViewHandler != null)
            {
                RemoveChartViewHandler(viewInfo.TabItem);
            }
        }

        /// <summary>
        /// Used as the can-execute check of the chart remove command: true only for a view linked
        /// to a tab.
        /// </summary>
        private bool CanRemoveView(object view)
        {
            return view is ReportDesignerViewInfo && ((ReportDesignerViewInfo)view).TabItem != null;
        }

        // data tab
        private void AddDataView()
        {
            // The flag is set first, so the menu no longer offers this view; Data comes first in
            // the fixed order, so it always goes in at index 0.
            context.ShowDataView = true;
            var index = 0;
            views.Insert(index, BuildDataViewInfo());
            // Selecting the new entry also selects its tab, through OnSelectedViewChanged.
            viewsList.SelectedIndex = index;

            // Other parts of the designer learn of the added view from a message sent over the
            // named bus.
            SendViewAddedNotification(DataTabHeader);
        }

        private void AddMatrixView()
        {
            context.ShowMatrixView = true;
            var index = 0;
            // Only Data comes before Matrix, so the index is 1 when Data is shown and 0 otherwise.
            if (context.ShowDataView) index = 1;
            views.Insert(index, BuildMatrixViewInfo());
            viewsList.SelectedIndex = index;

            SendViewAddedNotification(MatrixTabHeader);
        }

        private void AddRowSummaryView()
        {
            context.ShowRowSummaryView = true;
            var index = 0;
            // Each shown view that comes before this one moves the insert point by one; the flag
            // just set is not counted.
            if (context.ShowDataView) index++;
            if (context.ShowMatrixView) index++;
            views.Insert(index, BuildRowSummaryViewInfo());
            viewsList.SelectedIndex = index;

            SendViewAddedNotification(RowSummaryTabHeader);
        }

        private void AddBlurbSummaryView()
        {
            context.ShowBlurbSummaryView = true;
            var index = 0;
            if (context.ShowDataView) index++;
            if (context.ShowMatrixView) index++;
            // For example, with Data and Row Summary shown but Matrix hidden, the index is 2.
            if (context.ShowRowSummaryView) index++;
            views.Insert(index, BuildBlurbSummaryViewInfo());
            viewsList.SelectedIndex = index;

            SendViewAddedNotification(BlurbSummaryTabHeader);
        }

        private void AddTextSummaryView()
        {
            context.ShowTextSummaryView = true;
            var index = 0;
            if (context.ShowDataView) index++;
            if (context.ShowMatrixView) index++;
            if (context.ShowRowSummaryView) index++;
            if (context.ShowBlurbSummaryView) index++;
            // For example, with only Blurb shown among the earlier four, the Text view goes in at
            // index 1.
            views.Insert(index, BuildTextSummaryViewInfo());
            viewsList.SelectedIndex = index;

            SendViewAddedNotification(TextSummaryTabHeader);
        }

        private void AddCellSummaryView()
        {
            context.ShowCellSummaryView = true;
            var index = 0;
            if (context.ShowDataView) index++;
            if (context.ShowMatrixView) index++;
            if (context.ShowRowSummaryView) index++;
            if (context.ShowBlurbSummaryView) index++;
            if (context.ShowTextSummaryView) index++;
            // The same count as above, with Text Summary added to the views counted before this
            // one.
            views.Insert(index, BuildCellSummaryViewInfo());
            viewsList.SelectedIndex = index;

            SendViewAddedNotification(CellSummaryTabHeader);
        }

        private void AddCalendarSummaryView()
        {
            context.ShowCalendarSummaryView = true;
            var index = 0;
            if (context.ShowDataView) index++;
            if (context.ShowMatrixView) index++;
            if (context.ShowRowSummaryView) index++;
            if (context.ShowBlurbSummaryView) index++;
            if (context.ShowTextSummaryView) index++;
            if (context.ShowCellSummaryView) index++;
            // Six flags come before Calendar in the fixed order; each flag that is set moves the
            // index by one.
            views.Insert(index, BuildCalendarSummaryViewInfo());
            viewsList.SelectedIndex = index;

            SendViewAddedNotification(CalendarSummaryTabHeader);
        }

        private void AddTileView()
        {
            context.ShowTileView = true;
            var index = 0;
            if (context.ShowDataView) index++;
            if (context.ShowMatrixView) index++;
            if (context.ShowRowSummaryView) index++;
            if (context.ShowBlurbSummaryView) index++;
            if (context.ShowTextSummaryView) index++;
            if (context.ShowCellSummaryView) index++;
            if (context.ShowCalendarSummaryView) index++;
            // All seven earlier flags are counted, and chart entries come after Tiles, so Tiles is
            // inserted in front of any charts.
            views.Insert(index, BuildTileViewInfo());
            viewsList.SelectedIndex = index;

            SendViewAddedNotification(TilesTabHeader);
        }

        /// <summary>
        /// Called when adding a view button is clicked.
        /// </summary>
        internal void OnAddViewButtonClick(object sender, RoutedEventArgs e)
        {
            // With no context the flags cannot be read, so no menu is shown.
            if (context == null) return;

            var items = new List<ContextMenuItem>();
            // A view is offered only while its flag is off; Calendar and Tiles also need
            // CanUseCalendar and CanUseTiles to be true.
            if (!context.ShowDataView)
                items.Add(new ContextMenuItem(DataTabHeader, menuItem => AddDataView()));
            if (!context.ShowMatrixView)
                items.Add(new ContextMenuItem(MatrixTabHeader, menuItem => AddMatrixView()));
            if (!context.ShowRowSummaryView)
                items.Add(new ContextMenuItem(RowSummaryTabHeader, menuItem => AddRowSummaryView()));
            if (!context.ShowBlurbSummaryView)
                items.Add(new ContextMenuItem(BlurbSummaryTabHeader, menuItem => AddBlurbSummaryView()));
            if (!context.ShowTextSummaryView)
                items.Add(new ContextMenuItem(TextSummaryTabHeader, menuItem => AddTextSummaryView()));
            if (!context.ShowCellSummaryView)
                items.Add(new ContextMenuItem(CellSummaryTabHeader, menuItem => AddCellSummaryView()));
            if (!context.ShowCalendarSummaryView && context.CanUseCalendar)
                items.Add(new ContextMenuItem(CalendarSummaryTabHeader, menuItem => AddCalendarSummaryView()));
            if (!context.ShowTileView && context.CanUseTiles)
                items.Add(new ContextMenuItem(TilesTabHeader, menuItem => AddTileView()));
            // Chart types are offered only when the preview has client group-by or subtotal
            // entries and a handler exists to create the chart tab.
            if ((context.Preview.ClientGroupBy.Length > 0 || context.Preview.SubTotals.Length > 0) && AddChartViewHandler != null)
            {
                var chartItems = new List<ContextMenuItem>();
                foreach (var kvp in ChartHost.KnownCharts)
                    chartItems.Add(new ContextMenuItem(kvp.Value, menuItem => AddChartViewHandler(kvp.Key)));

                if (chartItems.Count > 0)
                {
                    // When there are no other choices, the chart types go at the top level instead
                    // of under a "Charts" submenu.
                    if (items.Count == 0)
                    {
                        items.AddRange(chartItems); 
                    }
                    else
                    {
                        items.Add(new ContextMenuItem("Charts", chartItems.ToArray()));
                    }
                }
            }
            // The menu is shown below the clicked element even when there are no items in it.
            new ContextMenuView(items.ToArray())
                    {
                        Highlighted = true,
                        AutoHideMenu = true,
                        AutoCloseMenu = true
                    }.ShowAtBottom (sender as FrameworkElement);
        }

        //
        // Builders.
        //
        private ReportDesignerViewInfo BuildDataViewInfo()
        {
            // Finding the tab also makes it visible again if an earlier removal collapsed it. Data
            // is not removable and gets no remove command.
            var tabItem = GetTabItemByHeader(DataTabHeader);
            if (null != tabItem) tabItem.Visibility = Visibility.Visible;
            return new ReportDesignerViewInfo
            {
                Label = DataTabHeader,
                IsRemovable = false,
                TabItem = tabItem
            };
        }

        private ReportDesignerViewInfo BuildMatrixViewInfo()
        {
            var tabItem = GetTabItemByHeader(MatrixTabHeader);
            if (null != tabItem) tabItem.Visibility = Visibility.Visible;
            // The removal runs first and then clears the flag, so the add menu offers Matrix
            // again; the same pattern is used for each removable fixed view.
            var removeCommand = new DelegateCommand(
                args =>
                {
                    RemoveView(args);
                    context.ShowMatrixView = false;
                });

            return new ReportDesignerViewInfo
            {
                Label = MatrixTabHeader,
                IsRemovable = true,
                TabItem = tabItem, 
                RemoveCommand = removeCommand
            };
        }

        private ReportDesignerViewInfo BuildRowSummaryViewInfo()
        {
            var tabItem = GetTabItemByHeader(RowSummaryTabHeader);
            if (null != tabItem) tabItem.Visibility = Visibility.Visible;
            var removeCommand = new DelegateCommand(
                args =>
                {
                    RemoveView(args);
                    context.ShowRowSummaryView = false;
                });

            return new ReportDesignerViewInfo
            {
                Label = RowSummaryTabHeader, 
                IsRemovable = true, 
                TabItem = tabItem, 
                RemoveCommand = removeCommand
            };
        }

        private ReportDesignerViewInfo BuildBlurbSummaryViewInfo()
        {
            var tabItem = GetTabItemByHeader(BlurbSummaryTabHeader);
            if (null != tabItem) tabItem.Visibility = Visibility.Visible;
            var removeCommand = new DelegateCommand(
                args =>
                {
                    RemoveView(args);
                    context.ShowBlurbSummaryView = false;
                });

            return new ReportDesignerViewInfo
            {
                Label = BlurbSummaryTabHeader, 
                IsRemovable = true, 
                TabItem = tabItem, 
                RemoveCommand = removeCommand
            };
        }

        private ReportDesignerViewInfo BuildTextSummaryViewInfo()
        {
            var tabItem = GetTabItemByHeader(TextSummaryTabHeader);
            if (null != tabItem) tabItem.Visibility = Visibility.Visible;
            var removeCommand = new DelegateCommand(
                args=>
                {
                    RemoveView(args);
                    context.ShowTextSummaryView = false;
                });

            return new ReportDesignerViewInfo
            {
                Label = TextSummaryTabHeader, 
                IsRemovable = true, 
                TabItem = tabItem, 
                RemoveCommand = removeCommand
            };
        }

        private ReportDesignerViewInfo BuildCellSummaryViewInfo()
        {
            var tabItem = GetTabItemByHeader(CellSummaryTabHeader);
            if (null != tabItem) tabItem.Visibility = Visibility.Visible;
            var removeCommand = new DelegateCommand(
                args =>
                {
                    RemoveView(args);
                    context.ShowCellSummaryView = false;
                });

            return new ReportDesignerViewInfo
            {
                Label = CellSummaryTabHeader, 
                IsRemovable = true, 
                TabItem = tabItem, 
                RemoveCommand = removeCommand
            };
        }

        private ReportDesignerViewInfo BuildCalendarSummaryViewInfo()
        {
            var tabItem = GetTabItemByHeader(CalendarSummaryTabHeader);
            if (null != tabItem) tabItem.Visibility = Visibility.Visible;
            var removeCommand = new DelegateCommand(
                args =>
                {
                    RemoveView(args);
                    context.ShowCalendarSummaryView = false;
                });

            return new ReportDesignerViewInfo
            {
                Label = CalendarSummaryTabHeader, 
                IsRemovable = true, 
                TabItem = tabItem, 
                RemoveCommand = removeCommand
            };
        }

        private ReportDesignerViewInfo BuildChartViewInfo(TabItem tabItem)
        {
            // The chart tab comes straight from the controller, so the entry's label is its header
            // and no lookup is needed.
            tabItem.Visibility = Visibility.Visible;
            // Removal goes through RemoveChartView, and it is enabled only while the entry has a
            // tab.
            var removeCommand = new DelegateCommand(RemoveChartView, CanRemoveView);

            return new ReportDesignerViewInfo
            {
                Label = tabItem.Header.ToString(),
                IsRemovable = true,
                IsChart = true,
                TabItem = tabItem, 
                RemoveCommand = removeCommand
            };
        }

        /// <summary>
        /// Tiles has no tab: it is marked hidden with a null TabItem, so selecting it leaves the
        /// tabs unchanged, RefreshViews keeps it, and its flag alone records that it is shown.
        /// </summary>
        private ReportDesignerViewInfo BuildTileViewInfo()
        {
            var removeCommand = new DelegateCommand(
                args =>
                {
                    RemoveView(args);
                    context.ShowTileView = false;
                });

            return new ReportDesignerViewInfo
            {
                Label = TilesTabHeader, 
                IsRemovable = true, 
                IsHidden = true, 
                RemoveCommand = removeCommand
            };
        }

        /// <summary>
        /// Gets the tab item by header.
        /// </summary>
        /// <param name="header">The header.</param>
        /// <returns></returns>
        private TabItem GetTabItemByHeader(string header)
        {
            // Returns the first tab whose Header equals the text, or null when none matches. Every
            // item is cast to TabItem, so an item of any other type throws.
            TabItem tabItem = null;
            foreach (TabItem item in viewsController.Items)
            {
                if (item.Header.Equals(header))
                {
                    tabItem = item;
                    break;
                }
            }
            return tabItem;
        }

        private void SendViewRemovedNotification(string viewName)
        {
            // The bus is looked up by name on each call, and the message marks the label as
            // removed.
            var nbus = NotificationBusRepository.GetBus("ReportDesigner Internal Notification Bus");
            nbus.Send(new ReportDesignerViewChangeMessage { Label = viewName, IsRemoved = true });
        }

        private void SendViewAddedNotification(string viewName)
        {
            var nbus = NotificationBusRepository.GetBus("ReportDesigner Internal Notification Bus");
            // Same bus as the removal message, with IsAdded set instead of IsRemoved.
            nbus.Send(new ReportDesignerViewChangeMessage { Label = viewName, IsAdded = true });
        }
    }

    #endregion
}
