/*
 * Declares the designer-facing settings of the report viewer part. Each property is filed under a
 * Behavior or View category by PropertyClassification (grid, text, preview, rich text, matrix,
 * chart, layout view, calendar, refresh), and PropertyHiddenByValue ties its visibility to the
 * values of other properties. Setters write a backing field and raise OnPropertyChanged for the
 * property itself, and also for any derived property whose value depends on it, so bound editors
 * and views re-read them. Some setters return early when the value is unchanged and others always
 * notify. The read-only properties HasPreview, CanSetPreviewWidth, AvailableCalendarViewNames and
 * DefaultCalendarView are recomputed from the stored fields on every read.
 */
namespace Welnotec.Components.Page.ReportViewer {
  using NorbeTix.UI.Controls.Matrix;
  using DecisionsFramework.Design.Properties;
  using DecisionsFramework.Design.Properties.Attributes;
  using DecisionsFramework.Design.ConfigurationStorage.Attributes;
  using Welnotec.Controls.ReportDesigner;
  using DecisionsFramework.Utilities.validation.Rules;
  using System;
  using System.Linq;

  public partial class ReportViewerPart {
    /// <summary>
    /// Expander display mode for grouped grids, shown only when the grid view and grouping settings
    /// make it relevant.
    /// </summary>
    [PropertyClassification(4, "Show Group Collapse/Expand As", new string[] { "Behavior", "Grid", "Grouping" })]
    [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
    [WritableValue]
    [PropertyHiddenByValue("AllowGrouping", false, true)]
    public OptionShowMode ShowGroupExpanderMode {
      get { return this.showGroupExpanderMode; }
      set {
        // An unchanged value returns before any notification, so re-assigning the same mode causes
        // no refresh.
        if (this.showGroupExpanderMode == value) return;
        this.showGroupExpanderMode = value;
        OnPropertyChanged("ShowGroupExpanderMode");
        // IsGroupExpanderButtonVisible is raised as well so that anything bound to that derived
        // name re-evaluates when the mode changes.
        OnPropertyChanged("IsGroupExpanderButtonVisible");
      }
    }
    [PropertyClassification(1, "Show Grouping Option", new string[] { "Behavior", "Text", "Grouping" })]
    [PropertyHiddenByValue("IsTextViewEnabled", true, false)]
    [WritableValue]
    public bool ShowGroupingOptionsInTextView {
      get { return this.showGroupingOptionsInTextView; }
      set {
        if (this.showGroupingOptionsInTextView == value) return;
        this.showGroupingOptionsInTextView = value;
        OnPropertyChanged("ShowGroupHeaderInTextViews");
      }
    }
    [PropertyClassification(2, "Show Only Value", new string[] { "Behavior", "Text", "Grouping" })]
    [PropertyHiddenByValue("IsTextViewEnabled", true, false)]
    [WritableValue]
    public bool ShowOnlyGroupValueInTextView {
      get { return this.showOnlyGroupValueInTextView; }
      set {
        if (this.showOnlyGroupValueInTextView == value) return;
        this.showOnlyGroupValueInTextView = value;
        OnPropertyChanged("ShowColumnName");
      }
    }
    [PropertyClassification(1, "Display Mode", new string[] { "View", "Preview" })]
    [WritableValue]
    public PreviewDisplayMode PreviewDisplayMode {
      get {
        return this.previewDisplayMode;
      }
      set {
        if (this.previewDisplayMode == value)
          return;
        this.previewDisplayMode = value;
        this.OnPropertyChanged("PreviewDisplayMode");
        // HasPreview and CanSetPreviewWidth have no setters of their own, so this setter is the
        // only place their change notifications are raised.
        this.OnPropertyChanged("HasPreview");
        this.OnPropertyChanged("CanSetPreviewWidth");
      }
    }
    [PropertyHidden]
    public bool HasPreview {
      get {
        // A preview pane exists for every mode except None and ElementMenu.
        return this.previewDisplayMode != PreviewDisplayMode.ElementMenu && this.previewDisplayMode != PreviewDisplayMode.None;
      }
    }
    [PropertyHidden]
    public bool CanSetPreviewWidth {
      get {
        // Width applies only to side-by-side layouts, which includes ElementMenu even though
        // HasPreview is false there, so the width can be set while no preview is shown.
        return this.previewDisplayMode == PreviewDisplayMode.RightSide || this.previewDisplayMode == PreviewDisplayMode.ElementMenu;
      }
    }
    [PropertyClassification(2, "Width", new string[] { "View", "Preview" })]
    [PropertyHiddenByValue("CanSetPreviewWidth", true, false)]
    public double PreviewWidth {
      get {
        return this.previewWidth;
      }
      set {
        // Doubles are compared exactly here, so any small difference counts as a change, and NaN
        // never equals itself, so assigning NaN always notifies.
        if (this.previewWidth == value)
          return;
        this.previewWidth = value;
        this.OnPropertyChanged("PreviewWidth");
      }
    }
    [PropertyClassification(3, "Height", new string[] { "View", "Preview" })]
    [PropertyHiddenByValue("HasPreview", true, false)]
    public double PreviewHeight {
      get {
        return this.previewHeight;
      }
      set {
        if (this.previewHeight == value)
          return;
        this.previewHeight = value;
        this.OnPropertyChanged("PreviewHeight");
      }
    }
    /// <summary>
    /// Hidden when the mode is ElementMenu or actions are not shown. It shares order 3 and the
    /// "Height" label with PreviewHeight in the same group.
    /// </summary>
    [PropertyHiddenByValue("PreviewDisplayMode", PreviewDisplayMode.ElementMenu, false)]
    [PropertyClassification(3, "Height", new string[] { "View", "Preview" })]
    [WritableValue]
    [PropertyHiddenByValue("PreviewShowActions", true, false)]
    public double ActionHeight {
      get {
        return this.actionHeight;
      }
      set {
        if (this.actionHeight == value)
          return;
        this.actionHeight = value;
        this.OnPropertyChanged("ActionHeight");
      }
    }
    [PropertyClassification(4, "Show Actions", new string[] { "View", "Preview" })]
    [WritableValue]
    public bool PreviewShowActions {
      get {
        return this.previewShowActions;
      }
      set {
        if (this.previewShowActions == value)
          return;
        this.previewShowActions = value;
        this.OnPropertyChanged("PreviewShowActions");
      }
    }
    [PropertyClassification(1, "Columns", new string[] { "View", "Rich Text" })]
    [WritableValue]
    [PropertyHiddenByValue("IsBlurbViewEnabled", false, true)]
    public int DisplayColumns {
      get {
        // The getter floors the result at 1 without changing the field. For example, a stored 0 or
        // -2 reads back as 1, and a stored 3 reads back as 3.
        return this.displayColumns < 1 ? 1 : this.displayColumns;
      }
      set {
        // The raw value is stored without an equality check or any change notification, so bound
        // views only see the new column count the next time they read the property.
        this.displayColumns = value;
      }
    }
    [PropertyClassification(2, "Show Action Bar", new string[] { "View", "Rich Text" })]
    [PropertyHiddenByValue("IsBlurbViewEnabled", false, true)]
    [WritableValue]
    public bool ShowActionBar {
      get { return this.showActionBar; }
      set {
        // There is no equality guard, so every assignment, even of the same value, raises all
        // three notifications.
        this.showActionBar = value;
        this.OnPropertyChanged("ShowActionBar");
        // DisplayMinActions and ActionBarHeight are also raised because bindings on those names
        // depend on this flag.
        this.OnPropertyChanged("DisplayMinActions");
        this.OnPropertyChanged("ActionBarHeight");
      }
    }
    [PropertyClassification(3, "Minimum Number of Primary Actions", new string[] { "View", "Rich Text" })]
    [WritableValue]
    [PropertyHiddenByValue("IsBlurbViewEnabled", false, true)]
    [PropertyHiddenByValue("ShowActionBar", false, true)]
    public int MinPrimaryActions {
      get { return this.minPrimaryActions; }
      set {
        this.minPrimaryActions = value;
        this.OnPropertyChanged("MinPrimaryActions");
      }
    }
    [PropertyClassification(4, "Minimum Number of Secondary Actions", new string[] { "View", "Rich Text" })]
    [WritableValue]
    [PropertyHiddenByValue("IsBlurbViewEnabled", false, true)]
    [PropertyHiddenByValue("ShowActionBar", false, true)]
    public int MinSecondaryActions {
      get { return this.minSecondaryActions; }
      set {
        this.minSecondaryActions = value;
        this.OnPropertyChanged("MinSecondaryActions");
      }
    }
    [PropertyClassification(1, "Column Size Mode", new string[] { "View", "Matrix" })]
    [WritableValue]
    [PropertyHiddenByValue("IsMatrixViewEnabled", true, false)]
    public MatrixCellSizeMode ColumnSizeMode {
      get {
        return this.columnSizeMode;
      }
      set {
        if (this.columnSizeMode == value)
          return;
        this.columnSizeMode = value;
        // This notification is what makes the designer re-evaluate the visibility attributes that
        // name ColumnSizeMode on the two width properties.
        this.OnPropertyChanged("ColumnSizeMode");
      }
    }
    [PropertyHiddenByValue("ColumnSizeMode", MatrixCellSizeMode.UseMinimum, false)]
    [PropertyClassification(2, "Minimum Column Width", new string[] { "View", "Matrix" })]
    [PropertyHiddenByValue("IsMatrixViewEnabled", true, false)]
    [WritableValue]
    public double MinimumColumnWidth {
      get {
        return this.minimumColumnWidth;
      }
      set {
        if (this.minimumColumnWidth == value)
          return;
        this.minimumColumnWidth = value;
        this.OnPropertyChanged("MinimumColumnWidth");
      }
    }
    [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
    [WritableValue]
    [PropertyHiddenByValue("ColumnSizeMode", MatrixCellSizeMode.UseValue, false)]
    [PropertyClassification(3, "Column Width", new string[] { "View", "Matrix" })]
    public double ColumnDesiredWidth {
      get { return this.columnDesiredWidth; }
      set {
        if (this.columnDesiredWidth == value) return;
        this.columnDesiredWidth = value;
        this.OnPropertyChanged("ColumnDesiredWidth");
      }
    }
    [PropertyClassification(4, "Row Size Mode", new string[] { "View", "Matrix" })]
    [WritableValue]
    [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
    public MatrixCellSizeMode RowSizeMode {
      get { return this.rowSizeMode; }
      set {
        if (this.rowSizeMode == value) return;
        this.rowSizeMode = value;
        this.OnPropertyChanged("RowSizeMode");
      }
    }
    [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
    [WritableValue]
    [PropertyClassification(5, "Minimum Row Height", new string[] { "View", "Matrix" })]
    [PropertyHiddenByValue("RowSizeMode", MatrixCellSizeMode.UseMinimum, false)]
    public double MinimumRowHeight {
      get {
        return this.minimumRowHeight;
      }
      set {
        if (this.minimumRowHeight == value)
          return;
        this.minimumRowHeight = value;
        this.OnPropertyChanged("MinimumRowHeight");
      }
    }
    [PropertyClassification(6, "Row Height", new string[] { "View", "Matrix" })]
    [WritableValue]
    [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
    [PropertyHiddenByValue("RowSizeMode", MatrixCellSizeMode.UseValue, false)]
    public double RowDesiredHeight {
      get { return this.rowDesiredHeight; }
      set {
        if (this.rowDesiredHeight == value)
          return;
        this.rowDesiredHeight = value;
        this.OnPropertyChanged("RowDesiredHeight");
      }
    }
    [WritableValue]
    [PropertyClassification(7, "Item Size Mode", new string[] { "View", "Matrix" })]
    [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
    public MatrixCellSizeMode ItemSizeMode {
      get {
        return this.itemSizeMode;
      }
      set {
        if (this.itemSizeMode == value)
          return;
        this.itemSizeMode = value;
        this.OnPropertyChanged("ItemSizeMode");
      }
    }
    [WritableValue]
    [PropertyHiddenByValue("ItemSizeMode", MatrixCellSizeMode.UseValue, false)]
    [PropertyClassification(8, "Item Width", new string[] { "View", "Matrix" })]
    [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
    public double ItemWidth {
      get {
        return this.itemWidth;
      }
      set {
        if (this.itemWidth == value)
          return;
        this.itemWidth = value;
        this.OnPropertyChanged("ItemWidth");
      }
    }
    [WritableValue]
    [PropertyHiddenByValue("ItemSizeMode", MatrixCellSizeMode.UseValue, false)]
    [PropertyClassification(9, "Item Height", new string[] { "View", "Matrix" })]
    [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
    public double ItemHeight {
      get {
        return this.itemHeight;
      }
      set {
        if (this.itemHeight == value)
          return;
        this.itemHeight = value;
        this.OnPropertyChanged("ItemHeight");
      }
    }
    [PropertyClassification(9, "Items Across Intersection", new string[] { "View", "Matrix" })]
    [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
    public int ItemsAcrossIntersection {
      get {
        // The getter clamps at read time, so a stored 0 reads back as 1.
        return Math.Max(1, this.itemsAcrossIntersection);
      }
      set {
        // The comparison uses the raw incoming value, before it is adjusted below.
        if (this.itemsAcrossIntersection == value)
          return;
        // Negative input is replaced by 1 before it is stored, while 0 is stored as given. For
        // example, -3 stores 1, and 0 stores 0 but reads back as 1.
        if (value < 0)
          value = 1;
        this.itemsAcrossIntersection = value;
        this.OnPropertyChanged("ItemAcrossIntersection");
      }
    }
    [SilverPartPropertyEditor("Use Designer Settings", "Yes", "No")]
    [PropertyClassification(10, "Limit Rows And Columns", new string[] { "View", "Matrix" })]
    [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
    [WritableValue]
    public bool? LimitMatrixRowsAndColumns {
      get {
        return this.limitMatrixRowsAndColumns;
      }
      set {
        bool? oldValue = this.limitMatrixRowsAndColumns;
        bool? newValue = value;
        // Both the value and HasValue are compared because GetValueOrDefault alone would make null
        // and false look equal. For example, null to false passes the check, is stored and
        // notifies.
        if (oldValue.GetValueOrDefault() == newValue.GetValueOrDefault() && oldValue.HasValue == newValue.HasValue)
          return;
        this.limitMatrixRowsAndColumns = value;
        this.OnPropertyChanged("LimitMatrixRowsAndColumns");
      }
    }
    [PropertyHiddenByValue("LimitMatrixRowsAndColumns", true, false)]
    [WritableValue]
    [PropertyClassification(11, "Maximum Rows", new string[] { "View", "Matrix" })]
    [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
    public int MatrixMaxRows {
      get {
        return this.matrixMaxRows;
      }
      set {
        if (this.matrixMaxRows == value)
          return;
        this.matrixMaxRows = value;
        this.OnPropertyChanged("MatrixMaxRows");
      }
    }
    [PropertyClassification(12, "Maximum Columns", new string[] { "View", "Matrix" })]
    [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
    [PropertyHiddenByValue("LimitMatrixRowsAndColumns", true, false)]
    [WritableValue]
    public int MatrixMaxColumns {
      get {
        return this.matrixMaxColumns;
      }
      set {
        if (this.matrixMaxColumns == value)
          return;
        this.matrixMaxColumns = value;
        this.OnPropertyChanged("MatrixMaxColumns");
      }
    }
    [PropertyHiddenByValue("IsChartViewEnabled", false, true)]
    [WritableValue]
    [PropertyClassification(1, "Show Add/Remove Chart As", new string[] { "View", "Chart" })]
    public OptionShowMode ShowChartButtonsMode {
      get { return this.showChartButtonsMode; }
      set {
        if (this.showChartButtonsMode == value) return;
        this.showChartButtonsMode = value;
        // Three derived visibility names are raised as well, so each button's binding updates
        // together with the mode.
        this.OnPropertyChanged("ShowChartButtonsMode");
        this.OnPropertyChanged("AreChartButtonsVisible");
        this.OnPropertyChanged("IsAddChartButtonVisible");
        this.OnPropertyChanged("IsRemoveChartButtonVisible");
      }
    }
    [PropertyClassification(1, "Always Show Action On Row", new string[] { "View", "Text List" })]
    [PropertyHiddenByValue("IsTextViewEnabled", true, false)]
    public bool TextModeShowLinkOnHover {
      get {
        return this.textModeShowLinkOnHover;
      }
      set {
        // Every assignment notifies, including one that repeats the current value.
        this.textModeShowLinkOnHover = value;
        this.OnPropertyChanged("TextModeShowLinkOnHover");
      }
    }
    [WritableValue]
    [PropertyClassification(1, "Allow Group Collapsing", new string[] { "View", "Layout View" })]
    [PropertyHiddenByValue("IsCellsViewEnabled", false, true)]
    [PropertyHiddenByValue("AllowGrouping", false, true)]
    public bool AllowCellsGroupCollapse {
      get { return this.allowCellsGroupCollapse; }
      set {
        this.allowCellsGroupCollapse = value;
        this.OnPropertyChanged("AllowCellsGroupCollapse");
      }
    }
    [PropertyClassification(2, "Show Action Bar", new string[] { "View", "Layout View" })]
    [PropertyHiddenByValue("IsCellsViewEnabled", false, true)]
    [WritableValue]
    public bool ShowCellsActionBar {
      get { return this.showCellsActionBar; }
      set {
        this.showCellsActionBar = value;
        // DisplayCellsMinActions is raised too, so bindings that depend on the action bar state
        // refresh with it.
        this.OnPropertyChanged("ShowCellsActionBar");
        this.OnPropertyChanged("DisplayCellsMinActions");
      }
    }
    [PropertyClassification(3, "Minimum Number of Primary Actions", new string[] { "View", "Layout View" })]
    [WritableValue]
    [PropertyHiddenByValue("IsCellsViewEnabled", false, true)]
    [PropertyHiddenByValue("ShowCellsActionBar", false, true)]
    public int CellsMinPrimaryActions {
      get { return this.cellsMinPrimaryActions; }
      set {
        this.cellsMinPrimaryActions = value;
        this.OnPropertyChanged("CellsMinPrimaryActions");
      }
    }
    [PropertyClassification(4, "Minimum Number of Secondary Actions", new string[] { "View", "Layout View" })]
    [PropertyHiddenByValue("IsCellsViewEnabled", false, true)]
    [PropertyHiddenByValue("ShowCellsActionBar", false, true)]
    [WritableValue]
    public int CellsMinSecondaryActions {
      get { return this.cellsMinSecondaryActions; }
      set {
        this.cellsMinSecondaryActions = value;
        this.OnPropertyChanged("CellsMinSecondaryActions");
      }
    }
    [WritableValue]
    [PropertyHiddenByValue("IsCalendarViewEnabled", false, true)]
    [PropertyClassification(0, "Calendar View Modes", new string[] { "View", "Calendar View" })]
    [EnumList(typeof(CalendarViewMode), Sort = false)]
    public CalendarViewMode[] CalendarViewModes {
      get { return this.calendarViewModes; }
      set {
        // The array reference is stored as given, so changing its elements in place raises no
        // notification; assign a new array to refresh dependents.
        this.calendarViewModes = value;
        this.OnPropertyChanged("CalendarViewModes");
        // These three names are raised because the list of names and the validity of the default
        // view are both computed from this array.
        this.OnPropertyChanged("AvailableCalendarViewNames");
        this.OnPropertyChanged("DefaultCalendarViewName");
        this.OnPropertyChanged("DefaultCalendarView");
      }
    }
    [PropertyHidden]
    public string[] AvailableCalendarViewNames {
      get {
        // Each mode becomes its enum name, in array order. For example, {Month, Day} gives
        // ["Month", "Day"], and a null array gives null rather than an empty list.
        return this.CalendarViewModes == null ? null : this.CalendarViewModes.Select<CalendarViewMode, string>(v => v.ToString()).ToArray<string>();
      }
    }
    [PropertyClassification(1, "Default View Mode", new string[] { "View", "Calendar View" })]
    [SelectStringEditor("AvailableCalendarViewNames", SelectStringEditorType.DropDown, true, SortValues = false, IgnoreNulls = true)]
    [PropertyHiddenByValue("IsCalendarViewEnabled", false, true)]
    [WritableValue]
    public string DefaultCalendarViewName {
      get { return this.defaultCalendarView; }
      set {
        // Setting the name also notifies DefaultCalendarView, because that property is parsed from
        // this string on every read.
        this.defaultCalendarView = value;
        this.OnPropertyChanged("DefaultCalendarViewName");
        this.OnPropertyChanged("DefaultCalendarView");
      }
    }
    [PropertyHidden]
    public CalendarViewMode? DefaultCalendarView {
      // Enum.TryParse also accepts numeric strings, so a name such as "1" can parse; the
      // membership test then still applies whenever modes are configured.
      get {
        CalendarViewMode result;
        // Yields a view only when the stored name is non-empty, parses as a CalendarViewMode, and
        // is one of the configured modes (any, when none is configured); otherwise null. For
        // example, "Week" with modes {Day, Month} gives null.
        return !string.IsNullOrEmpty(this.DefaultCalendarViewName) && Enum.TryParse<CalendarViewMode>(this.DefaultCalendarViewName, out result) && (this.CalendarViewModes == null || this.CalendarViewModes.Contains<CalendarViewMode>(result)) ? new CalendarViewMode?(result) : new CalendarViewMode?();
      }
    }
    [WritableValue]
    [PropertyClassification(2, "Navigation Bar Visible", new string[] { "View", "Calendar View" })]
    [PropertyHiddenByValue("IsCalendarViewEnabled", false, true)]
    public bool IsCalendarNavigationBarVisible {
      get { return this.isCalendarNavigationBarVisible; }
      set {
        this.isCalendarNavigationBarVisible = value;
        this.OnPropertyChanged("IsCalendarNavigationBarVisible");
      }
    }
    [PropertyHiddenByValue("IsCalendarViewEnabled", false, true)]
    [WritableValue]
    [PropertyClassification(3, "Time Interval", new string[] { "View", "Calendar View" })]
    public int CalendarTimeInterval {
      get { return this.calendarTimeInterval; }
      set {
        this.calendarTimeInterval = value;
        this.OnPropertyChanged("CalendarTimeInterval");
      }
    }
    [NumberAboveRule(0)]
    [WritableValue]
    [PropertyHiddenByValue("IsCalendarViewEnabled", false, true)]
    [PropertyClassification(1, "Start Time(Hour)", new string[] { "View", "Calendar View", "Working Schedule" })]
    [NumberBelowRule(23)]
    public int CalendarStartHour {
      get { return this.calendarStartHour; }
      set {
        this.calendarStartHour = value;
        this.OnPropertyChanged("CalendarStartHour");
      }
    }
    [WritableValue]
    [NumberBelowRule(23)]
    [NumberAboveRule(0)]
    [PropertyHiddenByValue("IsCalendarViewEnabled", false, true)]
    [PropertyClassification(2, "End Time(Hour)", new string[] { "View", "Calendar View", "Working Schedule" })]
    public int CalendarEndHour {
      get { return this.calendarEndHour; }
      set {
        this.calendarEndHour = value;
        this.OnPropertyChanged("CalendarEndHour");
      }
    }
    [EnumList(typeof(DayOfWeek), Sort = false)]
    [WritableValue]
    [PropertyHiddenByValue("IsCalendarViewEnabled", false, true)]
    [PropertyClassification(3, "Days Of Week", new string[] { "View", "Calendar View", "Working Schedule" })]
    public DayOfWeek[] WorkingCalendarDays {
      get { return this.workingCalendarDays; }
      set {
        // As with CalendarViewModes, the array reference is kept, so later in-place edits raise no
        // notification.
        this.workingCalendarDays = value;
        this.OnPropertyChanged("WorkingCalendarDays");
      }
    }
    [PropertyClassification(1, "Auto Refresh", new string[] { "Behavior", "Refresh" })]
    [WritableValue]
    public bool AutoRefresh {
      get { return this.autoRefresh; }
      set {
        this.autoRefresh = value;
        this.OnPropertyChanged("AutoRefresh");
      }
    }
    [PropertyClassification(2, "Refresh Time", new string[] { "Behavior", "Refresh" })]
    [PropertyHiddenByValue("AutoRefresh", false, true)]
    [WritableValue]
    public TimeSpan AutoRefreshInterval {
      get { return this.autoRefreshInterval; }
      set {
        this.autoRefreshInterval = value;
        this.OnPropertyChanged("AutoRefreshInterval");
      }
    }
  }
}
