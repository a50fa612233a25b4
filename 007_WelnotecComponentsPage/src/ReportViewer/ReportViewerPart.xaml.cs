/*
 * Shows one server-side report in one of several views (grid, matrix, charts, tiles, blurb, text,
 * calendar, cells) and drives its loading through a ReportContextInfo. The constructor builds the
 * header and hooks the grid and tab events; InitializePart then attaches a context, copies page
 * filters and matrix limits into its configuration and loads the report unless the part is in
 * design mode, drill-down mode or collapsed. Server work runs on the reporting thread pool through
 * RunReportingAsync, which shows busy and hands the result to the UI thread, where the context's
 * ReportViewContext* events trigger rendering. Drill-down viewers skip the page setup and load the
 * rows of an intersection, tile or calendar period from a context built on the parent's.
 */
namespace Welnotec.Components.Page.ReportViewer
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Threading;
    using NorbeTix.UI;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Controls.Charting;
    using NorbeTix.UI.Controls.Matrix;
    using NorbeTix.UI.Core;
    using NorbeTix.UI.Core.FormDesignerModel;
    using NorbeTix.UI.Dialogs;
    using NorbeTix.UI.Export;
    using NorbeTix.UI.LocalServices;
    using DecisionsFramework.Design.ConfigurationStorage;
    using DecisionsFramework.Design.ConfigurationStorage.Attributes;
    using DecisionsFramework.Design.Page;
    using DecisionsFramework.Design.Page.Layouts;
    using DecisionsFramework.Design.Properties;
    using DecisionsFramework.Design.Properties.Attributes;
    using DecisionsFramework.Design.Report;
    using DecisionsFramework.Design.Report.Matrix;
    using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
    using DecisionsFramework.Design.Report.Service.Comunication;
    using DecisionsFramework.Design.Report.SubcalcFields;
    using DecisionsFramework.ServiceLayer.Services.ContextData;
    using DecisionsFramework.ServiceLayer.Utilities;
    using DecisionsFramework.SL;
    using DecisionsFramework.Data.DataTypes;
    using DecisionsFramework.Design;
    using DecisionsFramework.Design.Report.Calendar;
    using DecisionsFramework.Design.Report.Tiles;
    using NorbeTix.UI.Contexts;
    using NorbeTix.UI.Controls.PropertyGrid;
    using NorbeTix.UI.Providers;
    using NorbeTix.UI.Utilities;
    using Welnotec.Controls.Actions.Interfaces;
    using Welnotec.Components.Page.ReportViewer.Controls;
    using Welnotec.Controls.ReportDesigner;
    using static NorbeTix.UI.SilverServices;

    /// <summary>
    /// Main part of the report viewer: the visual tree (ReportViewerPart.xaml and the header layout),
    /// the settings that the other partial files read, and the loading of the report context. The
    /// configuration, actions menu, view rendering and refresh events are in ReportViewerPart.Configuration.cs,
    /// ReportViewerPart.Actions.cs, ReportViewerPart.Rendering.cs and ReportViewerPart.Events.cs.
    /// </summary>
    public partial class ReportViewerPart
    {
        #region Fields

        // Header layout elements (ToolbarLayout or PanelLayout), taken over by LoadHeaderLayout.
        internal ActionViewBar actionBar;
        /// <summary>
        /// The view selector of the current header layout; LoadHeaderLayout replaces it and moves
        /// the ReportSelectorLoaded subscription from the old instance to the new one.
        /// </summary>
        internal ReportSelectorView reportViewSelector;
        internal IncrementalSearch incrementalSearch;
        /// <summary>
        /// The report selector this part is subscribed to; kept so that OnReportSelectorLoaded can
        /// detach ReportSelected and SnapshotSelected from the previous selector before taking a
        /// new one, so a selection is not handled twice.
        /// </summary>
        private IReportSelector reportSelector;
        /// <summary>
        /// Null until LoadHeaderLayout has run once; it is set to true at the end of each header
        /// build.
        /// </summary>
        private bool? loadToolbarLayout;

        /// <summary>
        /// The grid rows; both RefreshGridDataSource overloads edit this collection in place
        /// (remove, insert, move, replace) instead of assigning a new one, so a bound view gets
        /// per-item change notifications rather than a reset.
        /// </summary>
        private ObservableCollection<ReportRow> gridDataSource = new ObservableCollection<ReportRow>();
        /// <summary>
        /// The row last selected in the grid or the text grid, set by OnGridSelectedRowChanged.
        /// </summary>
        private ReportRow gridRowIndexSettings;
        private ChartSource chartSource;
        private ReportPreviewToolTipLayer previewLayer;
        private FrameworkElement previewControl;
        /// <summary>
        /// Stopped while the user drags or resizes in the grid
        /// (OnGridMouseOperationProgressChanged) and handed back to UpdateRefreshTimer when the
        /// mouse operation ends.
        /// </summary>
        private DispatcherTimer autoRefreshTimer;
        /// <summary>
        /// Debounced RefreshData, created in the constructor with intervalBetweenEvents; the
        /// IntervalBetweenEvents setter updates its interval on the fly.
        /// </summary>
        private TemporizedAction temporizedRefreshAction;
        /// <summary>
        /// Debounce for the text grid selection; each selection change restarts it and only its
        /// tick copies the selected cells.
        /// </summary>
        private DispatcherTimer textModeSelectionChangedTimer;
        /// <summary>
        /// The page index given to the last LoadReport(int) call.
        /// </summary>
        private int dataSourcePageIndex;
        /// <summary>
        /// The component id as text, written into Configuration.ComponentId on every load so the
        /// stored grid settings are keyed by this part; it is taken again in ReadComplete because
        /// reading settings can change ComponentId.
        /// </summary>
        private string settingsIdPart;
        private bool showAllReportDefinedViews;

        // Drill down state, set by InitializeDrillDownMode.
        private bool isInDrillDownMode;
        /// <summary>
        /// Intersection of a matrix or aggregation drill; used only when neither drillTileId nor
        /// drillDateStart is set.
        /// </summary>
        private IntersectionData drillIntersection;
        /// <summary>
        /// Passed with drillIntersection to LoadReportIntersectionDataAsync to pick matrix or
        /// aggregation intersection data.
        /// </summary>
        private bool drillUseMatrix;
        /// <summary>
        /// A non-null tile id makes LoadReportIntersectionData load tile rows, ahead of the
        /// calendar and intersection cases.
        /// </summary>
        private string drillTileId;
        private string drillTileName;
        /// <summary>
        /// A value here selects the calendar drill when no tile id is set.
        /// </summary>
        private DateTime? drillDateStart;
        /// <summary>
        /// End of the calendar drill period; when it has no value LoadReportIntersectionData uses
        /// drillDateStart as the end too.
        /// </summary>
        private DateTime? drillDateEnd;

        protected bool ignoreContextForBlurbVisibility;
        protected bool ignoreContextForTextVisibility;
        protected bool ignoreContextForCellsVisibility;

        // Settings (the properties are in ReportViewerPart.cs and below).
        private OptionShowMode showGroupExpanderMode = OptionShowMode.Button;
        private bool showGroupingOptionsInTextView;
        private bool showOnlyGroupValueInTextView;
        private PreviewDisplayMode previewDisplayMode = PreviewDisplayMode.None;
        /// <summary>
        /// Default preview size in device-independent pixels: 300 wide.
        /// </summary>
        private double previewWidth = 300;
        /// <summary>
        /// Default preview height: 200.
        /// </summary>
        private double previewHeight = 200;
        private double actionHeight = 30;
        private bool previewShowActions = true;
        private int displayColumns = 1;
        private bool showActionBar;
        private int minPrimaryActions;
        private int minSecondaryActions;
        private MatrixCellSizeMode columnSizeMode;
        private double minimumColumnWidth;
        private double columnDesiredWidth;
        private MatrixCellSizeMode rowSizeMode;
        private double minimumRowHeight;
        private double rowDesiredHeight;
        private MatrixCellSizeMode itemSizeMode;
        private double itemWidth;
        private double itemHeight;
        /// <summary>
        /// Matrix items placed across one intersection; starts at 1.
        /// </summary>
        private int itemsAcrossIntersection = 1;
        /// <summary>
        /// Nullable: InitializePart copies it into the context configuration and applies
        /// MatrixMaxRows and MatrixMaxColumns only when it is exactly true, so null and false both
        /// leave the limits unset.
        /// </summary>
        private bool? limitMatrixRowsAndColumns;
        /// <summary>
        /// Matrix limits of 100 rows by 100 columns, used only when limitMatrixRowsAndColumns is
        /// true and the value is above zero.
        /// </summary>
        private int matrixMaxRows = 100;
        private int matrixMaxColumns = 100;
        private bool textModeShowLinkOnHover;
        private bool allowCellsGroupCollapse;
        private bool showCellsActionBar;
        private int cellsMinPrimaryActions;
        private int cellsMinSecondaryActions;
        private CalendarViewMode[] calendarViewModes;
        private string defaultCalendarView;
        private bool isCalendarNavigationBarVisible = true;
        /// <summary>
        /// Calendar defaults: 30-minute slots shown from hour 8 to hour 18, handed to the calendar
        /// layout by RenderCalendarView.
        /// </summary>
        private int calendarTimeInterval = 30;
        private int calendarStartHour = 8;
        private int calendarEndHour = 18;
        private DayOfWeek[] workingCalendarDays;
        private bool autoRefresh;
        private TimeSpan autoRefreshInterval;

        private OptionShowMode showRefreshButton = OptionShowMode.Button;
        private OptionShowMode showExportButton = OptionShowMode.Button;
        private OptionShowMode showFavoriteButton = OptionShowMode.Button;
        private OptionShowMode showRteButton = OptionShowMode.Button;
        private bool showSearch = true;
        private bool showGroupActionsButton;
        private bool allowGroupActions;
        private bool allowReportSelection = true;
        /// <summary>
        /// The embedded filter panel starts hidden; ShowRuntimeEditableFilters makes it visible and
        /// the panel's Closed handler collapses it again.
        /// </summary>
        private Visibility isEmbeddedFilterEditorVisible = Visibility.Collapsed;
        private string designTimeInfoText = string.Empty;
        private bool isStructureChanged;
        private int cellsDisplayColumns = 1;
        private bool useCellsAlternatedBackground;
        private DesignerColor cellsNormalBackground;
        private DesignerColor cellsAlternateBackground;
        private bool filterActions;
        private string[] actionCategoriesToShow;
        private bool filterActionsByName;
        private string[] actionNamesToShow;

        /// <summary>
        /// The view the part opens in; StartDrillDown overwrites it with the view requested for the
        /// drill.
        /// </summary>
        private Views defaultView = Views.Data;
        /// <summary>
        /// Form keeps the toolbar layout and shows runtime filters in a dialog; any other mode
        /// switches to the panel layout, which holds the embedded filter editor.
        /// </summary>
        private ShowFiltersMode showFiltersMode = ShowFiltersMode.Form;
        /// <summary>
        /// No means the grid's column, group and sort changes are neither saved nor pushed to the
        /// context by OnGridSettingsChanged.
        /// </summary>
        private SettingsSaveMode saveGridSettingsMode = SettingsSaveMode.No;
        private SettingsSaveMode saveSelectedReportMode = SettingsSaveMode.No;
        protected string defaultReportId;
        private string defaultReportName;
        private string defaultFolderID;
        private Views dataDrillView = Views.Data;
        private NavigateBehavior gridModeNavigateBehavior = NavigateBehavior.Default;
        private bool gridModeShowLinkOnHover;
        private bool allowGrouping = true;
        private bool allowFiltering = true;
        private bool showOnlyGroupValue;
        private string noDataMessage;
        private bool collapseGroupsOnLoading;
        private bool hideSilverpartHeader;
        private bool refreshOnTreeChange;
        private bool refreshOnCurrentFolderChange;
        private bool refreshOnAnyFolderChange;
        private bool refreshOnContainedEntityChange;
        /// <summary>
        /// Refresh by folder is the only refresh trigger on by default.
        /// </summary>
        private bool refreshReportByFolder = true;
        private bool refreshReportByKey;
        private bool refreshReportByFolderAndKey;
        private string[] refreshReportKeys;
        /// <summary>
        /// Bus events arriving within 5 seconds of each other are merged into one RefreshData by
        /// temporizedRefreshAction.
        /// </summary>
        private TimeSpan intervalBetweenEvents = TimeSpan.FromSeconds(5);

        #endregion

        #region Constructor

        public ReportViewerPart()
        {
            // InitializeComponent must run first: every later line uses named elements from the
            // XAML (LayoutRoot, grid, tabReport, headerHost, matrixOutputHost).
            InitializeComponent();
            this.ComponentName = "Report Viewer";
            this.Title = this.ComponentName;

            // All eight views start enabled; the ReportViews setting narrows the set and the
            // Is*ViewEnabled flags follow from these bits.
            this.reportViews = Views.Data | Views.Matrix | Views.Charts | Views.Tiles | Views.Blurb | Views.Text | Views.Calendar | Views.Cells;
            this.viewSwitchMode = ViewSwitchMode.Button;
            this.showReportSaveButton = OptionShowMode.None;
            this.showChartButtonsMode = OptionShowMode.None;
            this.selectedTextCells = new List<ReportTextCellModel>();
            // Read from ComponentId at construction; ReadComplete reads it again once stored
            // settings have been applied.
            this.settingsIdPart = this.ComponentId.ToString();

            // The context has to exist before LoadHeaderLayout, because the header controls bind
            // to the path ReportViewerContext resolved against the DataContext set on the next
            // line.
            this.ReportViewerContext = new ReportViewerContext();
            // Bindings without an explicit Source inside LayoutRoot, such as
            // IsEmbeddedFilterEditorVisible and ReportViewerContext.ShowViewsSwitchControls,
            // resolve against this part.
            this.LayoutRoot.DataContext = this;
            // The constructor always builds the Form layout here, since showFiltersMode still has
            // its Form default; InitializePart rebuilds the header when the page definition sets
            // another mode.
            LoadHeaderLayout();

            // The main grid and the text grid share one selection handler; it records the selected
            // row and, when the text grid is shown, restarts the selection debounce.
            this.grid.SelectedRowChanged += OnGridSelectedRowChanged;
            // These two are delegate properties rather than events, so assigning them replaces any
            // handler set before.
            this.grid.SelectedRowActionsLoaded = OnSelectedRowActionsLoaded;
            this.grid.SelectedRowsActionsLoaded = OnSelectedRowsActionsLoaded;
            // Lets the auto refresh pause during grid drags and resizes.
            this.grid.MouseOperationProgressChanged += OnGridMouseOperationProgressChanged;
            this.textModeGrid.SelectedRowChanged += OnGridSelectedRowChanged;
            // User tab picks switch the current view; tab changes made by code are filtered out in
            // the handler.
            this.tabReport.SelectionChanged += OnTabReportSelectionChanged;
            // A matrix cell opens the rows behind it, as in the matrix part.
            this.matrixOutputHost.CellDataLoader = i => DataDrillDown.ShowData(this.reportContextInfo, i, true, this.DataDrillView, this.GridModeNavigateBehavior);

            // Event driven refreshes are collapsed into one reload per IntervalBetweenEvents.
            this.temporizedRefreshAction = new TemporizedAction(RefreshData) { Interval = this.intervalBetweenEvents };
            // 300 ms quiet period: selection changes closer together than this end in a single
            // tick.
            this.textModeSelectionChangedTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
            this.textModeSelectionChangedTimer.Tick += OnTextModeSelectionChangedTick;
        }

        /// <summary>
        /// The header is the toolbar layout; the inline filter modes need the embedded filter editor,
        /// which only the panel layout holds.
        /// </summary>
        private void LoadHeaderLayout()
        {
            // Rebuilding the header drops the old selector; detaching here keeps the discarded
            // layout from still raising ReportSelectorLoaded into this part.
            if (this.reportViewSelector != null)
                this.reportViewSelector.ReportSelectorLoaded -= OnReportSelectorLoaded;

            // Form mode uses ToolbarLayout, which has no embedded filter editor, so the field is
            // cleared; every other mode uses PanelLayout, which provides one.
            if (this.showFiltersMode == ShowFiltersMode.Form)
            {
                ToolbarLayout layout = new ToolbarLayout();
                this.headerHost.Content = layout;
                this.actionBar = layout.ActionBar;
                this.dataPager = layout.DataPager;
                this.reportViewSelector = layout.ReportViewSelector;
                this.embeddedFilterEditor = null;
                // The view change bar, action bar and view selector all get ReportViewerContext
                // through BindToContext, so the current view and favorite state reach them from
                // one object.
                BindToContext(layout.ViewChangeBar);
                // The view switch buttons follow ReportViewerContext.ShowViewsSwitchControls,
                // resolved through the part's DataContext.
                layout.SetBinding(ToolbarLayout.ShowViewsChangeControlsProperty, new Binding("ReportViewerContext.ShowViewsSwitchControls"));
            }
            else
            {
                PanelLayout layout = new PanelLayout();
                this.headerHost.Content = layout;
                this.actionBar = layout.ActionBar;
                this.dataPager = layout.DataPager;
                this.reportViewSelector = layout.ReportViewSelector;
                this.embeddedFilterEditor = layout.EmbeddedFilterEditor;
                // The embedded filter editor is hidden or shown through
                // IsEmbeddedFilterEditorVisible rather than directly.
                this.embeddedFilterEditor.SetBinding(UIElement.VisibilityProperty, new Binding("IsEmbeddedFilterEditorVisible"));
                BindToContext(layout.ViewChangeBar);
                layout.SetBinding(PanelLayout.ShowViewsChangeControlsProperty, new Binding("ReportViewerContext.ShowViewsSwitchControls"));
            }

            BindToContext(this.actionBar);
            BindToContext(this.reportViewSelector);
            // Search and the group expander toggle are taken from whichever action bar was just
            // built, so they point at the live header after a rebuild.
            this.incrementalSearch = this.actionBar.incrementalSearch;
            this.toggleExpandGroups = this.actionBar.toggleExpandGroups;
            // Each rebuild hooks the new bar's buttons; the buttons of a replaced bar go out of
            // the visual tree with it.
            HookActionBar(this.actionBar);
            this.reportViewSelector.ReportSelectorLoaded += OnReportSelectorLoaded;
            this.reportViewSelector.SetBinding(UIElement.VisibilityProperty, new Binding("IsReportSelectorVisible"));
            // When the selector already exists it may have loaded before the subscription above,
            // so the handler is called directly; OnReportSelectorLoaded detaches the previous
            // selector's events first, so a repeated call does not double them.
            if (this.reportViewSelector.ReportSelector != null)
                OnReportSelectorLoaded(this.reportViewSelector, EventArgs.Empty);
            this.loadToolbarLayout = true;
        }

        /// <summary>
        /// The toolbar's buttons run the part's actions; each is shown as its visibility property
        /// (from the Show* settings) says.
        /// </summary>
        private void HookActionBar(ActionViewBar bar)
        {
            // Every button gets a click action and a Visibility binding with Source set to this
            // part, so the binding works whatever DataContext the header has; the bound properties
            // are raised by the Show* setters.
            HookButton(bar.btnExport, "IsExportButtonVisible", delegate { Export(); });
            HookButton(bar.bnRefresh, "IsRefreshButtonVisible", delegate { RefreshData(); });
            HookButton(bar.bnEdit, "IsRTEButtonVisible", delegate { ShowRTEFilters(); });
            // The edit filters button shows a count badge taken from RuntimeFiltersCount.
            bar.bnEdit.SetBinding(RVSPHeaderButton.CountProperty, new Binding("RuntimeFiltersCount") { Source = this });
            HookButton(bar.btnSave, "IsSaveReportButtonVisible", delegate { SaveReportDefinition(); });
            HookButton(bar.bnClearSettings, "ClearSettingsVisibility", delegate { DiscardReportChanged(); });
            HookButton(bar.bnSaveSnapshot, "IsSaveSnapshotButtonVisible", delegate { SaveSnapshot(); });
            HookButton(bar.btnAddChart, "IsAddChartButtonVisible", OnAddChartClick);
            HookButton(bar.btnRemoveChart, "IsRemoveChartButtonVisible", OnRemoveChartClick);
            // The add and remove chart buttons sit in one panel whose visibility follows
            // AreChartButtonsVisible, on top of each button's own visibility.
            bar.chartButtonsPanel.SetBinding(UIElement.VisibilityProperty, new Binding("AreChartButtonsVisible") { Source = this });
            HookButton(bar.toggleExpandGroups, "IsGroupExpanderButtonVisible", delegate { ToggleGridGroups(); });
            bar.toggleSelection.SetBinding(UIElement.VisibilityProperty, new Binding("IsGroupActionsButtonVisible") { Source = this });
            // TwoWay: checking the toggle writes AllowGroupActions, whose setter switches the grid
            // to multiple selection; setting the property from code moves the toggle back.
            bar.toggleSelection.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("AllowGroupActions") { Source = this, Mode = BindingMode.TwoWay });
            // The toggle tooltip follows ToggleSelectionToolTipText, raised again each time
            // AllowGroupActions changes.
            bar.toggleSelection.SetBinding(ToolTipService.ToolTipProperty, new Binding("ToggleSelectionToolTipText") { Source = this });
        }

        /// <summary>
        /// Adds the click handler and binds Visibility to the named property of this part; the
        /// property has to be of type Visibility, since no converter is given.
        /// </summary>
        private void HookButton(System.Windows.Controls.Primitives.ButtonBase button, string visibilityProperty, RoutedEventHandler click)
        {
            button.Click += click;
            button.SetBinding(UIElement.VisibilityProperty, new Binding(visibilityProperty) { Source = this });
        }

        /// <summary>
        /// A null control is skipped; the binding has no Source, so it resolves against the
        /// control's inherited DataContext.
        /// </summary>
        private static void BindToContext(ReportViewerContextControl control)
        {
            if (control != null)
                control.SetBinding(ReportViewerContextControl.ReportViewerContextProperty, new Binding("ReportViewerContext"));
        }

        #endregion

        #region Settings

        /// <summary>
        /// A flags value: each bit enables one view, and the view tabs and switch buttons read the
        /// Is*ViewEnabled flags computed from it.
        /// </summary>
        [PropertyClassification(0, "Views", new string[] { "View" })]
        [WritableValue]
        public Views ReportViews
        {
            get { return this.reportViews; }
            set
            {
                // An equal value returns early, so none of the eight change notifications fire.
                if (this.reportViews == value) return;
                this.reportViews = value;
                // Each Is*ViewEnabled flag is derived from these bits and has no setter of its
                // own, so all of them are raised here; for example going from Data|Matrix to
                // Data|Charts flips IsMatrixViewEnabled to false and IsChartViewEnabled to true.
                OnPropertyChanged("ReportViews");
                OnPropertyChanged("IsGridViewEnabled");
                OnPropertyChanged("IsMatrixViewEnabled");
                OnPropertyChanged("IsChartViewEnabled");
                OnPropertyChanged("IsBlurbViewEnabled");
                OnPropertyChanged("IsTextViewEnabled");
                OnPropertyChanged("IsCalendarViewEnabled");
                OnPropertyChanged("IsCellsViewEnabled");
            }
        }

        [PropertyClassification(1, "Default View", new string[] { "View" })]
        [WritableValue]
        public Views DefaultView
        {
            get { return this.defaultView; }
            // No equality check, so every set raises DefaultView, even with the same value.
            set { this.defaultView = value; OnPropertyChanged("DefaultView"); }
        }

        [PropertyClassification(2, "Switch Views As", new string[] { "View" })]
        [WritableValue]
        public ViewSwitchMode ViewSwitchMode
        {
            get { return this.viewSwitchMode; }
            set { this.viewSwitchMode = value; OnPropertyChanged("ViewSwitchMode"); }
        }

        /// <summary>
        /// Bit test on the ReportViews flags: with reportViews = Data|Matrix, (reportViews &amp;
        /// Data) equals Data, so this is true, while IsChartViewEnabled gives false.
        /// </summary>
        [PropertyHidden] public bool IsGridViewEnabled { get { return (this.reportViews & Views.Data) == Views.Data; } }
        [PropertyHidden] public bool IsMatrixViewEnabled { get { return (this.reportViews & Views.Matrix) == Views.Matrix; } }
        [PropertyHidden] public bool IsChartViewEnabled { get { return (this.reportViews & Views.Charts) == Views.Charts; } }
        [PropertyHidden] public bool IsBlurbViewEnabled { get { return (this.reportViews & Views.Blurb) == Views.Blurb; } }
        [PropertyHidden] public bool IsTextViewEnabled { get { return (this.reportViews & Views.Text) == Views.Text; } }
        [PropertyHidden] public bool IsCalendarViewEnabled { get { return (this.reportViews & Views.Calendar) == Views.Calendar; } }
        [PropertyHidden] public bool IsCellsViewEnabled { get { return (this.reportViews & Views.Cells) == Views.Cells; } }

        /// <summary>
        /// The report loaded when nothing else has chosen one; InitializePart uses it only while
        /// the context has no ReportId, with an empty string read as no report.
        /// </summary>
        [PropertyClassification(0, "Report", new string[] { "Report Source" })]
        [ReportPickerEditor]
        [WritableValue]
        public virtual string DefaultReportID
        {
            get { return this.defaultReportId; }
            set
            {
                // An equal id returns without notifying.
                if (this.defaultReportId == value) return;
                this.defaultReportId = value;
                OnPropertyChanged("DefaultReportID");
            }
        }

        [PropertyHidden]
        [WritableValue]
        public string DefaultReportName
        {
            get { return this.defaultReportName; }
            set { this.defaultReportName = value; OnPropertyChanged("DefaultReportName"); }
        }

        [PropertyClassification(1, "Default Folder", new string[] { "Report Source" })]
        [WritableValue]
        public string DefaultFolderID
        {
            get { return this.defaultFolderID; }
            set { this.defaultFolderID = value; OnPropertyChanged("DefaultFolderID"); }
        }

        [PropertyClassification(2, "Allow Report Selection", new string[] { "Report Source" })]
        [WritableValue]
        public bool AllowReportSelection
        {
            get { return this.allowReportSelection; }
            set
            {
                // Also raises IsReportSelectorVisible, which the view selector's Visibility is
                // bound to in LoadHeaderLayout.
                this.allowReportSelection = value;
                OnPropertyChanged("AllowReportSelection");
                OnPropertyChanged("IsReportSelectorVisible");
            }
        }

        [PropertyClassification(3, "Save Selected Report", new string[] { "Report Source" })]
        [WritableValue]
        public SettingsSaveMode SaveSelectedReportMode
        {
            get { return this.saveSelectedReportMode; }
            set { this.saveSelectedReportMode = value; OnPropertyChanged("SaveSelectedReportMode"); }
        }

        [PropertyClassification(1, "Save Grid Settings", new string[] { "Behavior", "Grid" })]
        [WritableValue]
        public SettingsSaveMode SaveGridSettingsMode
        {
            get { return this.saveGridSettingsMode; }
            set
            {
                // Also raises ClearSettingsVisibility, the binding source of the clear settings
                // button, since that button depends on grid settings being saved at all.
                this.saveGridSettingsMode = value;
                OnPropertyChanged("SaveGridSettingsMode");
                OnPropertyChanged("ClearSettingsVisibility");
            }
        }

        /// <summary>
        /// The setter only stores the mode; the header layout is swapped by LoadHeaderLayout, which
        /// InitializePart calls when the mode is not Form.
        /// </summary>
        [PropertyClassification(1, "Show Filters As", new string[] { "Behavior", "Filters" })]
        [WritableValue]
        public ShowFiltersMode ShowFiltersMode
        {
            get { return this.showFiltersMode; }
            set
            {
                if (this.showFiltersMode == value) return;
                this.showFiltersMode = value;
                OnPropertyChanged("ShowFiltersMode");
            }
        }

        [PropertyClassification(2, "Show Edit Filters As", new string[] { "Behavior", "Filters" })]
        [WritableValue]
        public OptionShowMode ShowRTEButton
        {
            get { return this.showRteButton; }
            // Each Show*Button setter raises both the setting and the Is*Visible property that
            // HookActionBar bound the matching button to.
            set { this.showRteButton = value; OnPropertyChanged("ShowRTEButton"); OnPropertyChanged("IsRTEButtonVisible"); }
        }

        [PropertyClassification(1, "Show Refresh As", new string[] { "Behavior", "Toolbar" })]
        [WritableValue]
        public OptionShowMode ShowRefreshButton
        {
            get { return this.showRefreshButton; }
            set { this.showRefreshButton = value; OnPropertyChanged("ShowRefreshButton"); OnPropertyChanged("IsRefreshButtonVisible"); }
        }

        [PropertyClassification(2, "Show Export As", new string[] { "Behavior", "Toolbar" })]
        [WritableValue]
        public OptionShowMode ShowExportButton
        {
            get { return this.showExportButton; }
            set { this.showExportButton = value; OnPropertyChanged("ShowExportButton"); OnPropertyChanged("IsExportButtonVisible"); }
        }

        [PropertyClassification(3, "Show Favorite As", new string[] { "Behavior", "Toolbar" })]
        [WritableValue]
        public OptionShowMode ShowFavoriteButton
        {
            get { return this.showFavoriteButton; }
            set { this.showFavoriteButton = value; OnPropertyChanged("ShowFavoriteButton"); OnPropertyChanged("IsFavoriteButtonVisible"); }
        }

        [PropertyClassification(4, "Show Save Report As", new string[] { "Behavior", "Toolbar" })]
        [WritableValue]
        public OptionShowMode ShowReportSaveButton
        {
            get { return this.showReportSaveButton; }
            set { this.showReportSaveButton = value; OnPropertyChanged("ShowReportSaveButton"); OnPropertyChanged("IsSaveReportButtonVisible"); }
        }

        [PropertyClassification(5, "Show Search", new string[] { "Behavior", "Toolbar" })]
        [WritableValue]
        public bool ShowSearch
        {
            get { return this.showSearch; }
            // ShowSearch raises IsFilterButtonVisible rather than a property named after search.
            set { this.showSearch = value; OnPropertyChanged("ShowSearch"); OnPropertyChanged("IsFilterButtonVisible"); }
        }

        [PropertyClassification(6, "Show Group Actions Toggle", new string[] { "Behavior", "Toolbar" })]
        [WritableValue]
        public bool ShowGroupActionsButton
        {
            get { return this.showGroupActionsButton; }
            // Raises IsGroupActionsButtonVisible, which the selection toggle's visibility is bound
            // to.
            set { this.showGroupActionsButton = value; OnPropertyChanged("ShowGroupActionsButton"); OnPropertyChanged("IsGroupActionsButtonVisible"); }
        }

        [PropertyClassification(7, "Hide Header", new string[] { "Behavior", "Toolbar" })]
        [WritableValue]
        public bool HideSilverpartHeader
        {
            // Unlike the toolbar buttons, the header host is hidden directly here instead of
            // through a binding.
            get { return this.hideSilverpartHeader; }
            set
            {
                this.hideSilverpartHeader = value;
                this.headerHost.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                OnPropertyChanged("HideSilverpartHeader");
            }
        }

        /// <summary>
        /// Switches the grid between single and multiple row selection; group actions work on the
        /// selected rows.
        /// </summary>
        [PropertyHidden]
        public bool AllowGroupActions
        {
            // Not saved with the settings (no WritableValue); it is driven by the toggle button
            // through its two-way binding.
            get { return this.allowGroupActions; }
            set
            {
                this.allowGroupActions = value;
                // The grid switches between single and multiple selection with this value; group
                // actions work on the selected rows.
                this.grid.AllowMultipleSelection = value;
                OnPropertyChanged("AllowGroupActions");
                // The toggle tooltip text depends on this value, so it is raised together with it.
                OnPropertyChanged("ToggleSelectionToolTipText");
            }
        }

        [PropertyClassification(2, "Allow Grouping", new string[] { "Behavior", "Grid" })]
        [WritableValue]
        public bool AllowGrouping
        {
            get { return this.allowGrouping; }
            set { this.allowGrouping = value; OnPropertyChanged("AllowGrouping"); }
        }

        [PropertyClassification(3, "Allow Filtering", new string[] { "Behavior", "Grid" })]
        [WritableValue]
        public bool AllowFiltering
        {
            get { return this.allowFiltering; }
            set { this.allowFiltering = value; OnPropertyChanged("AllowFiltering"); }
        }

        [PropertyClassification(5, "Show Only Group Value", new string[] { "Behavior", "Grid", "Grouping" })]
        [WritableValue]
        public bool ShowOnlyGroupValue
        {
            get { return this.showOnlyGroupValue; }
            set { this.showOnlyGroupValue = value; OnPropertyChanged("ShowOnlyGroupValue"); }
        }

        [PropertyClassification(6, "Collapse Groups On Loading", new string[] { "Behavior", "Grid", "Grouping" })]
        [WritableValue]
        public bool CollapseGroupsOnLoading
        {
            get { return this.collapseGroupsOnLoading; }
            set { this.collapseGroupsOnLoading = value; OnPropertyChanged("CollapseGroupsOnLoading"); }
        }

        [PropertyClassification(4, "No Data Message", new string[] { "Behavior", "Grid" })]
        [WritableValue]
        public string NoDataMessage
        {
            get { return this.noDataMessage; }
            set { this.noDataMessage = value; OnPropertyChanged("NoDataMessage"); }
        }

        /// <summary>
        /// Passed to DataDrillDown.ShowData on every drill (matrix cell, tile, calendar day) to
        /// decide how the drilled rows are navigated.
        /// </summary>
        [PropertyClassification(5, "Navigate Behavior", new string[] { "Behavior", "Grid" })]
        [WritableValue]
        public NavigateBehavior GridModeNavigateBehavior
        {
            get { return this.gridModeNavigateBehavior; }
            set { this.gridModeNavigateBehavior = value; OnPropertyChanged("GridModeNavigateBehavior"); }
        }

        [PropertyClassification(6, "Always Show Action On Row", new string[] { "Behavior", "Grid" })]
        [WritableValue]
        public bool GridModeShowLinkOnHover
        {
            get { return this.gridModeShowLinkOnHover; }
            set { this.gridModeShowLinkOnHover = value; OnPropertyChanged("GridModeShowLinkOnHover"); }
        }

        [PropertyClassification(1, "Data Drill View", new string[] { "Behavior", "Drill Down" })]
        [WritableValue]
        public Views DataDrillView
        {
            // The view a drill-down viewer opens in, passed to DataDrillDown.ShowData from matrix
            // cells, tiles and calendar days.
            get { return this.dataDrillView; }
            set { this.dataDrillView = value; OnPropertyChanged("DataDrillView"); }
        }

        [PropertyClassification(3, "On Tree Change", new string[] { "Behavior", "Refresh" })]
        [WritableValue]
        public bool RefreshOnTreeChange
        {
            // The On* and Refresh* flags decide which bus events refresh the report; their
            // handlers run RefreshData through temporizedRefreshAction.
            get { return this.refreshOnTreeChange; }
            set { this.refreshOnTreeChange = value; OnPropertyChanged("RefreshOnTreeChange"); }
        }

        [PropertyClassification(4, "On Current Folder Change", new string[] { "Behavior", "Refresh" })]
        [WritableValue]
        public bool RefreshOnCurrentFolderChange
        {
            get { return this.refreshOnCurrentFolderChange; }
            set { this.refreshOnCurrentFolderChange = value; OnPropertyChanged("RefreshOnCurrentFolderChange"); }
        }

        [PropertyClassification(5, "On Any Folder Change", new string[] { "Behavior", "Refresh" })]
        [WritableValue]
        public bool RefreshOnAnyFolderChange
        {
            get { return this.refreshOnAnyFolderChange; }
            set { this.refreshOnAnyFolderChange = value; OnPropertyChanged("RefreshOnAnyFolderChange"); }
        }

        [PropertyClassification(6, "On Contained Entity Change", new string[] { "Behavior", "Refresh" })]
        [WritableValue]
        public bool RefreshOnContainedEntityChange
        {
            get { return this.refreshOnContainedEntityChange; }
            set { this.refreshOnContainedEntityChange = value; OnPropertyChanged("RefreshOnContainedEntityChange"); }
        }

        [PropertyClassification(7, "On Refresh Report By Folder", new string[] { "Behavior", "Refresh" })]
        [WritableValue]
        public bool RefreshReportByFolder
        {
            get { return this.refreshReportByFolder; }
            set { this.refreshReportByFolder = value; OnPropertyChanged("RefreshReportByFolder"); }
        }

        [PropertyClassification(8, "On Refresh Report By Key", new string[] { "Behavior", "Refresh" })]
        [WritableValue]
        public bool RefreshReportByKey
        {
            get { return this.refreshReportByKey; }
            set { this.refreshReportByKey = value; OnPropertyChanged("RefreshReportByKey"); }
        }

        [PropertyClassification(9, "On Refresh Report By Folder And Key", new string[] { "Behavior", "Refresh" })]
        [WritableValue]
        public bool RefreshReportByFolderAndKey
        {
            get { return this.refreshReportByFolderAndKey; }
            set { this.refreshReportByFolderAndKey = value; OnPropertyChanged("RefreshReportByFolderAndKey"); }
        }

        [PropertyClassification(10, "Refresh Keys", new string[] { "Behavior", "Refresh" })]
        [WritableValue]
        public string[] RefreshReportKeys
        {
            // Keys compared with refresh events when RefreshReportByKey or
            // RefreshReportByFolderAndKey is on.
            get { return this.refreshReportKeys; }
            set { this.refreshReportKeys = value; OnPropertyChanged("RefreshReportKeys"); }
        }

        [PropertyClassification(11, "Interval Between Events", new string[] { "Behavior", "Refresh" })]
        [WritableValue]
        public TimeSpan IntervalBetweenEvents
        {
            // Changing the interval reaches the running debounce at once, not only the next one
            // created.
            get { return this.intervalBetweenEvents; }
            set
            {
                this.intervalBetweenEvents = value;
                // Guarded because the debounce action is created in the constructor and the setter
                // can be reached with it still null.
                if (this.temporizedRefreshAction != null) this.temporizedRefreshAction.Interval = value;
                OnPropertyChanged("IntervalBetweenEvents");
            }
        }

        /// <summary>Id of the server side report context this viewer shows; null before a load.</summary>
        [PropertyHidden]
        public string ReportContextId
        {
            // Null when no context has been attached or its server view context has not loaded
            // yet; RuntimeData and Export fall back on this value.
            get
            {
                return this.reportContextInfo != null && this.reportContextInfo.ReportViewContext != null
                    ? this.reportContextInfo.ReportViewContext.ContextId : null;
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Entry point for the page: design mode shows design info only, drill-down mode was set up
        /// already, and otherwise the context is created or reused and the report loaded.
        /// </summary>
        public override void InitializePart(PageContext context)
        {
            base.InitializePart(context);

            // In the designer the part cannot be clicked and loads no report; it only shows the
            // design time report info.
            if (EnvironmentState == SilverEnvironmentState.Design)
            {
                this.LayoutRoot.IsHitTestVisible = false;
                UpdateDesignTimeReportInfo();
                return;
            }
            // A drill-down viewer is set up by InitializeDrillDownMode; its context shares the parent's configuration.
            if (this.isInDrillDownMode) return;

            // The header layout depends on the filter mode read from the page definition.
            if (this.showFiltersMode != ShowFiltersMode.Form)
                LoadHeaderLayout();

            // The context is created once; a second InitializePart keeps the attached one with its
            // report and configuration.
            if (this.reportContextInfo == null)
                AttachReportContext(new ReportContextInfo(this));

            // Filter values from the page context replace those of the last initialization; a null
            // context or null data gives an empty array.
            this.reportContextInfo.FilterValues = ReportContextManager.GetFiltersFromContext(context);
            this.reportContextInfo.Configuration.LimitMatrixRowsAndColumns = this.LimitMatrixRowsAndColumns;
            // Compared with true because the value is nullable; for example MatrixMaxRows = 0
            // leaves the configuration's own row limit in place while MatrixMaxColumns = 50 sets
            // 50 columns.
            if (this.reportContextInfo.Configuration.LimitMatrixRowsAndColumns == true)
            {
                if (this.MatrixMaxRows > 0) this.reportContextInfo.Configuration.MatrixMaxRows = this.MatrixMaxRows;
                if (this.MatrixMaxColumns > 0) this.reportContextInfo.Configuration.MatrixMaxColumns = this.MatrixMaxColumns;
            }
            // A ReportId already set, by Configure or an earlier selection, wins over
            // DefaultReportID; an empty default becomes null so that no load starts.
            if (this.reportContextInfo.ReportId == null)
                this.reportContextInfo.ReportId = string.IsNullOrEmpty(this.DefaultReportID) ? null : this.DefaultReportID;

            // Views are set up and bus events subscribed before the load, so the first render and
            // later refresh events find them ready.
            InitializeViews();
            SubscribeToNotificationBusEvents();

            // A collapsed part loads its report when it is expanded (OnPropertyChanged, "IsCollapsed").
            if (!this.IsCollapsed && this.reportContextInfo.ReportId != null)
                LoadReport(this.reportContextInfo);
            else
                OnPropertyChanged("IsNoControlVisible");
        }

        /// <summary>
        /// Moves the four ReportViewContext* handlers from the previous context to the new one, so
        /// a replaced context no longer renders into this part.
        /// </summary>
        private void AttachReportContext(ReportContextInfo info)
        {
            // The old context is detached only when it is a different instance from info.
            if (this.reportContextInfo != null && this.reportContextInfo != info)
            {
                this.reportContextInfo.ReportViewContextLoaded -= OnReportViewContextLoaded;
                this.reportContextInfo.ReportViewContextRefreshed -= OnReportViewContextRefreshed;
                this.reportContextInfo.ReportViewContextDataLoaded -= OnReportViewContextDataLoaded;
                this.reportContextInfo.ReportViewContextDataRefreshed -= OnReportViewContextDataRefreshed;
            }
            this.reportContextInfo = info;
            info.ReportViewContextLoaded += OnReportViewContextLoaded;
            info.ReportViewContextRefreshed += OnReportViewContextRefreshed;
            info.ReportViewContextDataLoaded += OnReportViewContextDataLoaded;
            info.ReportViewContextDataRefreshed += OnReportViewContextDataRefreshed;
        }

        /// <summary>
        /// Sets the viewer up to show the rows behind a matrix or aggregation intersection of another
        /// viewer's report context.
        /// </summary>
        internal void InitializeDrillDownMode(ReportContextInfo context, IntersectionData intersection, bool useMatrix, Views view)
        {
            // The intersection and matrix flag are stored first because StartDrillDown loads at
            // once and LoadReportIntersectionData reads them.
            this.drillIntersection = intersection;
            this.drillUseMatrix = useMatrix;
            StartDrillDown(context, view);
        }

        /// <summary>Sets the viewer up to show the rows of one tile of another viewer's report.</summary>
        internal void InitializeDrillDownMode(ReportContextInfo context, string tileId, string tileName, Views view)
        {
            // With drillTileId set, LoadReportIntersectionData loads this tile's rows ahead of the
            // other drill kinds.
            this.drillTileId = tileId;
            this.drillTileName = tileName;
            StartDrillDown(context, view);
        }

        /// <summary>Sets the viewer up to show the rows of a calendar period of another viewer's report.</summary>
        internal void InitializeDrillDownMode(ReportContextInfo context, DateTime dateStart, DateTime dateEnd, Views view)
        {
            // The end may be before or after the start; it is passed on as given to
            // LoadReportCalendarDataAsync.
            this.drillDateStart = dateStart;
            this.drillDateEnd = dateEnd;
            StartDrillDown(context, view);
        }

        /// <summary>
        /// Shared by the three drill-down entry points once their drill fields are set.
        /// </summary>
        private void StartDrillDown(ReportContextInfo context, Views view)
        {
            // Set first: with it InitializePart returns early and RefreshData and paging take the
            // drill path instead of the normal load.
            this.isInDrillDownMode = true;
            this.DefaultView = view;
            // The drill viewer gets a new ReportContextInfo built from the parent's, so its loads
            // and events do not reach the parent viewer.
            AttachReportContext(new ReportContextInfo(context));
            InitializeViews();
            // The drill rows start at page 0 in the output format of the current view.
            LoadReportIntersectionData(0, GetTextOutputType(this.currentView));
        }

        #endregion

        #region Loading

        /// <summary>
        /// Maps a view to the text output the server should produce: Blurb to Blurb, Text to Text,
        /// Cells to CSV, Matrix to CellHierarchy; Data, Charts, Tiles, Calendar and None fall to
        /// HTML.
        /// </summary>
        private static ReportTextOutputType GetTextOutputType(Views view)
        {
            switch (view)
            {
                case Views.Blurb: return ReportTextOutputType.Blurb;
                case Views.Text: return ReportTextOutputType.Text;
                case Views.Cells: return ReportTextOutputType.CSV;
                case Views.Matrix: return ReportTextOutputType.CellHierarchy;
                default: return ReportTextOutputType.HTML;
            }
        }

        /// <summary>
        /// A null context is ignored; the page shown before is kept when the context already has a
        /// view context, otherwise page 0 is loaded.
        /// </summary>
        private void LoadReport(ReportContextInfo info)
        {
            if (info == null) return;
            AttachReportContext(info);
            LoadReport(info.ReportViewContext != null ? info.ReportViewContext.PageIndex : 0);
        }

        /// <summary>
        /// Builds the server side report context for the selected report on the reporting pool and
        /// raises ReportViewContextLoaded on the UI thread, which renders the report.
        /// </summary>
        private void LoadReport(int pageIndex)
        {
            // Nothing loads without an attached context.
            if (this.reportContextInfo == null) return;
            // Marked loaded before the request starts, so it is set even when the load later
            // fails.
            this.isReportLoaded = true;
            this.dataSourcePageIndex = pageIndex;
            // The old render is cleared and the views set up again before the new request, so a
            // slow response never draws over a different report.
            ResetReport();
            InitializeViews();
            // The configuration carries the component id and page id, which key the stored grid
            // settings for this part on this page.
            this.reportContextInfo.Configuration.ComponentId = this.settingsIdPart;
            this.reportContextInfo.Configuration.PageId = this.PageId;
            // Any mode other than No saves grid settings; only CurrentView saves them for any
            // folder, for example SaveGridSettingsMode = CurrentView gives true and true.
            this.reportContextInfo.Configuration.SaveGridSettings = this.SaveGridSettingsMode != SettingsSaveMode.No;
            this.reportContextInfo.Configuration.SaveGridSettingsForAnyFolder = this.SaveGridSettingsMode == SettingsSaveMode.CurrentView;
            // The output type is taken before the pool call, so a view change during the request
            // does not change what is asked for.
            ReportTextOutputType outputType = GetTextOutputType(this.currentView);
            RunReportingAsync(() => this.reportContextInfo.LoadReportViewInfoAsync(pageIndex, outputType), () =>
            {
                // The favorite state is copied into ReportViewerContext before the loaded event,
                // so the favorite button is right when the report renders.
                this.ReportViewerContext.IsFavorite = this.reportContextInfo.IsReportFavorite;
                this.reportContextInfo.FireReportViewContextLoaded();
            });
        }

        /// <summary>
        /// Runs work on the reporting pool while the viewer shows busy, then done on the UI thread;
        /// an error ends the busy state and is shown, a cancelled run ends there. With endBusy the
        /// busy state ends as soon as the work does, whatever its outcome.
        /// </summary>
        private void RunReportingAsync(Action work, Action done, bool endBusy = false)
        {
            // Busy starts on the calling thread before the work is queued.
            SetIsBusy(true);
            LocalServicesHelper.ReportingThreadPool.RunAsync(work, (args) =>
            {
                // On success without endBusy the busy state stays set; clearing it is left to what
                // done triggers, as RenderMatrixView does.
                if (endBusy || args.Error != null)
                    SetIsBusy(false);
                // An error is shown and done does not run; a cancelled run neither shows an error
                // nor runs done.
                if (args.Error != null)
                    HandleException(args.Error);
                else if (!args.Cancelled)
                    SilverDispatcher.BeginInvoke(this, done);
            });
        }

        /// <summary>
        /// Sends the current configuration (columns, filters, search text) to the report context and
        /// re-renders; fullRefresh rebuilds the grid instead of updating its rows.
        /// </summary>
        private void UpdateReport(int pageIndex, bool fullRefresh)
        {
            // Needs a loaded server view context; before the first load there is nothing to
            // update.
            if (this.reportContextInfo == null || this.reportContextInfo.ReportViewContext == null) return;
            // The tick count stamps this request so that its callback can tell whether a newer
            // update has replaced it.
            long timeStamp = DateTime.UtcNow.Ticks;
            ReportTextOutputType outputType = GetTextOutputType(this.currentView);
            // Only the callback whose stamp equals reportContextInfo.timeStamp fires the refresh;
            // for example with two calls stamped 100 and 200 and the field at 200, the callback
            // for 100 does nothing.
            RunReportingAsync(() => this.reportContextInfo.UpdateReportViewInfoAsync(pageIndex, timeStamp, outputType), () =>
            {
                // An older response that finishes last is dropped.
                if (timeStamp == this.reportContextInfo.timeStamp)
                    this.reportContextInfo.FireReportViewContextRefreshed(fullRefresh);
            });
        }

        /// <summary>Loads the rows of another page or view of the current report context.</summary>
        private void LoadReportData(int pageIndex)
        {
            // OnBeforeLoadingData runs before the page index changes, ahead of the data request.
            if (this.reportContextInfo == null || this.reportContextInfo.ReportViewContext == null) return;
            OnBeforeLoadingData();
            // The data load replaces only the result; the page shown is kept here for the pager.
            this.reportContextInfo.ReportViewContext.PageIndex = pageIndex;
            ReportTextOutputType outputType = GetTextOutputType(this.currentView);
            // Fires DataLoaded, not Loaded, so only the result is redrawn and the report layout
            // stays.
            RunReportingAsync(() => this.reportContextInfo.LoadReportDataAsync(pageIndex, outputType), () => this.reportContextInfo.FireReportViewContextDataLoaded());
        }

        /// <summary>Reruns the report on the server for the current page and view.</summary>
        private void ReloadData(bool fullRefresh)
        {
            // The page index is read at call time on the calling thread, so the reload is for the
            // page shown now.
            if (this.reportContextInfo == null || this.reportContextInfo.ReportViewContext == null) return;
            int pageIndex = this.reportContextInfo.ReportViewContext.PageIndex;
            ReportTextOutputType outputType = GetTextOutputType(this.currentView);
            // fullRefresh fires Refreshed(true) so the grid is rebuilt; otherwise DataRefreshed
            // lets rows be updated in place.
            RunReportingAsync(() => this.reportContextInfo.RefreshReportDataAsync(pageIndex, outputType), () =>
            {
                if (fullRefresh)
                    this.reportContextInfo.FireReportViewContextRefreshed(true);
                else
                    this.reportContextInfo.FireReportViewContextDataRefreshed();
            });
        }

        /// <summary>
        /// Refresh from the menu, the refresh button, the auto refresh timer and the bus events.
        /// </summary>
        public void RefreshData()
        {
            // Without a loaded report context there is nothing to refresh, so a timer or bus event
            // arriving early does nothing.
            if (this.reportContextInfo == null || this.reportContextInfo.ReportViewContext == null)
                return;
            // A drill-down viewer reloads its drill rows for the current page instead of rerunning
            // the parent's report.
            if (this.isInDrillDownMode)
            {
                LoadReportIntersectionData(this.reportContextInfo.ReportViewContext.PageIndex, GetTextOutputType(this.currentView));
                return;
            }
            // Grid state (columns, groups, sorts) is pushed to the context first so the reload
            // keeps what the user sees, and the reload is not a full refresh.
            UpdateContextConfiguration();
            ReloadData(false);
        }

        /// <summary>
        /// Loads the drill down rows (intersection, tile or calendar period) of the copied context.
        /// </summary>
        private void LoadReportIntersectionData(int pageIndex, ReportTextOutputType outputType)
        {
            // Drill data is loaded without the view context check, since the first drill load runs
            // before any view context exists.
            if (this.reportContextInfo == null) return;
            RunReportingAsync(() =>
            {
                // Tile first, then calendar period, then intersection; the calendar load takes no
                // page index, and a missing end date falls back to the start date.
                if (this.drillTileId != null)
                    this.reportContextInfo.LoadReportTileDataAsync(this.drillTileId, this.drillTileName, pageIndex, outputType);
                else if (this.drillDateStart.HasValue)
                    this.reportContextInfo.LoadReportCalendarDataAsync(this.drillDateStart.Value, this.drillDateEnd.GetValueOrDefault(this.drillDateStart.Value), outputType);
                else
                    this.reportContextInfo.LoadReportIntersectionDataAsync(this.drillIntersection, this.drillUseMatrix, pageIndex, outputType);
            }, () => this.reportContextInfo.FireReportViewContextLoaded());
        }

        /// <summary>
        /// Fires Loaded, not DataLoaded, so the drill viewer renders from scratch on each page.
        /// </summary>
        private void LoadMatrixOutputAsync()
        {
            // Requests the cell hierarchy of page 0 for the matrix view.
            if (this.reportContextInfo == null || this.reportContextInfo.ReportViewContext == null) return;
            long timeStamp = DateTime.UtcNow.Ticks;
            // endBusy is true, so busy clears even when a newer request makes this callback skip
            // rendering.
            RunReportingAsync(() => this.reportContextInfo.UpdateReportViewInfoAsync(0, timeStamp, ReportTextOutputType.CellHierarchy), () =>
            {
                if (timeStamp == this.reportContextInfo.timeStamp) RenderMatrixView();
            }, true);
        }

        /// <summary>Tiles come with the report context; they are requested again after a data reload.</summary>
        private void LoadTilesAsync()
        {
            // Tiles are requested with the current page index and the default output of
            // UpdateReportViewInfoAsync.
            if (this.reportContextInfo == null || this.reportContextInfo.ReportViewContext == null) return;
            long timeStamp = DateTime.UtcNow.Ticks;
            // endBusy is true, so a stale response that draws no tiles does not leave the viewer
            // busy.
            RunReportingAsync(() => this.reportContextInfo.UpdateReportViewInfoAsync(this.reportContextInfo.ReportViewContext.PageIndex, timeStamp), () =>
            {
                if (timeStamp == this.reportContextInfo.timeStamp) ShowTiles();
            }, true);
        }

        #endregion

        #region Rendering

        /// <summary>The viewer's view for the view the report itself opens in.</summary>
        private static Views GetViewByReportView(ReportView view)
        {
            // Any report view without a viewer counterpart, including the default one, opens in
            // the Data view.
            switch (view)
            {
                case ReportView.Matrix: return Views.Matrix;
                case ReportView.Charts: return Views.Charts;
                case ReportView.Tiles: return Views.Tiles;
                case ReportView.Blurb: return Views.Blurb;
                case ReportView.Text: return Views.Text;
                case ReportView.Calendar: return Views.Calendar;
                case ReportView.Cells: return Views.Cells;
                default: return Views.Data;
            }
        }

        private void RenderMatrixView()
        {
            // A null view context leaves the matrix as it is and busy set.
            ReportViewContext viewContext = this.reportContextInfo.ReportViewContext;
            if (viewContext == null) return;
            // The host gets the context and its matrix output before ShowMatrixOutput draws them;
            // IsDataLoaded is set after the drawing.
            this.matrixOutputHost.ReportViewContext = viewContext;
            this.matrixOutputHost.MatrixSource = viewContext.MatrixOutput;
            this.matrixOutputHost.ShowMatrixOutput();
            this.matrixOutputHost.IsDataLoaded = true;
            // Ends the busy state that RunReportingAsync started for the matrix load.
            SetIsBusy(false);
        }

        private void RenderBlurbView()
        {
            // The blurbs come from the context and the list is made visible after the data is set.
            this.blurbList.DataSource = this.reportContextInfo.Blurbs;
            this.blurbList.Visibility = Visibility.Visible;
        }

        private void RenderTextView(ReportGridView textGrid)
        {
            // A missing result or text output is treated as an empty array, so the text grid is
            // built empty instead of failing.
            ReportViewResult result = this.reportContextInfo.ReportViewResult;
            // The text outputs become the grid's columns and rows (ReportDataBuilder), as the grid
            // makes no columns of its own.
            var data = ReportDataBuilder.BuildReportData(result != null && result.TextOutput != null ? result.TextOutput : new ReportTextOutput[0], this.reportContextInfo.Columns);
            // ReportDataBuilder returns the grid's columns and cells as a pair; both go to
            // InitializeGrid with the folder id.
            textGrid.InitializeGrid(data.Item1, data.Item2, this.FolderId);
            textGrid.ShowLinkOnHover = this.TextModeShowLinkOnHover;
            textGrid.Visibility = Visibility.Visible;
        }

        private void RenderCellsView()
        {
            // The cells list shows the context's cells and is made visible after its source is
            // set.
            this.cellsList.DataSource = this.reportContextInfo.Cells;
            this.cellsList.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows the calendar items of the report in the calendar view its settings describe;
        /// picking a day drills into the rows of that day.
        /// </summary>
        private void RenderCalendarView()
        {
            // Layout settings go in before Show, so the calendar items are drawn in the configured
            // modes, slot length, working hours and working days.
            this.calendarView.Layout.Configure(CalendarViewModes, DefaultCalendarView, CalendarTimeInterval, CalendarStartHour, CalendarEndHour, WorkingCalendarDays);
            this.calendarView.IsNavigationBarVisible = IsCalendarNavigationBarVisible;
            this.calendarView.Show(this.reportContextInfo.CalendarItems);
        }

        private void OnCalendarSelectedDayChanged(object sender, Calendar.DayChangedEventArgs e)
        {
            // A cleared selection (no NewDay) drills nothing.
            if (this.reportContextInfo == null || !e.NewDay.HasValue) return;
            // The drill period runs from the day's midnight to the next one: a pick at 14:30 on
            // one day drills from 00:00 of that day to 00:00 of the following day, labelled with
            // the short date.
            DateTime day = e.NewDay.Value.Date;
            DataDrillDown.ShowData(this.reportContextInfo, day, day.AddDays(1), day.ToShortDateString(), this.DataDrillView, this.GridModeNavigateBehavior);
        }

        private void RenderTilesView()
        {
            // Null tiles are fetched again and drawn when they arrive; an empty array draws no
            // tiles without a new request.
            if (this.reportContextInfo.ReportViewContext.Tiles == null)
                LoadTilesAsync();
            else
                ShowTiles();
        }

        /// <summary>One tile per report tile; a click drills into the rows of that tile.</summary>
        private void ShowTiles()
        {
            // Cleared first, so repeated calls after reloads do not stack tiles.
            this.tilesView.Children.Clear();
            foreach (ReportTile tile in this.reportContextInfo.ReportViewContext.Tiles ?? new ReportTile[0])
            {
                // Each tile's ItemAction captures its own tile, so a click drills into that tile's
                // id and name.
                ReportTile current = tile;
                TileMenuItemView view = new TileMenuItemView(this.tilesView)
                {
                    Model = new TileMenuItem
                    {
                        Id = current.Id,
                        Label = string.Format("{0} ({1})", current.Name, current.Count),
                        Tag = current,
                        ItemAction = () => DataDrillDown.ShowData(this.reportContextInfo, current.Id, current.Name, this.DataDrillView, this.GridModeNavigateBehavior)
                    }
                };
                // The click runs the action of the view's model, which is the drill set above.
                view.MenuItemClick += (s, e) => e.View.Model.ItemAction();
                this.tilesView.Children.Add(view);
            }
        }

        private void UpdateAdHocChartTabs()
        {
            // Only ad-hoc chart tabs are removed; the fixed view tabs stay.
            this.tabReport.Items.RemoveAll(item => item is AdHocTabItem);
            // One tab per user chart, in the order of UserCharts; null gives no chart tabs.
            foreach (ChartInfo chart in this.reportContextInfo.UserCharts ?? new ChartInfo[0])
                AddChartTab(chart);
        }

        private AdHocTabItem AddChartTab(ChartInfo chart)
        {
            // The tab header is the chart's title, or the chart type followed by "chart" when it
            // has no title.
            ChartHost host = new ChartHost() { ChartType = chart.ChartType };
            AdHocTabItem tab = new AdHocTabItem() { Header = chart.Title ?? string.Format("{0} chart", chart.ChartType), Content = host };
            host.ChartInfo = chart;
            // Total charts are set up from the report's row count, the other charts from the
            // shared chartSource.
            if (chart.UseTotals)
                host.Setup(this.reportContextInfo.RowCount);
            else
                host.Setup(this.chartSource);
            // Clicking chart data browses the aggregation intersection behind it; the chart is
            // drawn after the info, source and browse action are in place.
            host.BrowseDataAction = BrowseAggregationIntersection;
            host.DrawChart();
            this.tabReport.Items.Add(tab);
            return tab;
        }

        /// <summary>Adds an ad-hoc chart made in AddChartDialog to the user charts and shows it.</summary>
        private void AddNewChart(string target, SubCalcFieldDefinition measure, ChartType chartType, string measureLabel, string recordCountDescription, string[] categoryLabels)
        {
            // The new chart has one series, the measure, grouped by target, and is marked as user
            // defined.
            ChartInfo chart = ChartInfo.BuildChartInfo(chartType);
            chart.IsUserDefined = true;
            chart.Title = measureLabel;
            chart.Series = new SubCalcFieldDefinition[] { measure };
            chart.GroupName = target;
            chart.RecordCountDescription = recordCountDescription;
            chart.CategoryLabels = categoryLabels;

            // UserCharts is an array, so a new array holding the old charts plus this one replaces
            // it; null counts as empty.
            List<ChartInfo> charts = new List<ChartInfo>(this.reportContextInfo.UserCharts ?? new ChartInfo[0]);
            charts.Add(chart);
            this.reportContextInfo.UserCharts = charts.ToArray();

            // The new tab is selected and the chart view shown; ChartsCount is raised since the
            // count changed.
            this.tabReport.SelectedItem = AddChartTab(chart);
            DisplayChartView();
            OnPropertyChanged("ChartsCount");
        }

        private void RemoveAdHocChart()
        {
            // Only ad-hoc chart tabs can be removed; any other selected tab returns at once.
            AdHocTabItem tab = this.tabReport.SelectedItem as AdHocTabItem;
            if (tab == null) return;
            ChartHost host = tab.Content as ChartHost;
            // The chart is dropped from UserCharts by reference to the host's ChartInfo.
            if (host != null && this.reportContextInfo.UserCharts != null)
                this.reportContextInfo.UserCharts = this.reportContextInfo.UserCharts.Where(c => c != host.ChartInfo).ToArray();
            // While the flag is set, OnTabReportSelectionChanged ignores the reselection WPF makes
            // when the selected tab is removed.
            this.rebuildingTabs = true;
            this.tabReport.Items.Remove(tab);
            this.rebuildingTabs = false;
            // The next chart tab is selected, or the grid tab when none is left; this selection is
            // handled normally and shows that view.
            this.tabReport.SelectedItem = this.tabReport.Items.FirstOrDefault(ChartTabPredicate) ?? this.tiGrid;
            OnPropertyChanged("ChartsCount");
            OnPropertyChanged("IsRemoveChartButtonVisible");
        }

        /// <summary>
        /// Set while the code removes tabs, when WPF selects another tab by itself.
        /// </summary>
        private bool rebuildingTabs;

        /// <summary>
        /// A tab the user picks shows its view; the tabs that UpdateTabsVisibility selects are
        /// already the current view's.
        /// </summary>
        private void OnTabReportSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event that bubbles, so changes from selectors inside
            // the tabs are ignored, as are changes made while tabs are removed.
            if (e.OriginalSource != this.tabReport || this.rebuildingTabs)
                return;
            object tab = this.tabReport.SelectedItem;
            // Maps the selected tab to its view, for example tiStackedView to Tiles and any chart
            // tab to Charts; an unknown tab or none gives None.
            Views view = tab == null ? Views.None : ChartTabPredicate(tab) ? Views.Charts : tab == tiGrid ? Views.Data : tab == tiMatrix ? Views.Matrix
                : tab == tiBlurbView ? Views.Blurb : tab == tiTextView ? Views.Text : tab == tiStackedView ? Views.Tiles
                : tab == tiCalendarView ? Views.Calendar : tab == tiCellsView ? Views.Cells : Views.None;
            // Charts are shown only when the view is not already Charts; other known views are
            // shown only when they differ from the current one, and None changes nothing.
            if (view == Views.Charts && this.currentView != Views.Charts)
                DisplayChartView();
            else if (view != Views.None && view != Views.Charts && view != this.currentView)
                DisplayView(view);
            // The remove chart button depends on whether an ad-hoc tab is selected, so it is
            // raised after each user tab change.
            OnPropertyChanged("IsRemoveChartButtonVisible");
        }

        private static void SetGridSelectedRowId(ReportGridView gridView, int rowId)
        {
            // Searches the grid's collection view for the row with this id; no match leaves the
            // selection unchanged.
            ReportRowItem item = gridView.CollectionView.OfType<ReportRowItem>().FirstOrDefault(rowItem => rowItem.ToReportRow().RowId == rowId);
            if (item != null)
                gridView.SelectedItem = item;
        }

        /// <summary>
        /// Applies server computed row deltas to the grid rows in place; false when a changed row
        /// is not among the displayed rows.
        /// </summary>
        private bool RefreshGridDataSource(ReportViewResult data)
        {
            // Returns false when a delta cannot be placed: a deleted row that is not shown, or a
            // changed row that is neither shown nor marked new.
            bool allFound = true;
            foreach (ReportRow row in data.Rows ?? new ReportRow[0])
            {
                // Per row: deleted removes it, a shown row is replaced in place, a new row is
                // appended at the end; for example deltas {5 changed, 9 new} on rows [3,5] give
                // [3,5',9] and true.
                int index = IndexOfRow(row.RowId);
                if (row.IsDeleted)
                {
                    if (index < 0) allFound = false;
                    else this.gridDataSource.RemoveAt(index);
                }
                else if (index >= 0)
                    this.gridDataSource[index] = row;
                else if (row.IsNew)
                    this.gridDataSource.Add(row);
                else
                    allFound = false;
            }
            return allFound;
        }

        /// <summary>Makes the grid rows equal to currentRows, keeping the rows that stay.</summary>
        private void RefreshGridDataSource(ReportRow[] previousRows, ReportRow[] currentRows)
        {
            // First drops the previous rows that are not in currentRows, then places each current
            // row at its index.
            HashSet<int> currentIds = new HashSet<int>(currentRows.Select(row => row.RowId));
            // The rows are removed by the collection's equality, so an entry is matched against
            // the instance held in previousRows.
            foreach (ReportRow row in previousRows.Where(row => !currentIds.Contains(row.RowId)))
                this.gridDataSource.Remove(row);
            for (int i = 0; i < currentRows.Length; i++)
            {
                // Missing rows are inserted at i, clamped to the count; found rows are moved to i
                // and replaced; for example [A,B,C] with previous [A,B,C] and current [C,A] gives
                // [A,C], then C moves to 0, giving [C,A].
                int index = IndexOfRow(currentRows[i].RowId);
                if (index < 0)
                    this.gridDataSource.Insert(Math.Min(i, this.gridDataSource.Count), currentRows[i]);
                else
                {
                    if (index != i && i < this.gridDataSource.Count) this.gridDataSource.Move(index, i);
                    this.gridDataSource[i] = currentRows[i];
                }
            }
        }

        /// <summary>
        /// Linear search by RowId; -1 means the row is not shown.
        /// </summary>
        private int IndexOfRow(int rowId)
        {
            for (int i = 0; i < this.gridDataSource.Count; i++)
                if (this.gridDataSource[i].RowId == rowId) return i;
            return -1;
        }

        #endregion

        #region Grid and header events

        private void OnReportSelectorLoaded(object sender, EventArgs e)
        {
            // The old selector's events are detached so a replaced selector no longer changes this
            // part's report.
            if (this.reportSelector != null)
            {
                this.reportSelector.ReportSelected -= OnSelectedReportChanged;
                this.reportSelector.SnapshotSelected -= OnSelectedSnapshotChanged;
            }
            this.reportSelector = this.reportViewSelector.ReportSelector;
            // A layout without a selector leaves the part with none.
            if (this.reportSelector == null) return;

            // The selector gets this part's folder, default report and default folder before it is
            // initialized, with favorites shown.
            this.reportSelector.FolderId = this.FolderId;
            this.reportSelector.DefaultReportId = this.DefaultReportID;
            this.reportSelector.DefaultFolderId = this.DefaultFolderID;
            this.reportSelector.ShowFavorites = true;
            this.reportSelector.ReportSelected += OnSelectedReportChanged;
            this.reportSelector.SnapshotSelected += OnSelectedSnapshotChanged;
            // Initialize runs only when the selector says it can be initialized.
            if (this.reportSelector.IsInitializable)
                this.reportSelector.Initialize();
        }

        private void OnSelectedReportChanged(object sender, ReportSelectedEventArgs e)
        {
            // Picking the report already shown does nothing, except when a snapshot of it is
            // shown, in which case the live report is loaded.
            if (this.reportContextInfo == null || (this.reportContextInfo.ReportId == e.ReportId && !this.reportContextInfo.IsSnapshot)) return;
            this.reportContextInfo.ReportId = e.ReportId;
            this.reportContextInfo.IsSnapshot = false;
            // The configuration of the old report is reset, and the new one starts at page 0.
            this.reportContextInfo.ResetConfiguration();
            LoadReport(0);
        }

        /// <summary>A snapshot is loaded by its report id and name (ReportContextInfo.SnapshotName).</summary>
        private void OnSelectedSnapshotChanged(object sender, SnapshotSelectedEventArgs e)
        {
            // Unlike a report pick, picking a snapshot reloads even when it is the one shown; the
            // snapshot name goes into ReportName.
            if (this.reportContextInfo == null) return;
            this.reportContextInfo.ReportId = e.ReportId;
            this.reportContextInfo.ReportName = e.SnapshotName;
            this.reportContextInfo.IsSnapshot = true;
            this.reportContextInfo.ResetConfiguration();
            LoadReport(0);
        }

        private void OnDataPagerPageIndexChanged(object sender, EventArgs e)
        {
            if (this.reportContextInfo == null || this.reportContextInfo.ReportViewContext == null) return;
            // Picking the page already shown does nothing; the page left is kept in
            // previousPageIndex.
            if (this.dataPager.PageIndex == this.reportContextInfo.ReportViewContext.PageIndex) return;
            this.previousPageIndex = this.reportContextInfo.ReportViewContext.PageIndex;
            // Drill-down viewers page through their drill rows; other viewers load another page of
            // the report data.
            if (this.isInDrillDownMode)
                LoadReportIntersectionData(this.dataPager.PageIndex, GetTextOutputType(this.currentView));
            else
                LoadReportData(this.dataPager.PageIndex);
        }

        private void PerformIncrementalSearch(object sender, EventArgs e)
        {
            // Search text is part of the configuration, so it is pushed first; the results start
            // again at page 0 and the grid rows are updated rather than rebuilt.
            if (this.reportContextInfo == null || this.reportContextInfo.ReportViewContext == null) return;
            UpdateContextConfiguration();
            UpdateReport(0, false);
        }

        private void OnGridLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribed at once, so the grid's handlers are hooked only once even when Loaded
            // fires again.
            this.grid.Loaded -= OnGridLoaded;
            this.grid.GridSettingsChanged += OnGridSettingsChanged;
            this.grid.PropertyChanged += OnGridPropertyChanged;
        }

        /// <summary>Columns, groups or sorts changed by the user are stored with the report context.</summary>
        private void OnGridSettingsChanged(object sender, EventArgs e)
        {
            // With SaveGridSettingsMode No, grid changes stay local and are not pushed to the
            // context.
            if (this.SaveGridSettingsMode == SettingsSaveMode.No) return;
            UpdateContextConfiguration();
            // HasSettings is raised after the configuration update, since the clear settings state
            // depends on it.
            OnPropertyChanged("HasSettings");
        }

        private void OnGridPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The expander button appears and hides as the grid gains or loses groups.
            if (e.PropertyName == "HasGroups")
                OnPropertyChanged("IsGroupExpanderButtonVisible");
        }

        /// <summary>The auto refresh waits while the user drags or resizes in the grid.</summary>
        private void OnGridMouseOperationProgressChanged(object sender, EventArgs e)
        {
            // At the end of a mouse operation UpdateRefreshTimer takes over the timer again;
            // during one the timer stops so no refresh disturbs the drag.
            if (!this.grid.MouseOperationInProgress)
                UpdateRefreshTimer();
            else if (this.autoRefreshTimer != null)
                this.autoRefreshTimer.Stop();
        }

        private void OnGridSelectedRowChanged(ReportRowItem rowItem)
        {
            // A null row is ignored and the last selection kept.
            if (rowItem == null) return;
            this.gridRowIndexSettings = rowItem.ToReportRow();
            if (this.textModeGrid.Visibility == Visibility.Visible)
            {
                // Stop then Start restarts the countdown: changes at 0, 100 and 200 ms lead to one
                // tick at about 500 ms.
                this.textModeSelectionChangedTimer.Stop();
                this.textModeSelectionChangedTimer.Start();
            }
        }

        private void OnTextModeSelectionChangedTick(object sender, EventArgs e)
        {
            // Stopped in the tick so it fires once per burst of changes.
            this.textModeSelectionChangedTimer.Stop();
            // The existing list is refilled rather than replaced, so holders of the list see the
            // new selection; only ReportTextCellModel items are kept.
            this.selectedTextCells.Clear();
            this.selectedTextCells.AddRange(this.textModeGrid.SelectedItems.OfType<ReportTextCellModel>());
        }

        private void OnQuickAddColumnClick(object sender, RoutedEventArgs e)
        {
            // Gets the edit context for a new column and opens the column editor with the title
            // "Add Column".
            EditReportColumnAsync(() => this.reportContextInfo.GetAddColumnEditContextIdAsync(null, false), "Add Column");
        }

        private void EditReportColumn(ReportColumn column)
        {
            EditReportColumnAsync(() => this.reportContextInfo.GetEditColumnContextIdAsync(column.Id), "Edit Column");
        }

        private void DeleteReportColumn(ReportColumn column)
        {
            // Deletes on the reporting pool with no busy state; an error is shown and nothing
            // reloads.
            LocalServicesHelper.ReportingThreadPool.RunAsync(
                () => this.reportContextInfo.DeleteReportColumnAsync(column.Id),
                (args) =>
                {
                    if (args.Error != null) { HandleException(args.Error); return; }
                    // After a delete the current page is updated with a full refresh, so the grid
                    // is rebuilt without the column.
                    SilverDispatcher.BeginInvoke(this, () => UpdateReport(this.reportContextInfo.ReportViewContext.PageIndex, true));
                });
        }

        /// <summary>Opens the column editor of the report context and re-renders when it is closed.</summary>
        private void EditReportColumnAsync(Func<string> getEditContextId, string title)
        {
            LocalServicesHelper.ReportingThreadPool.RunAsync(
                () =>
                {
                    // The edit context id is fetched on the pool thread; an empty id opens no
                    // editor.
                    string editContextId = getEditContextId();
                    if (string.IsNullOrEmpty(editContextId)) return;
                    SilverDispatcher.BeginInvoke(this, () =>
                    {
                        // The editor dialog is built on the UI thread, 400 by 500, expanded.
                        var edit = LocalServicesHelper.EditObjectService.GetEditObjectDialog(editContextId, DecisionsFramework.ServiceLayer.Actions.Common.PropertyEditorType.Expanded, title, new Size(400, 500));
                        if (edit == null) return;
                        // Closing the editor updates the current page with a full refresh, however
                        // the editor was closed.
                        edit.Closed += (s, a) => UpdateReport(this.reportContextInfo.ReportViewContext.PageIndex, true);
                        edit.Show();
                    });
                },
                (args) => { if (args.Error != null) HandleException(args.Error); });
        }

        #endregion

        #region Menu and toolbar actions

        /// <summary>Opens the print/export dialog for the view that is shown.</summary>
        public void Export()
        {
            // Without a loaded view context there is nothing to export.
            if (this.reportContextInfo == null || this.reportContextInfo.ReportViewContext == null) return;
            // The grid configuration is pushed first so the export matches what is on screen.
            UpdateContextConfiguration();
            // The export section is named after the current view, or Data when none is set; for
            // example Charts gives the pair ("Charts", "[Charts]").
            string section = this.currentView == Views.None ? Views.Data.ToString() : this.currentView.ToString();
            var exportController = new PrintExportController<ReportViewerPart>((worker, view, part) => part, null, this, this.reportContextInfo.ReportId,
                new Tuple<string, string>[] { new Tuple<string, string>(section, string.Format("[{0}]", section)) }, this.FolderId);
            exportController.ShowDialog();
        }

        /// <summary>Offers the report's output handlers (print, send); the chosen one runs on the report context.</summary>
        private void ViewOutputReportAsync()
        {
            if (this.reportContextInfo == null || this.reportContextInfo.ReportViewContext == null) return;
            UpdateContextConfiguration();
            // The context id is read when the menu opens, so each handler runs against the context
            // shown at that time.
            string contextId = this.reportContextInfo.ReportViewContext.ContextId;
            // One menu item per output handler of the view context; a null list is treated as
            // empty.
            List<ContextMenuItem> items = (this.reportContextInfo.ReportViewContext.OutputHandlers ?? new FlowReference[0])
                .Select(handler => new ContextMenuItem(handler.Name, (cmi) => new ReportOutputHandler(handler).Show(contextId)))
                .ToList();
            // With no handlers the menu shows a single "No Output Handlers" item instead of
            // opening empty.
            if (items.Count == 0)
                items.Add(new ContextMenuItem("No Output Handlers"));
            new ContextMenuView(items).ShowAtRight(this.menuTarget ?? this);
        }

        internal void ChangeFavoritesAsync()
        {
            if (this.reportContextInfo == null || this.reportContextInfo.ReportViewContext == null) return;
            // The favorite service calls block, so a call on the UI thread restarts this method on
            // another thread and returns.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(ChangeFavoritesAsync);
                return;
            }
            try
            {
                SetIsBusy(true);
                // Adds or removes the favorite from the view context's current flag; the flag
                // flips only after the service call succeeds, as an exception skips it.
                if (!this.reportContextInfo.ReportViewContext.IsFavorite)
                    SilverServices.ReportViewService.AddReportToFavorites(SilverServices.Context, this.reportContextInfo.ReportId);
                else
                    SilverServices.ReportViewService.RemoveReportFromFavorites(SilverServices.Context, this.reportContextInfo.ReportId);
                this.reportContextInfo.ReportViewContext.IsFavorite = !this.reportContextInfo.ReportViewContext.IsFavorite;
                UpdateReportFavoriteState();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                // Busy ends in finally, whether the call succeeded or failed.
                SetIsBusy(false);
            }
        }

        private void UpdateReportFavoriteState()
        {
            // Switches to the UI thread with Send, which waits for the UI update before the
            // calling thread goes on.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(UpdateReportFavoriteState);
                return;
            }
            // Without a context the report counts as not favorite.
            bool isFavorite = this.reportContextInfo != null && this.reportContextInfo.IsReportFavorite;
            this.ReportViewerContext.IsFavorite = isFavorite;
            // The selector's favorites list is brought in line, when there is a selector and a
            // report id.
            if (this.reportSelector != null && this.reportContextInfo != null && this.reportContextInfo.ReportId != null)
            {
                if (isFavorite) this.reportSelector.AddToFavorites(this.reportContextInfo.ReportId);
                else this.reportSelector.RemoveFromFavorites(this.reportContextInfo.ReportId);
            }
        }

        internal void SetToolTip(DependencyObject element, string toolTipText)
        {
            // A ToolTip object already set keeps its look and gets new content; otherwise the text
            // becomes the tooltip.
            ToolTip toolTip = ToolTipService.GetToolTip(element) as ToolTip;
            if (toolTip != null)
                toolTip.Content = toolTipText;
            else
                ToolTipService.SetToolTip(element, toolTipText);
        }

        /// <summary>
        /// Shows the runtime filters of the report context in a dialog (Form mode) or inline above
        /// the report; the report is updated when they are confirmed (inline, also when a value changes or is applied).
        /// </summary>
        private void ShowRTEFilters()
        {
            if (this.reportContextInfo == null || this.reportContextInfo.ReportViewContext == null) return;
            LocalServicesHelper.ReportingThreadPool.RunAsync(
                () =>
                {
                    // The runtime edit context is built on the pool thread; an empty id shows no
                    // filters.
                    string editContextId = SilverServices.ReportViewService.BuildRuntimeEditContext(SilverServices.Context, this.reportContextInfo.ReportViewContext.ContextId);
                    if (!string.IsNullOrEmpty(editContextId))
                        SilverDispatcher.BeginInvoke(this, () => ShowRuntimeEditableFilters(editContextId));
                },
                (args) => { if (args.Error != null) HandleException(args.Error); });
        }

        private void ShowRuntimeEditableFilters(string contextId)
        {
            // Form mode opens a dialog, and closing it updates the report at page 0 with a full
            // refresh, whether or not anything changed.
            if (this.ShowFiltersMode == ShowFiltersMode.Form)
            {
                var edit = LocalServicesHelper.EditObjectService.GetEditObjectDialog(contextId, DecisionsFramework.ServiceLayer.Actions.Common.PropertyEditorType.Expanded, "Runtime Editable Filters", new Size(200, 350));
                if (edit == null) return;
                edit.Closed += (sender, args) => UpdateReport(0, true);
                edit.Show();
                return;
            }

            // Other modes host the edit panel inline in filtersPanelHost; with no panel nothing is
            // shown.
            EditEntityPanel panel = LocalServicesHelper.EditObjectService.GetEditObjectPanel(contextId);
            if (panel == null) return;
            panel.Closed += (sender, e) =>
            {
                // Closing the inline panel hides and clears it, and reloads only when the panel
                // was confirmed.
                this.IsEmbeddedFilterEditorVisible = Visibility.Collapsed;
                this.filtersPanelHost.Content = null;
                this.embeddedFilterEditor = null;
                if (panel.Confirmend) UpdateReport(0, true);
            };
            // Each change in the inline panel updates the report at page 0 with a full refresh.
            panel.Changed += (sender, e) => UpdateReport(0, true);
            // The panel becomes the embedded filter editor until its Closed handler clears it.
            this.embeddedFilterEditor = panel;
            this.filtersPanelHost.Content = panel;
            this.IsEmbeddedFilterEditorVisible = Visibility.Visible;
        }

        private void SaveReportDefinition()
        {
            if (this.reportContextInfo == null || this.reportContextInfo.ReportViewContext == null) return;
            // The configuration is pushed before the dialog so the saved definition includes the
            // current grid state.
            UpdateContextConfiguration();
            SaveReportDialog dlg = new SaveReportDialog();
            dlg.Closed += (sender, args) =>
            {
                // Only a dialog closed with a true result saves; override writes the current
                // report, the other modes save a copy, shared or not.
                if (dlg.DialogResult != true) return;
                if (dlg.SaveReportMode == SaveReportMode.OverrideCurrentReport)
                    SaveReportAsync();
                else
                    SaveAsAsync(dlg.ReportName, dlg.SaveReportMode == SaveReportMode.SaveAsInSharedFolder);
            };
            // The dialog gets the view context, which it is given after Closed is hooked and
            // before it is shown.
            dlg.ReportViewContext = this.reportContextInfo.ReportViewContext;
            dlg.Show();
        }

        private void SaveReportAsync()
        {
            LocalServicesHelper.ReportingThreadPool.RunAsync(
                () => this.reportContextInfo.SaveReportDefinition(this.reportContextInfo.Configuration),
                (args) =>
                {
                    if (args.Error != null) { HandleException(args.Error); return; }
                    // After a successful save the structure-changed flag is cleared on the UI
                    // thread.
                    SilverDispatcher.BeginInvoke(this, () => this.IsStructureChanged = false);
                });
        }

        /// <summary>Saves a copy of the report and shows the copy.</summary>
        private void SaveAsAsync(string name, bool shared)
        {
            // Filled by the pool work and read in its completion callback.
            ReportViewContext saved = null;
            LocalServicesHelper.ReportingThreadPool.RunAsync(
                () => saved = this.reportContextInfo.SaveAsReportDefinition(name, shared),
                (args) =>
                {
                    if (args.Error != null) { HandleException(args.Error); return; }
                    // A null result changes nothing.
                    if (saved == null) return;
                    SilverDispatcher.BeginInvoke(this, () =>
                    {
                        // After a save-as the viewer shows the copy: its id replaces ReportId, the
                        // selector shows its name and the report loads at page 0.
                        this.IsStructureChanged = false;
                        this.reportContextInfo.ReportId = saved.ReportId;
                        if (this.reportSelector != null) this.reportSelector.RefreshSelection(saved.ReportId, name);
                        LoadReport(0);
                    });
                });
        }

        /// <summary>Drops the user's grid changes of this report and reloads its saved definition.</summary>
        private void DiscardReportChanged()
        {
            if (this.reportContextInfo == null || this.reportContextInfo.ReportViewContext == null) return;
            LocalServicesHelper.ReportingThreadPool.RunAsync(
                () =>
                {
                    // The saved changes are discarded before the configuration is reset, and both
                    // run on the pool thread.
                    this.reportContextInfo.DiscardChangesAsync();
                    this.reportContextInfo.ResetConfiguration();
                },
                (args) =>
                {
                    if (args.Error != null) { HandleException(args.Error); return; }
                    // On success the report reloads from page 0 on the UI thread.
                    SilverDispatcher.BeginInvoke(this, () => LoadReport(0));
                });
        }

        #endregion

        #region Interfaces

        void IRunFlowHandler.RunFlowHandler(string flowId, bool showUI)
        {
            // The flow runs on the grid's selected row; with no row or context nothing runs.
            ReportRowItem row = this.grid.SelectedItem as ReportRowItem;
            if (this.reportContextInfo == null || row == null) return;
            LocalServicesHelper.ReportingThreadPool.RunAsync(
                () => this.reportContextInfo.RunRowFlowHandler(flowId, row.ToReportRow()),
                (args) => { if (args.Error != null) HandleException(args.Error); });
        }

        IRunFlowHandler IProvider<IRunFlowHandler>.GetProvidedStuff()
        {
            // The part provides itself as the flow handler.
            return this;
        }

        ITableTemplateProvider IProvider<ITableTemplateProvider>.GetProvidedStuff()
        {
            return this;
        }

        TableTemplate ITableTemplateProvider.Template
        {
            // The cell template comes from the context, or is null without one; SummaryTemplate
            // gives null.
            get { return this.reportContextInfo != null ? this.reportContextInfo.CellTemplate : null; }
        }

        TableTemplate ITableTemplateProvider.SummaryTemplate
        {
            get { return null; }
        }

        /// <summary>Once the stored settings are read, the settings id follows the restored ComponentId.</summary>
        void IReadComplete.ReadComplete()
        {
            // The settings id follows the ComponentId restored with the settings.
            this.settingsIdPart = this.ComponentId.ToString();
        }

        void IBeforeWrite.BeforeWrite()
        {
            // Grid state is pushed into the context configuration before the settings are written,
            // when a view context exists.
            if (this.reportContextInfo != null && this.reportContextInfo.ReportViewContext != null)
                UpdateContextConfiguration();
        }

        /// <summary>A page that embeds the viewer can name the report to show ("ReportId").</summary>
        void IConfigurableComponent.Configure(ISilverContext context, Dictionary<string, object> data)
        {
            // Null data is ignored, and a ReportId that is not a string is ignored too.
            if (data == null) return;
            object reportId;
            if (data.TryGetValue("ReportId", out reportId) && reportId is string)
            {
                // The id becomes the default report; with a context it also becomes the context's
                // report, marked as set by the context, with no reload here.
                this.DefaultReportID = (string)reportId;
                if (this.reportContextInfo != null)
                {
                    this.reportContextInfo.ReportId = this.DefaultReportID;
                    this.reportContextInfo.IsSourceSetInContext = true;
                }
            }
        }

        public ExportElement Export(PrintExportContext context)
        {
            // Looks for the "ReportContextId" pair that RuntimeData stored under this component's
            // id, so the export uses the same server context.
            string componentId = this.ComponentId.ToString();
            string reportContextId = null;
            if (context != null && context.RuntimeData != null && context.RuntimeData.ContainsKey(componentId))
            {
                DataPair pair = (context.RuntimeData[componentId] ?? new DataPair[0]).FirstOrDefault(dp => dp.Name == "ReportContextId");
                if (pair != null) reportContextId = pair.OutputValue as string;
            }
            // Without a stored id the viewer's own current context id is used.
            if (string.IsNullOrWhiteSpace(reportContextId))
                reportContextId = this.ReportContextId;

            // The matrix view exports its matrix; every other view exports the report rows.
            if (this.currentView == Views.Matrix)
                return Matrix.MatrixPart.ExportMatrixToHtml(context, this.reportContextInfo != null ? this.reportContextInfo.ReportId : null, reportContextId);

            // The folder comes from the export context when one is given; the report is the
            // context's report, or DefaultReportID without a context.
            return new ExportReportView
            {
                ComponentId = componentId,
                FolderId = context != null ? context.FolderId : this.FolderId,
                ReportId = this.reportContextInfo != null ? this.reportContextInfo.ReportId : this.DefaultReportID,
                ReportContextId = reportContextId
            };
        }

        string IPrintExportEx.ComponentId
        {
            // The component id as text, the same key Export looks up in RuntimeData.
            get { return this.ComponentId.ToString(); }
        }

        /// <summary>The current report context id under "ReportContextId", so Export finds the same context.</summary>
        public DataPair[] RuntimeData
        {
            get
            {
                // An empty array when no context id is known, else one pair named
                // "ReportContextId".
                string reportContextId = this.ReportContextId;
                return string.IsNullOrWhiteSpace(reportContextId)
                    ? new DataPair[0]
                    : new DataPair[] { new DataPair { Name = "ReportContextId", OutputValue = reportContextId } };
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            // Null, not an empty array, when no default report is set; otherwise one usage with
            // the role "Report".
            return string.IsNullOrWhiteSpace(this.DefaultReportID) ? null : new ElementUsageData[]
            {
                new ElementUsageData { ToEntityId = this.DefaultReportID, Role = "Report" }
            };
        }

        #endregion
    }
}
