/*
 * Holds the settings and lifecycle of a page component that shows a report's matrix output. Every
 * property setter raises a change notification, which the companion partial class copies into
 * matrixOutputHost, and the constructor copies size changes made in the host back into the part,
 * so the two stay in step. InitializePart takes one of two paths. The design-time path only
 * captions the chosen report. The runtime path builds a ReportContextInfo, wires the host's
 * loaders and handlers, loads the report and subscribes to folder and report notification buses.
 * Settings the attributes do not persist are saved and read by hand, and the export members give
 * the print framework the report and view context ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Matrix;
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Export;
using NorbeTix.UI.Forms;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Logging;
using static NorbeTix.UI.SilverServices;
using NorbeTix.UI.Themes;
using NorbeTix.UI.XamlConverters;
using DecisionsFramework.Design;
using DecisionsFramework.Design.Flow.CoreSteps;
using NorbeTix.UI;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Page;
using DecisionsFramework.Design.Page.Layouts;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Messaging;
using System.ComponentModel;
using Welnotec.Controls.ReportDesigner;
using Welnotec.Components.Page.ReportViewer;
using Welnotec.Components.Page.ReportViewer.Controls;

namespace Welnotec.Components.Page.Matrix
{
    public partial class MatrixPart : SilverPart, IWritable, IPrintExport, IElementLinkProvider, IPrintExportEx, IConfigurableComponent
    {
        /// <summary>
        /// Section name shared by the matrix source and limit properties, so they are grouped
        /// together in the property editor.
        /// </summary>
        private const string MatrixDataSection = "Matrix Data";
        #region Properties

        /// <summary>
        /// Id of the report the matrix is built from. A change raises ReportId, and the
        /// OnPropertyChanged override turns that into a refresh of the design-time caption. At
        /// runtime a null value makes InitializeRuntimeState stop before any report, refresh action
        /// or bus listener is set up.
        /// </summary>
        [PropertyClassification(0, "Matrix Source", MatrixDataSection)]
        [WritableValue]
        [ReportWithMatrixPickerEditor]
        public string ReportId
        {
            get { return reportId; }
            set
            {
                if (reportId == value) return;
                reportId = value;
                OnPropertyChanged("ReportId");
            }
        }

        #region Matrix Source Limits

        /// <summary>
        /// Captions passed to the editor of the nullable LimitMatrixRowsAndColumns, one for each of
        /// its three states.
        /// </summary>
        private const string DEFAULT_STRING = "Use Designer Settings";
        private const string TRUE_STRING = "Yes";
        private const string FALSE_STRING = "No";

        /// <summary>
        /// The value, null included, is copied into contextInfo.Configuration only once, in
        /// InitializeRuntimeState. MatrixMaxRows and MatrixMaxColumns are passed on only when it is
        /// exactly true, so later changes have no effect on a loaded part.
        /// </summary>
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        [PropertyClassification(10, "Limit Rows And Columns", MatrixDataSection)]
        public bool? LimitMatrixRowsAndColumns
        {
            get { return limitMatrixRowsAndColumns; }
            set
            {
                if (limitMatrixRowsAndColumns == value)
                    return;
                limitMatrixRowsAndColumns = value;
                OnPropertyChanged("LimitMatrixRowsAndColumns");
            }
        }


        /// <summary>
        /// Applied only when LimitMatrixRowsAndColumns is true and this value is above zero. For
        /// example, 0 leaves the configuration's own maximum untouched, while 50 becomes
        /// MatrixMaxRows. The field starts at 100.
        /// </summary>
        [WritableValue]
        [PropertyHiddenByValue("LimitMatrixRowsAndColumns", true, false)]
        [PropertyClassification(11, "Maximum Rows", MatrixDataSection)]
        public int MatrixMaxRows
        {
            get { return matrixMaxRows; }
            set
            {
                if (matrixMaxRows == value)
                    return;
                matrixMaxRows = value;
                OnPropertyChanged("MatrixMaxRows");
            }
        }

        /// <summary>
        /// Follows the same rule as MatrixMaxRows: it is copied at runtime initialization only when
        /// the limit is on and the value is positive. It defaults to 100.
        /// </summary>
        [WritableValue]
        [PropertyHiddenByValue("LimitMatrixRowsAndColumns", true, false)]
        [PropertyClassification(12, "Maximum Columns", MatrixDataSection)]
        public int MatrixMaxColumns
        {
            get { return matrixMaxColumns; }
            set
            {
                if (matrixMaxColumns == value)
                    return;
                matrixMaxColumns = value;
                OnPropertyChanged("MatrixMaxColumns");
            }
        }
        #endregion

        #region Behavior
        /// <summary>
        /// The setter has no equality check, so every assignment raises a change notification, even
        /// when the value is unchanged.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Keep Search Open", "Behavior")]
        public bool KeepSearchOpen
        {
            get { return keepSearchOpen; }
            set
            {
                keepSearchOpen = value;
                OnPropertyChanged("KeepSearchOpen");
            }
        }

        /// <summary>
        /// Has no equality check either. ShowExportButton is declared hidden by this property's
        /// value.
        /// </summary>
        [WritableValue]
        [PropertyClassification(2, "Show Header", "Behavior")]
        public bool ShowSilverpartHeader
        {
            get { return showSilverpartHeader; }
            set
            {
                showSilverpartHeader = value;
                OnPropertyChanged("ShowSilverpartHeader");
            }
        }

        /// <summary>
        /// Not marked WritableValue. It is persisted under the key _dataDrillView by IWritable.Save
        /// and Read, and falls back to Grid when the key is missing. LoadCellDataAsync casts it to
        /// Views when opening an intersection's data.
        /// </summary>
        [PropertyClassification(3, "Data Drill View", "Behavior")]
        public DataDrillView DataDrillView
        {

            get{ return dataDrillView; }
            set
            {
                dataDrillView = value;
                OnPropertyChanged("DataDrillView");
            }
        }

        /// <summary>
        /// The column, row and item size settings all take the same path. A change raises a
        /// notification that the OnPropertyChanged override copies to the matching matrixOutputHost
        /// property, and a change made in the host is copied back by the handler set in the
        /// constructor. The equality checks in these setters end that round trip once both sides
        /// hold the same value.
        /// </summary>
        [PropertyClassification(10, "Column Size Mode", "Matrix Display Settings")]
        [WritableValue]
        public MatrixCellSizeMode ColumnSizeMode
        {
            get { return columnSizeMode; }
            set
            {
                if (columnSizeMode == value) return;
                columnSizeMode = value;
                OnPropertyChanged("ColumnSizeMode");
            }
        }

        [PropertyClassification(11, "Minimum Column Width", "Matrix Display Settings")]
        [PropertyHiddenByValue("ColumnSizeMode", MatrixCellSizeMode.UseMinimum, false)]
        [WritableValue]
        public double MinimumColumnWidth
        {
            get { return minimumColumnWidth; }
            set
            {
                if (minimumColumnWidth == value) return;
                minimumColumnWidth = value;
                OnPropertyChanged("MinimumColumnWidth");
            }
        }

        [PropertyHiddenByValue("ColumnSizeMode", MatrixCellSizeMode.UseValue, false)]
        [WritableValue]
        [PropertyClassification(12, "Column Width", "Matrix Display Settings")]
        public double ColumnDesiredWidth
        {
            get { return columnDesiredWidth; }
            set
            {
                if (columnDesiredWidth == value) return;
                columnDesiredWidth = value;
                OnPropertyChanged("ColumnDesiredWidth");
            }
        }

        [WritableValue]
        [PropertyClassification(13, "Row Size Mode", "Matrix Display Settings")]
        public MatrixCellSizeMode RowSizeMode
        {
            get { return rowSizeMode; }
            set
            {
                if (rowSizeMode == value) return;
                rowSizeMode = value;
                OnPropertyChanged("RowSizeMode");
            }
        }

        [PropertyClassification(14, "Minimum Row Height", "Matrix Display Settings")]
        [PropertyHiddenByValue("RowSizeMode", MatrixCellSizeMode.UseMinimum, false)]
        [WritableValue]
        public double MinimumRowHeight
        {
            get { return minimumRowHeight; }
            set
            {
                if (minimumRowHeight == value) return;
                minimumRowHeight = value;
                OnPropertyChanged("MinimumRowHeight");
            }
        }

        [WritableValue]
        [PropertyHiddenByValue("RowSizeMode", MatrixCellSizeMode.UseValue, false)]
        [PropertyClassification(15, "Row Height", "Matrix Display Settings")]
        public double RowDesiredHeight
        {
            get { return rowDesiredHeight; }
            set
            {
                if (rowDesiredHeight == value) return;
                rowDesiredHeight = value;
                OnPropertyChanged("RowDesiredHeight");
            }
        }

        [PropertyClassification(16, "Item Size Mode", "Matrix Display Settings")]
        [WritableValue]
        public MatrixCellSizeMode ItemSizeMode
        {
            get { return itemSizeMode; }
            set
            {
                if (itemSizeMode == value) return;
                itemSizeMode = value;
                OnPropertyChanged("ItemSizeMode");
            }
        }

        [PropertyHiddenByValue("ItemSizeMode", MatrixCellSizeMode.UseValue, false)]
        [WritableValue]
        [PropertyClassification(17, "Item Width", "Matrix Display Settings")]
        public double ItemWidth
        {
            get { return itemWidth; }
            set
            {
                if (itemWidth == value) return;
                itemWidth = value;
                OnPropertyChanged("ItemWidth");
            }
        }

        [PropertyClassification(18, "Item Height", "Matrix Display Settings")]
        [WritableValue]
        [PropertyHiddenByValue("ItemSizeMode", MatrixCellSizeMode.UseValue, false)]
        public double ItemHeight
        {
            get { return itemHeight; }
            set
            {
                if (itemHeight == value) return;
                itemHeight = value;
                OnPropertyChanged("ItemHeight");
            }
        }

        /// <summary>
        /// Not WritableValue: it is persisted under _itemsAcrossIntersection. The equality check
        /// runs before the clamp, so a negative value becomes 1 while zero is stored as given. For
        /// example, -3 is stored as 1 and 0 stays 0.
        /// </summary>
        [PropertyClassification(19, "Items Across Intersection", "Matrix Display Settings")]
        public int ItemsAcrossIntersection
        {
            get { return itemsAcrossIntersection; }
            set
            {
                if (itemsAcrossIntersection == value) return;
                if (value < 0) value = 1;
                itemsAcrossIntersection = value;
                OnPropertyChanged("ItemsAcrossIntersection");
            }
        }

        /// <summary>
        /// InitializeRuntimeState also assigns this directly to matrixOutputHost, so the host has
        /// it before any change notification fires.
        /// </summary>
        [PropertyClassification(20, "Show Configuration", "Matrix Display Settings")]
        [WritableValue]
        public bool ShowConfiguration
        {
            get { return showConfiguration; }
            set
            {
                if (showConfiguration == value) return;
                showConfiguration = value;
                OnPropertyChanged("ShowConfiguration");
            }
        }

        [WritableValue]
        [PropertyClassification(21, "Allow Customization", "Matrix Display Settings")]
        public bool AllowCustomization
        {
            get { return allowCustomization; }
            set
            {
                if (allowCustomization == value) return;
                allowCustomization = value;
                OnPropertyChanged("AllowCustomization");
            }
        }
        #endregion

        /// <summary>
        /// Popup shows runtime filters in a dialog. Any other mode shows them in the inline panel.
        /// InlineStartOpen also opens them on load when the report has runtime filters. A missing saved
        /// value reads back as InlineStartOpen.
        /// </summary>
        [WritableValue]
        [PropertyClassification(22, "Show Filters Mode", "Matrix Display Settings")]
        public ShowFiltersMode ShowFiltersMode
        {
            get { return showFiltersMode; }
            set
            {
                showFiltersMode = value;
                OnPropertyChanged("ShowFiltersMode");
            }
        }

        #region Refresh Settings
        /// <summary>
        /// Computed, never stored. It is true when any of the four event-driven refresh flags is
        /// set. Each of those setters raises a change for this name, so the Minimum Refresh
        /// Interval editor, which is hidden by this value, is checked again.
        /// </summary>
        [PropertyHidden]
        public bool ConfigureMinRefreshInterval
        {
            get { return (RefreshOnAnyFolderChange || RefreshOnContainedEntityChange || RefreshOnCurrentFolderChange || RefreshOnTreeChange); }
        }

        /// <summary>
        /// UpdateRefreshTimer reads this each time a load or edit finishes, and when it is false
        /// the timer is not restarted. A timer that is already running still ticks once more,
        /// because only OnRefreshTimerTick stops it.
        /// </summary>
        [PropertyClassification(1, "Auto Refresh", "Refresh Settings")]
        [WritableValue]
        public bool AutoRefresh
        {
            get { return autoRefresh; }
            set
            {
                autoRefresh = value;
                OnPropertyChanged("AutoRefresh");

            }

        }

        /// <summary>
        /// Used only when the timer is first created, and only if it is above zero. Later changes
        /// do not reach a timer that already exists.
        /// </summary>
        [PropertyHiddenByValue("AutoRefresh", false, true)]
        [WritableValue]
        [PropertyClassification(2, "Refresh Time", "Refresh Settings")]
        public TimeSpan AutoRefreshInterval
        {
            get
            {
                return autoRefreshInterval;
            }
            set
            {
                autoRefreshInterval = value;
                OnPropertyChanged("AutoRefreshInterval");

            }

        }

        /// <summary>
        /// When set, OnFolderChanged reacts to a change of any folder, not only the part's own
        /// FolderId.
        /// </summary>
        [PropertyClassification(3, "On Any Folder Change", "Refresh Settings")]
        [WritableValue]
        public bool RefreshOnAnyFolderChange
        {
            get { return refreshOnAnyFolderChange; }
            set
            {
                if (refreshOnAnyFolderChange == value)
                    return;
                refreshOnAnyFolderChange = value;
                OnPropertyChanged("RefreshOnAnyFolderChange");
                OnPropertyChanged("ConfigureMinRefreshInterval");
            }
        }

        /// <summary>
        /// Read by OnFolderEntitiesChanged to decide whether an entity change refreshes the matrix.
        /// </summary>
        [PropertyClassification(4, "On Contained Entity Change", "Refresh Settings")]
        [WritableValue]
        public bool RefreshOnContainedEntityChange
        {
            get { return refreshOnContainedEntityChange; }
            set
            {
                if (refreshOnContainedEntityChange == value)
                    return;
                refreshOnContainedEntityChange = value;
                OnPropertyChanged("RefreshOnContainedEntityChange");
                OnPropertyChanged("ConfigureMinRefreshInterval");
            }
        }

        /// <summary>
        /// OnFolderChanged refreshes for this flag only when the message names the part's own
        /// FolderId, unless RefreshOnAnyFolderChange is also set.
        /// </summary>
        [PropertyClassification(5, "On Current Folder Change", "Refresh Settings")]
        [WritableValue]
        public bool RefreshOnCurrentFolderChange
        {
            get { return refreshOnCurrentFolderChange; }
            set
            {
                if (refreshOnCurrentFolderChange == value)
                    return;
                refreshOnCurrentFolderChange = value;
                OnPropertyChanged("RefreshOnCurrentFolderChange");
                OnPropertyChanged("ConfigureMinRefreshInterval");
            }
        }

        /// <summary>
        /// Makes OnFolderAdded and OnFolderRemoved refresh for any folder, and OnFolderChanged for
        /// the part's own folder, or any folder when RefreshOnAnyFolderChange is also set.
        /// </summary>
        [PropertyClassification(6, "On Tree Change", "Refresh Settings")]
        [WritableValue]
        public bool RefreshOnTreeChange
        {
            get { return refreshOnTreeChange; }
            set
            {
                if (refreshOnTreeChange == value)
                    return;
                refreshOnTreeChange = value;
                OnPropertyChanged("RefreshOnTreeChange");
                OnPropertyChanged("ConfigureMinRefreshInterval");
            }
        }

        /// <summary>
        /// Not WritableValue: it is persisted as _intervalBetweenEvents and defaults to five
        /// seconds. It becomes the Interval of temporizedRefreshAction once, during runtime
        /// initialization, and every event-driven refresh goes through that action.
        /// </summary>
        [PropertyClassification(7, "Minimum Refresh Interval", "Refresh Settings")]
        [PropertyHiddenByValue("ConfigureMinRefreshInterval", true, false)]
        public TimeSpan IntervalBetweenEvents
        {
            get
            {
                return intervalBetweenEvents;
            }
            set
            {
                intervalBetweenEvents = value;
                OnPropertyChanged("IntervalBetweenEvents");

            }

        }

        /// <summary>
        /// Persisted by hand under _refreshReportByFolder, and true by default. When set, a
        /// RefreshReportByFolderMessage whose FolderId equals the part's folder triggers a refresh.
        /// </summary>
        [PropertyClassification(8, "Report Update For Folder", "Refresh Settings")]
        public bool RefreshReportByFolder
        {
            get { return refreshReportByFolder; }
            set
            {
                if (refreshReportByFolder == value)
                    return;
                refreshReportByFolder = value;
                OnPropertyChanged("RefreshReportByFolder");
            }
        }


        /// <summary>
        /// Also raises EditReportKeys so the Report Keys editor is shown or hidden. A match needs
        /// the message's folder to equal the part's folder and at least one message key to appear
        /// in RefreshReportKeys.
        /// </summary>
        [WritableValue]
        [PropertyClassification(9, "Report Key Update For Folder", "Refresh Settings")]
        public bool RefreshReportByFolderAndKey
        {
            get { return refreshReportByFolderAndKey; }
            set
            {
                if (refreshReportByFolderAndKey == value)
                    return;
                refreshReportByFolderAndKey = value;
                OnPropertyChanged("RefreshReportByFolderAndKey");
                OnPropertyChanged("EditReportKeys");
            }
        }
        /// <summary>
        /// Key-only messages carry no folder, so the handler passes the part's own FolderId and
        /// only the key list decides.
        /// </summary>
        [WritableValue]
        [PropertyClassification(10, "Report Key Update", "Refresh Settings")]
        public bool RefreshReportByKey
        {
            get { return refreshReportByKey; }
            set
            {
                if (refreshReportByKey == value)
                    return;
                refreshReportByKey = value;
                OnPropertyChanged("RefreshReportByKey");
                OnPropertyChanged("EditReportKeys");
            }
        }

        /// <summary>
        /// True when either key-based refresh mode is on. Both setters raise a change for this
        /// name.
        /// </summary>
        [PropertyHidden]
        public bool EditReportKeys
        {
            get { return RefreshReportByFolderAndKey || RefreshReportByKey; }
        }

        /// <summary>
        /// A null or empty array means no key message can trigger a refresh. Keys are matched by
        /// exact string equality.
        /// </summary>
        [WritableValue]
        [PropertyClassification(11, "Report Keys", "Refresh Settings")]
        [PropertyHiddenByValue("EditReportKeys", true, false)]
        public string[] RefreshReportKeys
        {
            get { return refreshReportKeys; }
            set
            {
                refreshReportKeys = value;
                OnPropertyChanged("RefreshReportKeys");
            }
        }
        #endregion
        
                /// <summary>
                /// The setter also raises IsExportButtonVisible, the Visibility form of this flag,
                /// so anything bound to it updates.
                /// </summary>
                [PropertyClassification(7, "Show Export As", "Behavior")]
        [PropertyHiddenByValue("ShowSilverpartHeader", false, true)]
        [WritableValue]
        public bool ShowExportButton
        {
            get { return showExportButton; }
            set
            {
                if (showExportButton == value)
                    return;

                showExportButton = value;

                OnPropertyChanged("ShowExportButton");
                OnPropertyChanged("IsExportButtonVisible");
            }
        }

        #endregion

        #region Initialization

        public MatrixPart()
        {
            InitializeComponent();
            // Bindings declared in the layout resolve against the part itself.
            LayoutRoot.DataContext = this;
            Title = "Matrix";
            this.ComponentName = "Matrix";
            SilverPartType = NorbeTix.UI.Controls.SilverPartType.BaseContent;
            // The template's star brush is kept so UpdateReportFavoriteState can restore it when
            // the report is not a favorite.
            originalStarFill = pathStar.Fill;

            // Copies each size and display setting the host changes back into the part, so it is
            // saved with the page. Together with the OnPropertyChanged override this gives a
            // two-way sync. The part setters' equality checks stop the echo when the host raises
            // its own change again.
            matrixOutputHost.PropertyChanged += (s, a) =>
            {
                if (a.PropertyName == "ColumnSizeMode")
                    ColumnSizeMode = matrixOutputHost.ColumnSizeMode;
                else if (a.PropertyName == "MinimumColumnWidth")
                    MinimumColumnWidth = matrixOutputHost.MinimumColumnWidth;
                else if (a.PropertyName == "ColumnDesiredWidth")
                    ColumnDesiredWidth = matrixOutputHost.ColumnDesiredWidth;
                else if (a.PropertyName == "RowSizeMode")
                    RowSizeMode = matrixOutputHost.RowSizeMode;
                else if (a.PropertyName == "MinimumRowHeight")
                    MinimumRowHeight = matrixOutputHost.MinimumRowHeight;
                else if (a.PropertyName == "RowDesiredHeight")
                    RowDesiredHeight = matrixOutputHost.RowDesiredHeight;
                else if (a.PropertyName == "ItemSizeMode")
                    ItemSizeMode = matrixOutputHost.ItemSizeMode;
                else if (a.PropertyName == "ItemWidth")
                    ItemWidth = matrixOutputHost.ItemWidth;
                else if (a.PropertyName == "ItemHeight")
                    ItemHeight = matrixOutputHost.ItemHeight;
                else if (a.PropertyName == "ShowConfiguration")
                    ShowConfiguration = matrixOutputHost.ShowConfiguration;
                else if (a.PropertyName == "ItemsAcrossIntersection")
                    ItemsAcrossIntersection = matrixOutputHost.ItemsAcrossIntersection;
            };
        }

        /// <summary>
        /// Preview is treated like Runtime, so a previewed page loads live data. Every other state
        /// gets the design-time placeholder.
        /// </summary>
        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            base.InitializePart(context);
            if (EnvironmentState == SilverEnvironmentState.Runtime || EnvironmentState == SilverEnvironmentState.Preview)
            {
                InitializeRuntimeState();
            }
            else
            {
                InitializeDesignTimeState();
            }
        }

        private void InitializeDesignTimeState()
        {
            // The design surface must not interact with the matrix, so hit testing is turned off
            // for the whole layout before the caption is filled in.
            LayoutRoot.IsHitTestVisible = false;
            UpdateDesignTimeReportInfo();
        }

        private void InitializeRuntimeState()
        {
            // contextInfo is created before the ReportId check. Members that only test it for
            // null, such as Search and ShowRTEFilters, therefore find an object even when no
            // report is chosen. Filter values come from the page context.
            contextInfo = new ReportContextInfo(this);
            contextInfo.FilterValues = ReportContextManager.GetFiltersFromContext(Context);
            contextInfo.Configuration.LimitMatrixRowsAndColumns = LimitMatrixRowsAndColumns;
            // Limits pass through only when the flag is exactly true. With MatrixMaxRows 0 and
            // MatrixMaxColumns 20, only the column limit is set.
            if (contextInfo.Configuration.LimitMatrixRowsAndColumns == true)
            {
                if (MatrixMaxRows > 0) contextInfo.Configuration.MatrixMaxRows = MatrixMaxRows;
                if (MatrixMaxColumns > 0) contextInfo.Configuration.MatrixMaxColumns = MatrixMaxColumns;
            }

            // Cell clicks, item action menus, dimension show and hide requests and the
            // configuration menu are all routed to this part's methods.
            matrixOutputHost.Opacity = 1;
            matrixOutputHost.CellDataLoader = LoadCellDataAsync;
            matrixOutputHost.CellItemDataLoader = GetItemActionsLoader;
            matrixOutputHost.ShowRowDimensionHandler = ShowRowDimension;
            matrixOutputHost.HideRowDimensionHandler = HideRowDimension;
            matrixOutputHost.ShowColumnDimensionHandler = ShowColumnDimension;
            matrixOutputHost.HideColumnDimensionHandler = HideColumnDimension;
            matrixOutputHost.ShowConfiguration = ShowConfiguration;
            matrixOutputHost.ConfigureMenuBuilder = BuildConfigurationMenu;

            // The edit button's enabled state follows the inline filter panel's Visibility through
            // an inverting converter, so it reflects whether that panel is shown.
            btnEdit.SetBinding(Control.IsEnabledProperty, new Binding
            {
                Source = filtersPanelHost,
                Path = new PropertyPath("Visibility"),
                Converter = new InvertVisibilityToBooleanConverter()
            });

            // Without a report, no lookup, load, refresh action or bus listener is set up.
            if (ReportId == null) return;

            hybridReportLookup.SelectedReportId = contextInfo.ReportId;
            hybridReportLookup.SelectedReportName = contextInfo.ReportName;
            hybridReportLookup.ShowFavorites = true;
            hybridReportLookup.ShowSnapshotsMode = ShowSnapshotMode.No;
            hybridReportLookup.ReportSelected += OnSelectedReportChanged;

            InitializeContextAsync();

            // Event-driven refreshes run through this action. It is created before the listeners
            // below, so RunRefreshByEvent always finds it when a message arrives.
            temporizedRefreshAction = new TemporizedAction(() => LoadMatrixOutputAsync(false));
            temporizedRefreshAction.Interval = IntervalBetweenEvents;

            // All listeners deliver on the UI thread. Three refresh message types share the
            // overloaded handler OnRefreshReportByFolderOrKey, and two filter message types share
            // OnRuntimeFilterValueChanged; the compiler picks the overload that matches each
            // message type.
            NotificationBusUtils.AddListener<FolderEntitiesChangedMessage>(this, KnownNotificationBuses.FolderNotificationBus, OnFolderEntitiesChanged, MessageThreadOption.UIThread);
            NotificationBusUtils.AddListener<FolderChangedMessage>(this, KnownNotificationBuses.FolderNotificationBus, OnFolderChanged, MessageThreadOption.UIThread);
            NotificationBusUtils.AddListener<FolderRemovedMessage>(this, KnownNotificationBuses.FolderNotificationBus, OnFolderRemoved, MessageThreadOption.UIThread);
            NotificationBusUtils.AddListener<FolderAddedMessage>(this, KnownNotificationBuses.FolderNotificationBus, OnFolderAdded, MessageThreadOption.UIThread);
            NotificationBusUtils.AddListener<RefreshReportByFolderMessage>(this, KnownNotificationBuses.RefreshReportNotificationBus, OnRefreshReportByFolderOrKey, MessageThreadOption.UIThread);
            NotificationBusUtils.AddListener<RefreshReportByKeysMessage>(this, KnownNotificationBuses.RefreshReportNotificationBus, OnRefreshReportByFolderOrKey, MessageThreadOption.UIThread);
            NotificationBusUtils.AddListener<RefreshReportByFolderAndKeysMessage>(this, KnownNotificationBuses.RefreshReportNotificationBus, OnRefreshReportByFolderOrKey, MessageThreadOption.UIThread);
            NotificationBusUtils.AddListener<RuntimeFiltersChangedMessage>(this, KnownNotificationBuses.RefreshReportNotificationBus, OnRuntimeFilterValueChanged, MessageThreadOption.UIThread);
            NotificationBusUtils.AddListener<ChangeReportValuesEvent>(this, KnownNotificationBuses.FolderNotificationBus, OnRuntimeFilterValueChanged, MessageThreadOption.UIThread);
            ReportClientEvents.Register();
        }

        /// <summary>
        /// Reloads only when the lookup picks a report other than the current one, so choosing the
        /// same report again does nothing.
        /// </summary>
        private void OnSelectedReportChanged(object sender, ReportSelectedEventArgs e)
        {
            if (ReportId != e.ReportId)
            {
                ReportId = e.ReportId;
                InitializeContextAsync();
            }
        }

        #endregion

        #region Write and Read Properties

        /// <summary>
        /// Restores the settings saved by hand in IWritable.Save, after the base class has read the
        /// attribute-marked ones. Missing keys fall back: ShowFiltersMode to InlineStartOpen, the
        /// drill view to Grid and ItemsAcrossIntersection to 1. The interval and folder refresh
        /// flag keep their field start values of five seconds and true.
        /// </summary>
        void IWritable.Read(ReadStream stream)
        {
            base.Read(stream);

            if (stream.ContainsValue("ShowFiltersMode"))
                showFiltersMode = stream.GetValue<ShowFiltersMode>("ShowFiltersMode");
            else
                showFiltersMode = ShowFiltersMode.InlineStartOpen;

            if (stream.ContainsValue("_dataDrillView"))
                dataDrillView = stream.GetValue<DataDrillView>("_dataDrillView");
                                else
                                    dataDrillView = DataDrillView.Grid;

            if (stream.ContainsValue("_intervalBetweenEvents"))
                intervalBetweenEvents = stream.GetValue<TimeSpan>("_intervalBetweenEvents");

            if (stream.ContainsValue("_refreshReportByFolder"))
                refreshReportByFolder = stream.GetValue<bool>("_refreshReportByFolder");

            // Set through the property so the negative clamp and the change notification apply,
            // which also pushes the value to matrixOutputHost.
            if (stream.ContainsValue("_itemsAcrossIntersection"))
                ItemsAcrossIntersection = stream.GetValue<int>("_itemsAcrossIntersection");
            else
                ItemsAcrossIntersection = 1;

        }

        /// <summary>
        /// Key names must match those Read looks for. Some use a leading underscore that the
        /// property names do not have.
        /// </summary>
        void IWritable.Save(WriteStream stream)
        {
            base.Save(stream);

            stream.Add("ShowFiltersMode", showFiltersMode);
            stream.Add("_dataDrillView", dataDrillView);
            stream.Add("_intervalBetweenEvents", intervalBetweenEvents);
            stream.Add("_refreshReportByFolder", refreshReportByFolder);
            stream.Add("_itemsAcrossIntersection", ItemsAcrossIntersection);
        }
        #endregion

        #region IPrintExport implementation
        /// <summary>
        /// Builds the export element for a print or export run. A report context id recorded for
        /// this component in the export context's runtime data takes priority. Otherwise the part's
        /// live view context id is used, which is empty when no report has loaded.
        /// </summary>
        public ExportElement Export(PrintExportContext context)
        {
            var componentId = ComponentId.ToString();
            var reportContextId = string.Empty;

            //if we have a context, try to see if a report context id was provided for this component
            if (context != null && context.RuntimeData != null)
            {
                var dataPairs = context.RuntimeData;
                if (dataPairs.ContainsKey(componentId))
                {
                    // A null entry is treated as an empty array, and only a pair named
                    // ReportContextId is used. A non-string OutputValue becomes null through the
                    // as cast and falls back to the part's own id below.
                    var dataPair = (dataPairs[componentId] ?? new DataPair[0]).FirstOrDefault(dp => dp.Name == "ReportContextId");
                    if (dataPair != null)
                        reportContextId = dataPair.OutputValue as string;
                }
            }

            //otherwise fall back to the report context id of this part
            if (String.IsNullOrWhiteSpace(reportContextId))
                reportContextId = GetReportViewContextId();


            var layout = new ExportMatrixView();
            layout.ComponentId = componentId;
            layout.FolderId = context.FolderId;
            layout.ReportId = reportId;
            layout.ReportContextId = reportContextId;
            return layout;
        }

        /// <summary>
        /// Static variant for callers that already know the report. It sets no ComponentId and
        /// passes reportContextId through unchanged, null by default.
        /// </summary>
        internal static ExportElement ExportMatrixToHtml(PrintExportContext context, string reportId, string reportContextId = null)
        {
            var layout = new ExportMatrixView();
            layout.FolderId = context.FolderId;
            layout.ReportId = reportId;
            layout.ReportContextId = reportContextId;
            return layout;
        }

        /// <summary>
        /// Gives the export framework the id as text, the same form Export uses as the key into the
        /// runtime data.
        /// </summary>
        string IPrintExportEx.ComponentId
        {
            get { return ComponentId.ToString(); }
        }

        /// <summary>
        /// Supplies the pair that Export later reads back: one ReportContextId entry while a view
        /// context exists, otherwise an empty array.
        /// </summary>
        public DataPair[] RuntimeData
        {
            get
            {
                var data = new List<DataPair>();

                var reportContextId = GetReportViewContextId();
                if (!string.IsNullOrWhiteSpace(reportContextId))
                {
                    data.Add(new DataPair
                    {
                        Name = "ReportContextId",
                        OutputValue = reportContextId
                    });
                }

                return data.ToArray();
            }
        }

        #endregion

        #region IElementLinkProvider implementation

        /// <summary>
        /// Reports the chosen report as a dependency with the role Report. A blank ReportId returns
        /// null, not an empty array.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            return String.IsNullOrWhiteSpace(this.ReportId) ? null : new ElementUsageData[]
            {
                new ElementUsageData
                {
                    ToEntityId = this.ReportId,
                    Role = "Report"
                }
            };
        }

        #endregion
    }
}
