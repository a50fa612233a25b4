/*
 * Edits a report's matrix layout, which is a list of row and column dimensions plus grand-total
 * flags, and routes every change through the reporting service. SetupMatrix fills the lists of
 * offered dimension types from the report fields and stores the definition. Each editing call
 * sends one change to the service, fetches the whole definition back and assigns it to
 * MatrixDefinition. That assignment rebuilds both AxisConfig template parts and asks the owner to
 * refresh the preview. The total flags are dependency properties, and their change callback
 * resizes the grid borders and pushes the definition to the owner's callback.
 */
namespace Welnotec.Designers.Reports.Matrix
{
    using DecisionsFramework.Design.Report.Matrix;
    using DecisionsFramework.Design.Report.Matrix.Dimensions;
    using DecisionsFramework.Design.Report.Service.Comunication;
    using NorbeTix.UI;
    using NorbeTix.UI.Providers;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using DecisionsFramework.SL;
    using System;

    /// <summary>
    /// The rows and columns parts must both be present in the template, because
    /// UpdateMatrixDefinition returns without building anything while either one is missing.
    /// </summary>
    [TemplatePart(Name = TemplatePartColumnsConfig, Type = typeof(AxisConfig))]
    [TemplatePart(Name = TemplatePartRowsConfig, Type = typeof(AxisConfig))]
    public class MatrixConfig : Control, IProvider<MatrixConfig>
    {
        #region Template Parts Names
        /// <summary>
        /// These names are looked up with GetTemplateChild in OnApplyTemplate; a part that is
        /// missing or of the wrong type comes back null.
        /// </summary>
        private const string TemplatePartColumnsConfig = "PART_ColumnsConfig";
        private const string TemplatePartRowsConfig = "PART_RowsConfig";
        private const string TemplatePartMatrixPreview = "PART_MatrixPreview";
        #endregion
        #region Private Fields
        /// <summary>
        /// The total check boxes and borders are set from the template and replaced each time it is
        /// applied, so they stay null until then.
        /// </summary>
        private Border gridBorder;
        private Border totalColumnBorder;
        private AxisConfig _columnsConfig;
        private AxisConfig _rowsConfig;
        /// <summary>
        /// The definition currently shown; every service round trip replaces it with a freshly
        /// fetched instance through the MatrixDefinition setter.
        /// </summary>
        private MatrixDefinition _matrixDefinition;
        private CheckBox chkRowTotal;
        private CheckBox chkColumnTotal;
        /// <summary>
        /// Read only by the EventsAreDelayed setter, which reloads the definition when this flag is
        /// set as delay mode is switched off.
        /// </summary>
        private bool isDirty;
        private bool eventsAreDelayed;
        /// <summary>
        /// Receives the definition from SaveDefinition, which runs when a grand-total flag changes
        /// after the template is applied.
        /// </summary>
        private Action<MatrixDefinition> onMatrixDefinitionChanged;
        /// <summary>
        /// Invoked by UpdatePreview; when no handler is set, preview refreshes are silently
        /// skipped.
        /// </summary>
        private Action refreshMatrix;
        #endregion

        #region Public Properties + DP + Events
        /// <summary>
        /// Each collection is created per instance here because the default in dependency property
        /// metadata is a single object shared by every MatrixConfig, so without these lines all
        /// instances would edit the same lists.
        /// </summary>
        public MatrixConfig()
        {
            this.Style = MatrixResources.MatrixConfig;
            this.Fields = new ObservableCollection<ReportFieldInfo>();
            this.ColumnDimensionTypes = new ObservableCollection<AbstractDimension>();
            this.RowDimensionTypes = new ObservableCollection<AbstractDimension>();
        }
        /// <summary>
        /// Gets or sets event for matrix definition changed
        /// </summary>
        /// <value>
        /// The matrix definitions changed.
        /// </value>
        public Action<MatrixDefinition> MatrixDefinitionsChangedCallback
        {
            get { return onMatrixDefinitionChanged; }
            set { onMatrixDefinitionChanged = value; }
        }
        /// <summary>
        /// Gets or sets the refresh matrix handler.
        /// </summary>
        /// <value>
        /// The refresh matrix handler.
        /// </value>
        public Action RefreshMatrixHandler
        {
            get { return refreshMatrix; }
            set { refreshMatrix = value; }
        }
        /// <summary>
        /// Gets or sets the Fields available for inner configurations
        /// </summary>
        /// <value>
        /// The Fields.
        /// </value>
        public ObservableCollection<ReportFieldInfo>
            Fields
        {
            get { return (ObservableCollection<ReportFieldInfo>)GetValue(FieldsProperty); }
            set { SetValue(FieldsProperty, value); }
        }
        /// <summary>
        /// Gets or sets the column dimension types.
        /// </summary>
        /// <value>
        /// The column dimension types.
        /// </value>
        public ObservableCollection<AbstractDimension> ColumnDimensionTypes
        {
            get { return (ObservableCollection<AbstractDimension>)GetValue(ColumnDimensionTypesProperty); }
            protected set { SetValue(ColumnDimensionTypesProperty, value); }
        }
        /// <summary>
        /// Gets or sets the row dimension types.
        /// </summary>
        /// <value>
        /// The row dimension types.
        /// </value>
        public ObservableCollection<AbstractDimension> RowDimensionTypes
        {
            get { return (ObservableCollection<AbstractDimension>)GetValue(RowDimensionTypesProperty); }
            protected set { SetValue(RowDimensionTypesProperty, value); }
        }
        /// <summary>
        /// Check if Matrix has rows grand total set
        /// </summary>
        public bool HasRowsTotal
        {
            get { return (bool)GetValue(HasRowsTotalProperty); }
            protected set { SetValue(HasRowsTotalProperty, value); }
        }
        /// <summary>
        /// Check if Matrix has columns grand total set
        /// </summary>
        public bool HasColumnsTotal
        {
            get { return (bool)GetValue(HasColumnsTotalProperty); }
            protected set { SetValue(HasColumnsTotalProperty, value); }
        }

        #region DP Callbacks
        /// <summary>
        /// Runs for either total flag, and only when the value actually changes, so assigning the
        /// same flag again does not resize the grid or resave the definition.
        /// </summary>
        protected static void OnMatrixTotalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MatrixConfig matrix = d as MatrixConfig;
            if (matrix != null)
                matrix.UpdateMatrixTotals();
        }
        #endregion

        #region DP Fields


        /// <summary>
        /// The metadata defaults are shared instances; the constructor overwrites the three
        /// collection values per control.
        /// </summary>
        public static readonly DependencyProperty FieldsProperty = DependencyProperty.Register("Fields", typeof(ObservableCollection<ReportFieldInfo>), typeof(MatrixConfig), new PropertyMetadata(new ObservableCollection<ReportFieldInfo>()));
        public static readonly DependencyProperty ColumnDimensionTypesProperty = DependencyProperty.Register("ColumnDimensionTypes", typeof(ObservableCollection<AbstractDimension>), typeof(MatrixConfig), new PropertyMetadata(new ObservableCollection<AbstractDimension>()));
        public static readonly DependencyProperty RowDimensionTypesProperty = DependencyProperty.Register("RowDimensionTypes", typeof(ObservableCollection<AbstractDimension>), typeof(MatrixConfig), new PropertyMetadata(new ObservableCollection<AbstractDimension>()));
        /// <summary>
        /// Both total flags default to false and share one change callback, so toggling either one
        /// triggers UpdateMatrixTotals.
        /// </summary>
        public static readonly DependencyProperty HasRowsTotalProperty = DependencyProperty.Register("HasRowsTotal", typeof(bool), typeof(MatrixConfig), new PropertyMetadata(false, new PropertyChangedCallback(OnMatrixTotalPropertyChanged)));
        public static readonly DependencyProperty HasColumnsTotalProperty = DependencyProperty.Register("HasColumnsTotal", typeof(bool), typeof(MatrixConfig), new PropertyMetadata(false, new PropertyChangedCallback(OnMatrixTotalPropertyChanged)));
        #endregion
        #endregion

        #region Public methods

        /// <summary>
        /// fields must not be null, because its Length is read. With an empty array, both dimension
        /// lists and Fields stay empty, but the definition is still stored and applied. For
        /// example, fields of one string and two DateTime columns give 8 types per axis: All,
        /// Field, one Date/Aging pair, then Numeric Range, Summary, Calc and Label. With no date
        /// field there are 6.
        /// </summary>
        public void SetupMatrix(string reportContextId, ReportFieldInfo[] fields, MatrixDefinition matrixDefinition)
        {
            // Every service call in this class passes ReportContextId, so it must be set here
            // before any editing method is used.
            this.ReportContextId = reportContextId;
            // The lists are cleared first, so calling SetupMatrix again replaces the offered types
            // instead of appending duplicates.
            RowDimensionTypes.Clear();
            ColumnDimensionTypes.Clear();
            Fields.Clear();
            if (fields.Length > 0)
            {
                // then add dimension specific
                RowDimensionTypes.Add(new AllDimension() { DimensionTypeName = "All Dimension" });
                RowDimensionTypes.Add(new ByValueDimension() { DimensionTypeName = "Field Dimension" });
                ColumnDimensionTypes.Add(new AllDimension() { DimensionTypeName = "All Dimension" });
                ColumnDimensionTypes.Add(new ByValueDimension() { DimensionTypeName = "Field Dimension" });

                // Guards the date types so they are offered at most once, however many DateTime or
                // nullable DateTime fields the report has.
                var wasTimeAdded = false;
                foreach (var f in fields)
                {
                    var nType = f.DecisionsType.ToNativeType();
                    // ToNativeType maps the field's reporting type to a CLR type, and both
                    // DateTime and DateTime? qualify as dates.
                    if (wasTimeAdded == false && (nType == typeof(DateTime) || nType == typeof(DateTime?)))//add date dimension
                    {
                        this.RowDimensionTypes.Add(new ByDateValueDimension() { DimensionTypeName = "Date Dimension" });
                        this.RowDimensionTypes.Add(new AgingDimension() { DimensionTypeName = "Aging Dimension" });
                        this.ColumnDimensionTypes.Add(new ByDateValueDimension() { DimensionTypeName = "Date Dimension" });
                        this.ColumnDimensionTypes.Add(new AgingDimension() { DimensionTypeName = "Aging Dimension" });
                        wasTimeAdded = true;
                    }
                    // Every field is copied into Fields, including the date field that triggered
                    // the extra types.
                    Fields.Add(f);
                }

                // These four types are added after the field loop, so they always follow the date
                // types in the list order.
                RowDimensionTypes.Add(new NumericRangeDimension() { DimensionTypeName = "Numeric Range Dimension" });
                RowDimensionTypes.Add(new SummarizedValueDimension() { DimensionTypeName = "Summary Dimension" });
                RowDimensionTypes.Add(new CalculatedDimension() { DimensionTypeName = "Calc Dimension" });
                RowDimensionTypes.Add(new LabelDimension() { DimensionTypeName = "Label Dimension" });
                ColumnDimensionTypes.Add(new NumericRangeDimension() { DimensionTypeName = "Numeric Range Dimension" });
                ColumnDimensionTypes.Add(new SummarizedValueDimension() { DimensionTypeName = "Summary Dimension" });
                ColumnDimensionTypes.Add(new CalculatedDimension() { DimensionTypeName = "Calc Dimension" });
                ColumnDimensionTypes.Add(new LabelDimension() { DimensionTypeName = "Label Dimension" });
            }
            this._matrixDefinition = matrixDefinition;
            // If the template is not applied yet, this returns early; OnApplyTemplate later builds
            // the axes from the stored definition.
            UpdateMatrixDefinition(true);
        }
        /// <summary>
        /// Applies the template override.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Re-reads every template part, since a new template produces new instances of these
            // controls.
            base.OnApplyTemplate();
            // UI reference
            _rowsConfig = GetTemplateChild(TemplatePartRowsConfig) as AxisConfig;
            _columnsConfig = GetTemplateChild(TemplatePartColumnsConfig) as AxisConfig;
            gridBorder = GetTemplateChild("PART_GridBorder") as Border;
            totalColumnBorder = GetTemplateChild("PART_TotalColumnBorder") as Border;

            // Each Click handler is detached from the old check box before the new one is fetched,
            // so a reapplied template leaves no handler on a discarded control and never
            // subscribes twice.
            if (chkRowTotal != null) chkRowTotal.Click -= new RoutedEventHandler(OnRowTotalClick);
            chkRowTotal = GetTemplateChild("RowsTotal_Part") as CheckBox;
            if (chkRowTotal != null) chkRowTotal.Click += new RoutedEventHandler(OnRowTotalClick);

            if (chkColumnTotal != null) chkColumnTotal.Click -= new RoutedEventHandler(OnColumnTotalClick);
            chkColumnTotal = GetTemplateChild("ColumnTotal_Part") as CheckBox;
            if (chkColumnTotal != null) chkColumnTotal.Click += new RoutedEventHandler(OnColumnTotalClick);

            // Builds the axes from any definition stored before the template existed, without
            // refreshing the preview.
            UpdateMatrixDefinition(false);
        }
        #endregion
        #region Event Handler & Update methods

        private void OnRowTotalClick(object sender, RoutedEventArgs e)
        {
            // An indeterminate check box (IsChecked null) counts as unchecked. The box's own state
            // is not written locally: the service result comes back through MatrixDefinition and
            // sets HasRowsTotal.
            SetMatrixTotal(true, chkRowTotal.IsChecked ?? false);
        }

        private void OnColumnTotalClick(object sender, RoutedEventArgs e)
        {
            SetMatrixTotal(false, chkColumnTotal.IsChecked ?? false);
        }
        /// <summary>
        /// Updates the matrix definition.
        /// </summary>
        protected internal void UpdateMatrixDefinition(bool refreshPreview = true)
        {
            // Both axis parts come from the template, so nothing is rebuilt until OnApplyTemplate
            // has found them.
            if (_rowsConfig == null || _columnsConfig == null)
                return;

            // Both axes are emptied before being rebuilt, so the UI mirrors only the current
            // definition and never accumulates old dimensions.
            _rowsConfig.ResetConfig();
            _columnsConfig.ResetConfig();

            if (_matrixDefinition != null)
            {
                // A null ColDefinitions or RowDefinitions is treated as empty. Dimensions with no
                // matching config type from GetConfigByDimention are skipped, so they stay in the
                // definition but do not appear in the UI.
                foreach (AbstractDimension colDimension in _matrixDefinition.ColDefinitions ?? new AbstractDimension[0])
                {
                    // Each dimension gets a new config that is added to the axis, then bound to
                    // its dimension and shown in non-editing mode.
                    DimensionConfig colAddedElement = DimensionConfig.GetConfigByDimention(colDimension);
                    if (colAddedElement != null)
                    {
                        _columnsConfig.AddConfiguration(colAddedElement);
                        colAddedElement.DimensionDefinition = colDimension;
                        colAddedElement.IsEditing = false;
                    }
                }

                foreach (AbstractDimension rowDimension in _matrixDefinition.RowDefinitions ?? new AbstractDimension[0])
                {
                    DimensionConfig rowAddedElement = DimensionConfig.GetConfigByDimention(rowDimension);
                    if (rowAddedElement != null)
                    {
                        _rowsConfig.AddConfiguration(rowAddedElement);
                        rowAddedElement.DimensionDefinition = rowDimension;
                        rowAddedElement.IsEditing = false;
                    }
                }
                // These assignments fire OnMatrixTotalPropertyChanged only when a flag differs
                // from the previous definition. That resizes the grid and calls SaveDefinition,
                // which passes the new definition to the owner's callback.
                HasRowsTotal = _matrixDefinition.GrandTotalRows;
                HasColumnsTotal = _matrixDefinition.GrandTotalColumns;

                // OnApplyTemplate passes false here; SetupMatrix and the MatrixDefinition setter
                // pass true.
                if (refreshPreview)
                    UpdatePreview();
            }
        }
        /// <summary>
        /// Updates the matrix totals.
        /// </summary>
        private void UpdateMatrixTotals()
        {
            // Before the template is applied, neither the layout nor the definition is touched.
            // The flags are picked up once the template loads.
            if (gridBorder != null)
            {
                // Each grid border spans two cells when its total is on and one when it is off;
                // for example, HasRowsTotal true and HasColumnsTotal false give RowSpan 2 and
                // ColumnSpan 1.
                gridBorder.SetValue(Grid.RowSpanProperty, HasRowsTotal ? 2 : 1);
                gridBorder.SetValue(Grid.ColumnSpanProperty, HasColumnsTotal ? 2 : 1);
                if (totalColumnBorder != null)
                {
                    totalColumnBorder.SetValue(Grid.RowSpanProperty, HasRowsTotal ? 2 : 1);
                }
                // Writes the flags back into the definition and notifies the owner; this only
                // happens after the template is applied, because it sits inside the gridBorder
                // check.
                SaveDefinition();
            }
        }

        /// <summary>
        /// Updates the preview.
        /// </summary>
        protected internal void UpdatePreview()
        {
            if (RefreshMatrixHandler != null)
                RefreshMatrixHandler();
        }
        #endregion

        #region Update Matrix Server Side remoting

        /// <summary>
        /// Key sent with every reporting service call to identify the report being edited;
        /// SetupMatrix assigns it.
        /// </summary>
        public string ReportContextId { get; set; }
        /// <summary>
        /// Saves the definition.
        /// </summary>
        internal void SaveDefinition()
        {
            // The grand totals shown are written into the definition, which goes to the owner's
            // callback (the wizard sends it to the service).
            if (_matrixDefinition == null)
                return;
            // Copies the flags the control currently shows into the definition before it is handed
            // to the callback.
            _matrixDefinition.GrandTotalRows = HasRowsTotal;
            _matrixDefinition.GrandTotalColumns = HasColumnsTotal;
            if (onMatrixDefinitionChanged != null)
                onMatrixDefinitionChanged(_matrixDefinition);
        }

        /// <summary>
        /// Assigning this property is the single path by which fetched definitions reach the UI; it
        /// rebuilds both axes and refreshes the preview.
        /// </summary>
        public MatrixDefinition MatrixDefinition
        {
            get { return _matrixDefinition; }
            set { _matrixDefinition = value; UpdateMatrixDefinition(true); }
        }

        public bool IsDirty
        {
            get { return isDirty; }
            set { isDirty = value; }
        }

        /// <summary>
        /// When delay is switched off while IsDirty is set, the definition is reloaded from the
        /// service and IsDirty is cleared. Switching delay on, or setting the same value again, has
        /// no other effect.
        /// </summary>
        public bool EventsAreDelayed
        {
            get { return eventsAreDelayed; }
            set
            {
                if (eventsAreDelayed == value)
                    return;
                // Computed before the field is overwritten; because the value is known to differ,
                // a true old value means delay is being switched off.
                var eventsNeedToFire = eventsAreDelayed && isDirty;
                eventsAreDelayed = value;
                if (eventsNeedToFire)
                {
                    LoadMatrixDefinition();
                    isDirty = false;
                }
            }
        }
        /// <summary>
        /// Loads the matrix definition.
        /// </summary>
        public void LoadMatrixDefinition()
        {
            // The service fetch goes through StartSafeThread, and the property assignment goes
            // through SilverDispatcher.Send, because the setter rebuilds template controls.
            SilverDispatcher.StartSafeThread(delegate
            {
                var matrixDefinition = SilverServices.ReportingService.GetMatrixDefinition(SilverServices.Context, ReportContextId);
                SilverDispatcher.Send(() =>
                {
                    this.MatrixDefinition = matrixDefinition;
                });
            });
        }

        /// <summary>
        /// forRow true targets the grand total for rows, false the one for columns. The definition
        /// is always re-fetched afterwards, so the UI shows the state the service stored, not the
        /// requested value.
        /// </summary>
        public void SetMatrixTotal(bool forRow, bool enabled)
        {
            SilverDispatcher.StartSafeThread(delegate
            {
                // Each setter below follows the same steps: change one setting on the service,
                // fetch the full definition, then assign it through Send.
                SilverServices.ReportingService.SetMatrixTotal(SilverServices.Context, ReportContextId, forRow, enabled);
                var matrixDefinition = SilverServices.ReportingService.GetMatrixDefinition(SilverServices.Context, ReportContextId);
                SilverDispatcher.Send(() => this.MatrixDefinition = matrixDefinition);
            });
        }

        public void SetDimensionPercentage(string dimensionId, bool enabled)
        {
            SilverDispatcher.StartSafeThread(delegate
            {
                SilverServices.ReportingService.SetDimensionPercentage(SilverServices.Context, ReportContextId, dimensionId, enabled);
                var matrixDefinition = SilverServices.ReportingService.GetMatrixDefinition(SilverServices.Context, ReportContextId);
                SilverDispatcher.Send(() => this.MatrixDefinition = matrixDefinition);
            });
        }

        public void SetDimensionTotal(string dimensionId, bool enabled)
        {
            SilverDispatcher.StartSafeThread(delegate
            {
                SilverServices.ReportingService.SetDimensionTotal(SilverServices.Context, ReportContextId, dimensionId, enabled);
                var matrixDefinition = SilverServices.ReportingService.GetMatrixDefinition(SilverServices.Context, ReportContextId);
                SilverDispatcher.Send(() => this.MatrixDefinition = matrixDefinition);
            });
        }

        /// <summary>
        /// The service takes the dimension type's full name. A null element id means nothing was
        /// added, and the UI is left untouched.
        /// </summary>
        public void AddRowDimension(Type type)
        {
            SilverDispatcher.StartSafeThread(delegate
            {
                string elementId = SilverServices.ReportingService.AddMatrixRowDimension(SilverServices.Context, ReportContextId, type.FullName);
                if (elementId == null)
                    return;
                var matrixDefinition = SilverServices.ReportingService.GetMatrixDefinition(SilverServices.Context, ReportContextId);
                SilverDispatcher.Send(() => 
                {
                    this.MatrixDefinition = matrixDefinition;
                    // Runs after the assignment, because EditDimensionConfig searches configs that
                    // the MatrixDefinition setter has just rebuilt.
                    this.EditDimensionConfig(elementId);
                });
            });
        }

        public void AddColumnDimension(Type type)
        {
            SilverDispatcher.StartSafeThread(delegate
            {
                string elementId = SilverServices.ReportingService.AddMatrixColumnDimension(SilverServices.Context, ReportContextId, type.FullName);
                if (elementId == null)
                    return;
                var matrixDefinition = SilverServices.ReportingService.GetMatrixDefinition(SilverServices.Context, ReportContextId);
                SilverDispatcher.Send(() =>
                {
                    this.MatrixDefinition = matrixDefinition;
                    this.EditDimensionConfig(elementId);
                });
            });
        }

        /// <summary>
        /// Adds a child under parentId, then opens the editor for the new element, following the
        /// same steps as the dimension adds.
        /// </summary>
        public void AddChildElement(string parentId)
        {
            SilverDispatcher.StartSafeThread(delegate
            {
                string elementId = SilverServices.ReportingService.AddMatrixChildElement(SilverServices.Context, ReportContextId, parentId);
                if (elementId == null)
                    return;
                var matrixDefinition = SilverServices.ReportingService.GetMatrixDefinition(SilverServices.Context, ReportContextId);
                SilverDispatcher.Send(() =>
                {
                    this.MatrixDefinition = matrixDefinition;
                    this.EditDimensionConfig(elementId);
                });
            });
        }

        /// <summary>
        /// A null id returns before any service call. The definition is re-fetched only when the
        /// service reports that the move succeeded.
        /// </summary>
        public void MoveElement(string elementId, bool up)
        {
            if (elementId == null)
                return;
            SilverDispatcher.StartSafeThread(delegate
            {
                bool succeeded = SilverServices.ReportingService.MoveMatrixElement(SilverServices.Context, ReportContextId, elementId, up);
                if (succeeded)
                {
                    var matrixDefinition = SilverServices.ReportingService.GetMatrixDefinition(SilverServices.Context, ReportContextId);
                    SilverDispatcher.Send(() => this.MatrixDefinition = matrixDefinition);
                }
            });
        }

        /// <summary>
        /// Mirrors MoveElement: a null id is ignored, and the UI is refreshed only when the removal
        /// succeeded.
        /// </summary>
        public void Remove(string elementId)
        {
            if (elementId == null)
                return;
            SilverDispatcher.StartSafeThread(delegate
            {
                bool succeeded = SilverServices.ReportingService.RemoveMatrixElement(SilverServices.Context, ReportContextId, elementId);
                if (succeeded)
                {
                    var matrixDefinition = SilverServices.ReportingService.GetMatrixDefinition(SilverServices.Context, ReportContextId);
                    SilverDispatcher.Send(() => this.MatrixDefinition = matrixDefinition);
                }
            });
        }

        #endregion
        #region Dimensions configurations controller and suporting methods
        /// <summary>
        /// Edits the dimension config.
        /// </summary>
        /// <param name="elementId">The element id.</param>
        private void EditDimensionConfig(string elementId)
        {
            // Breadth-first search over both axes, rows first, descending into nested
            // DimensionConfigurations. It stops at the first config whose ElementId matches; for
            // example, a new child two levels deep is reached after all top-level configs are
            // checked.
            Queue<DimensionConfig> dimensionConfigs = new Queue<DimensionConfig>(_rowsConfig.DimensionConfigs.Union(_columnsConfig.DimensionConfigs));
            DimensionConfig configToEdit = null;
            while (dimensionConfigs.Count > 0)
            {
                DimensionConfig config = dimensionConfigs.Dequeue();
                if (config.ElementId == elementId)
                {
                    // For a matching group, the editor opens on its first inner configuration. An
                    // empty group falls back to the group itself.
                    if (config is DimensionConfigurations)
                        configToEdit = ((DimensionConfigurations)config).Configurations.FirstOrDefault();
                    if (configToEdit == null)
                        configToEdit = config;
                    break;
                }

                // Only group configs add children to the queue, so plain configs end their branch
                // of the search.
                if (config is DimensionConfigurations)
                {
                    foreach (var subConfig in ((DimensionConfigurations)config).DimensionConfigs)
                    {
                        dimensionConfigs.Enqueue(subConfig);
                    }
                }
            }

            // If no config matches, no editor is shown.
            if (configToEdit != null)
            {
                // A config not yet loaded opens its editor from its Loaded event, so the editor
                // appears once the rebuilt control is ready.
                if (configToEdit.IsLoaded)
                {
                    Controller.ShowEditor(configToEdit);
                }
                else
                {
                    configToEdit.Loaded += delegate { Controller.ShowEditor(configToEdit); };
                }
            }
        }



        #endregion
        #region DimensionConfigController Property
        /// <summary>
        /// Gets the controller object to handle dimension configurations
        /// </summary>
        internal DimensionConfigController Controller
        {
            // Created on first use and then reused, so each MatrixConfig has one controller for
            // all its editors.
            get
            {
                if (controller == null)
                {
                    controller = new DimensionConfigController();
                }
                return controller;
            }

        }
        DimensionConfigController controller = null;
        #endregion

        #region IProvider<MatrixConfig> Members

        /// <summary>
        /// Returns the control itself to satisfy IProvider.
        /// </summary>
        public MatrixConfig GetProvidedStuff()
        {
            return this;
        }

        #endregion
    }
}
