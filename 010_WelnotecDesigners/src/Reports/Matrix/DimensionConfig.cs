/*
 * Base control for one element of a matrix definition, shown either as a dimension on an axis or
 * as a field inside a dimension. GetConfigByDimention picks the config class for a dimension by
 * reflection and fills it. Setting DimensionDefinition then drives DataContext, the total and
 * percentage flags, the filtered field list and the selected field, and a hook lets each subclass
 * show the rest. The owning MatrixConfig is found through the parent dimension, the axis or the
 * visual tree, and supplies fields, report context and controller. Edit snapshots state and opens
 * MatrixElementEditor; Confirm or Cancel end the edit, and a click opens an options menu whose
 * items call the MatrixConfig by ElementId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using Welnotec.Designers.Reports.Matrix.Editors;

namespace Welnotec.Designers.Reports.Matrix
{
    /// <summary>
    /// Base of the controls that show one element of a matrix definition (a dimension of an axis, or
    /// a field inside a dimension). The element is edited on the server through a remote context
    /// (see MatrixElementEditor); every change reloads the whole definition into new configs.
    /// </summary>
    public abstract class DimensionConfig : Control
    {
        /// <summary>
        /// Backing store of DimensionDefinition; assigning this field directly skips everything the
        /// setter does (DataContext, flags, field list, field pick, hooks).
        /// </summary>
        protected AbstractDimension dimensionDefinition;
        /// <summary>
        /// Null lets every field through to FieldsView.
        /// </summary>
        private Predicate<object> fieldsFilter;
        /// <summary>
        /// Set explicitly for a field config; when null, ParentDimension falls back to the
        /// templated parent.
        /// </summary>
        private DimensionConfigurations parentDimension;
        /// <summary>
        /// Starts true and turns false for good once IsEditing changes to false or Confirm runs.
        /// </summary>
        private bool isNew = true;
        /// <summary>
        /// Snapshot taken by BeforeEdit and put back by Cancel, together with the next field.
        /// </summary>
        private SortOrder previousSortMethod;
        private ReportFieldInfo previousSelectedField;

        /// <summary>
        /// One shared empty collection returned by Fields while no MatrixConfig is reachable, so
        /// callers never get null.
        /// </summary>
        private static readonly ObservableCollection<ReportFieldInfo> NoFields = new ObservableCollection<ReportFieldInfo>();

        #region Dependency properties
        /// <summary>A config starts in editing; loading it from a definition turns editing off.</summary>
        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register("IsEditing", typeof(bool), typeof(DimensionConfig), new PropertyMetadata(true, OnIsEditingPropertyChanged));
        /// <summary>
        /// Set by AxisConfig.AddConfiguration for each config of the axis; they remove the move
        /// items from the options menu.
        /// </summary>
        public static readonly DependencyProperty IsFirstDimensionProperty = DependencyProperty.Register("IsFirstDimension", typeof(bool), typeof(DimensionConfig), new PropertyMetadata(false));
        public static readonly DependencyProperty IsLastDimensionProperty = DependencyProperty.Register("IsLastDimension", typeof(bool), typeof(DimensionConfig), new PropertyMetadata(false));
        public static readonly DependencyProperty AreOptionsOpenProperty = DependencyProperty.Register("AreOptionsOpen", typeof(bool), typeof(DimensionConfig), new PropertyMetadata(false));
        /// <summary>
        /// Copied from the definition's TotalDimension and ComputePercentageDimension when
        /// DimensionDefinition is set; the menu toggles send the opposite value to the matrix.
        /// </summary>
        public static readonly DependencyProperty HasTotalProperty = DependencyProperty.Register("HasTotal", typeof(bool), typeof(DimensionConfig), new PropertyMetadata(false));
        public static readonly DependencyProperty HasPercentProperty = DependencyProperty.Register("HasPercent", typeof(bool), typeof(DimensionConfig), new PropertyMetadata(false));
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(DimensionConfig), new PropertyMetadata(Orientation.Vertical));
        public static readonly DependencyProperty SortMethodProperty = DependencyProperty.Register("SortMethod", typeof(SortOrder), typeof(DimensionConfig), new PropertyMetadata(SortOrder.Ascending));
        public static readonly DependencyProperty SelectedFieldProperty = DependencyProperty.Register("SelectedField", typeof(ReportFieldInfo), typeof(DimensionConfig), new PropertyMetadata(null, OnSelectedFieldPropertyChanged));
        public static readonly DependencyProperty FieldsViewProperty = DependencyProperty.Register("FieldsView", typeof(IEnumerable), typeof(DimensionConfig), new PropertyMetadata(null));

        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        public bool IsFirstDimension
        {
            get { return (bool)GetValue(IsFirstDimensionProperty); }
            set { SetValue(IsFirstDimensionProperty, value); }
        }

        public bool IsLastDimension
        {
            get { return (bool)GetValue(IsLastDimensionProperty); }
            set { SetValue(IsLastDimensionProperty, value); }
        }

        /// <summary>True while the options menu of this config is shown.</summary>
        public bool AreOptionsOpen
        {
            get { return (bool)GetValue(AreOptionsOpenProperty); }
            set { SetValue(AreOptionsOpenProperty, value); }
        }

        public bool HasTotal
        {
            get { return (bool)GetValue(HasTotalProperty); }
            set { SetValue(HasTotalProperty, value); }
        }

        public bool HasPercent
        {
            get { return (bool)GetValue(HasPercentProperty); }
            set { SetValue(HasPercentProperty, value); }
        }

        /// <summary>The direction the inner elements of this config are laid out in (across its axis).</summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public SortOrder SortMethod
        {
            get { return (SortOrder)GetValue(SortMethodProperty); }
            set { SetValue(SortMethodProperty, value); }
        }

        public ReportFieldInfo SelectedField
        {
            get { return (ReportFieldInfo)GetValue(SelectedFieldProperty); }
            set { SetValue(SelectedFieldProperty, value); }
        }

        /// <summary>The matrix fields this config may pick from, after FieldsFilter.</summary>
        public IEnumerable FieldsView
        {
            // Until RefreshFieldsView has stored a value, the filter is applied on every read;
            // after that the stored array is returned and does not follow later changes to Fields
            // until the next refresh.
            get { return (IEnumerable)GetValue(FieldsViewProperty) ?? Fields.Where(f => FieldsFilter == null || FieldsFilter(f)).ToArray(); }
        }

        private static void OnIsEditingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DimensionConfig config = (DimensionConfig)d;
            // Property callbacks run only on a real change, so setting false when it is already
            // false leaves isNew as it is.
            if (!(bool)e.NewValue)
                config.isNew = false;
            config.OnIsEditingChanged((bool)e.NewValue);
        }

        private static void OnSelectedFieldPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DimensionConfig)d).OnSelectedFieldChanged(e.NewValue as ReportFieldInfo);
        }
        #endregion

        protected DimensionConfig()
        {
            // Fields comes from the MatrixConfig, which may only be reachable through the visual
            // tree once the control is loaded; before that the view would be built from the empty
            // NoFields.
            Loaded += delegate { RefreshFieldsView(); };
        }

        #region Matrix, axis and parent
        /// <summary>The axis this config was added to (top-level dimensions only).</summary>
        internal AxisConfig Axis { get; set; }

        /// <summary>The dimension holding this config, for the fields of a calc or summary dimension.</summary>
        public DimensionConfigurations ParentDimension
        {
            // An explicitly set parent wins over the templated parent; null when neither is a
            // DimensionConfigurations.
            get { return parentDimension ?? TemplatedParent as DimensionConfigurations; }
            set { parentDimension = value; }
        }

        public MatrixConfig MatrixConfig
        {
            get
            {
                // Searched in this order: the parent dimension's matrix, the axis's matrix, then
                // the nearest MatrixConfig up the visual and logical tree; null if none is found.
                if (ParentDimension != null)
                    return ParentDimension.MatrixConfig;
                if (Axis != null)
                    return Axis.MatrixConfig;
                return AxisConfig.FindAncestor<MatrixConfig>(this);
            }
        }

        public string ReportContextId
        {
            get { return MatrixConfig != null ? MatrixConfig.ReportContextId : null; }
        }

        /// <summary>The fields of the matrix (empty until the config belongs to one).</summary>
        public ObservableCollection<ReportFieldInfo> Fields
        {
            get { return (MatrixConfig != null ? MatrixConfig.Fields : null) ?? NoFields; }
        }

        public virtual Predicate<object> FieldsFilter
        {
            get { return fieldsFilter; }
            internal set
            {
                fieldsFilter = value;
                // Rebuilding at once keeps FieldsView in step with the new filter; a subclass that
                // overrides the getter decides which filter the rebuild applies.
                RefreshFieldsView();
            }
        }

        /// <summary>Applies FieldsFilter to the matrix fields again.</summary>
        protected internal void RefreshFieldsView()
        {
            Predicate<object> filter = FieldsFilter;
            SetValue(FieldsViewProperty, Fields.Where(f => filter == null || filter(f)).ToArray());
        }

        /// <summary>The display name of SelectedField; setting it picks the field of that name.</summary>
        public string SelectedFieldName
        {
            get { return SelectedField != null ? SelectedField.DisplayName : null; }
            // The first field in FieldsView with that display name wins, so duplicates resolve to
            // the earliest; no match clears SelectedField.
            set { SelectedField = FieldsView.OfType<ReportFieldInfo>().FirstOrDefault(f => f.DisplayName == value); }
        }
        #endregion

        #region Definition
        public AbstractDimension DimensionDefinition
        {
            get { return dimensionDefinition; }
            set
            {
                BeforeDimensionIsSet();
                dimensionDefinition = value;
                // Totals, percentages and the inner TotalConfig/PercentConfig (through DataContext)
                // follow the definition.
                DataContext = value;
                // For a null definition HasTotal and HasPercent keep their previous values.
                if (value != null)
                {
                    HasTotal = value.TotalDimension;
                    HasPercent = value.ComputePercentageDimension;
                }
                // The view is rebuilt before the field is picked and before AfterDimensionIsSet,
                // so both see the current field list.
                RefreshFieldsView();
                // The field the definition groups by is picked before the kind-specific part.
                if (value != null && value.FieldName != null)
                    SelectedField = Fields.FirstOrDefault(f => f.FieldName == value.FieldName);
                // By now SelectedField has been matched by FieldName against all of Fields, not
                // FieldsView, so FieldsFilter does not restrict it; with no match it becomes null,
                // and a definition without a FieldName keeps the old selection.
                AfterDimensionIsSet();
            }
        }

        public virtual string ElementId
        {
            // Null without a definition; the options menu passes this id to the MatrixConfig to
            // move, remove or toggle the element.
            get { return dimensionDefinition != null ? dimensionDefinition.Id : null; }
        }

        /// <summary>True until the config is loaded from a definition or confirmed.</summary>
        public bool IsNew
        {
            get { return isNew; }
        }

        /// <summary>
        /// Called while dimensionDefinition still holds the old definition.
        /// </summary>
        protected virtual void BeforeDimensionIsSet()
        {
        }

        /// <summary>Lets each kind of config show the rest of its definition.</summary>
        protected virtual void AfterDimensionIsSet()
        {
        }

        /// <summary>
        /// Called by the SelectedField property callback, so only on an actual change, including
        /// when Cancel or DimensionDefinition sets the field.
        /// </summary>
        protected virtual void OnSelectedFieldChanged(ReportFieldInfo newValue)
        {
        }

        protected virtual void OnIsEditingChanged(bool newValue)
        {
        }

        /// <summary>
        /// The config class for a kind of dimension is the one whose static DimensionType is the
        /// dimension's type; it is made by its static GetDimensionConfig and filled by its static
        /// PopulateDimensionConfiguration. Null when no config class shows that kind.
        /// </summary>
        public static DimensionConfig GetConfigByDimention(AbstractDimension dimension)
        {
            if (dimension == null)
                return null;
            // Example: an AgingDimension maps to AgingDimensionConfig, whose DimensionType returns
            // typeof(AgingDimension); a dimension with no mapped config class gives null.
            Type configType = FindConfigType(dimension.GetType());
            if (configType == null)
                return null;
            // DeclaredOnly means only a method declared on the config class itself counts; without
            // one, the public parameterless constructor is used through Activator.
            MethodInfo create = configType.GetMethod("GetDimensionConfig", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly, null, new[] { dimension.GetType() }, null);
            DimensionConfig config = create != null ? (DimensionConfig)create.Invoke(null, new object[] { dimension }) : (DimensionConfig)Activator.CreateInstance(configType);
            // Looked up with the dimension type and the config type as parameters, as in
            // PopulateDimensionConfiguration(AgingDimension, AgingDimensionConfig); the base
            // version on this class is not found from here, so a subclass without its own
            // populator comes back unfilled.
            MethodInfo populate = configType.GetMethod("PopulateDimensionConfiguration", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly, null, new[] { dimension.GetType(), configType }, null);
            if (populate != null)
                populate.Invoke(null, new object[] { dimension, config });
            return config;
        }

        /// <summary>Fills a field config (such as a calculation of a calc dimension) from its definition.</summary>
        public static void PopulateDimensionConfiguration(AbstractDimension dimension, DimensionConfig dimensionConfig)
        {
            // Goes through the DimensionDefinition setter, so DataContext, flags, FieldsView and
            // SelectedField all follow the definition.
            dimensionConfig.DimensionDefinition = dimension;
        }

        /// <summary>
        /// Maps each dimension type to its config class; built on the first lookup and kept for the
        /// life of the process.
        /// </summary>
        private static Dictionary<Type, Type> configTypes;

        private static Type FindConfigType(Type dimensionType)
        {
            if (configTypes == null)
            {
                var map = new Dictionary<Type, Type>();
                foreach (Type type in typeof(DimensionConfig).Assembly.GetTypes())
                {
                    // Only concrete subclasses of DimensionConfig in this assembly are scanned.
                    if (type.IsAbstract || !typeof(DimensionConfig).IsAssignableFrom(type))
                        continue;
                    PropertyInfo property = type.GetProperty("DimensionType", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                    // A DimensionType that is missing or does not return a Type leaves the class
                    // out; if two classes name the same dimension type, the one met last in
                    // GetTypes wins.
                    Type handled = property != null ? property.GetValue(null, null) as Type : null;
                    if (handled != null)
                        map[handled] = type;
                }
                configTypes = map;
            }
            Type configType;
            // The key is the exact runtime type, so a type derived from a mapped dimension type
            // finds no config.
            return configTypes.TryGetValue(dimensionType, out configType) ? configType : null;
        }
        #endregion

        #region Editing
        /// <summary>The service call that opens the edit context of this element.</summary>
        protected internal virtual Func<AbstractUserContext, string, string, string> GetEditContextFunction()
        {
            return SilverServices.ReportingService.GetMatrixElementEditContext;
        }

        /// <summary>Opens the editor of this element (one element of a matrix is edited at a time).</summary>
        public void Edit()
        {
            MatrixConfig matrix = MatrixConfig;
            // When another element is current, the controller is asked to show this one's editor
            // and nothing else happens here; the snapshot and editor below run only without a
            // matrix or when this config is already current.
            if (matrix != null && matrix.Controller.CurrentConfig != this)
            {
                matrix.Controller.ShowEditor(this);
                return;
            }
            // The snapshot is taken before IsEditing turns true, so Cancel restores the values
            // from before the edit.
            BeforeEdit();
            IsEditing = true;
            MatrixElementEditor.EditDimensionConfiguration(this);
        }

        /// <summary>Takes the snapshot Cancel puts back.</summary>
        protected virtual void BeforeEdit()
        {
            previousSortMethod = SortMethod;
            previousSelectedField = SelectedField;
        }

        public virtual void Confirm()
        {
            // isNew is also cleared directly, since the IsEditing callback does not fire when
            // editing was already off.
            IsEditing = false;
            isNew = false;
            EndEdit();
        }

        public virtual void Cancel()
        {
            // Restores the BeforeEdit snapshot; on a config still editing, turning IsEditing off
            // also clears isNew through the property callback.
            SortMethod = previousSortMethod;
            SelectedField = previousSelectedField;
            IsEditing = false;
            EndEdit();
        }

        private void EndEdit()
        {
            MatrixConfig matrix = MatrixConfig;
            // Both Confirm and Cancel end here, so the controller hears of every finished edit
            // whenever a matrix is reachable.
            if (matrix != null)
                matrix.Controller.EditEnded(this);
        }
        #endregion

        #region Options menu
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (e.Handled)
                return;
            // Marking the event handled keeps any enclosing control that checks Handled, such as a
            // config around this one, from acting on the same bubbling mouse-up.
            e.Handled = true;
            OnDimensionClicked();
        }

        /// <summary>A click shows the options of the element.</summary>
        protected virtual void OnDimensionClicked()
        {
            ShowOptions();
        }

        internal void ShowOptions()
        {
            // Set before the menu is built so the template shows the open state; it is reset when
            // the menu hides or when there are no items to show.
            AreOptionsOpen = true;
            ContextMenuItem[] items = (BuildActions() ?? new ContextMenuItem[0]).ToArray();
            FrameworkElement target = GetContextMenuTarget() ?? this;
            if (items.Length == 0)
            {
                AreOptionsOpen = false;
                return;
            }
            ContextMenuView view = new ContextMenuView(items);
            view.AutoCloseMenu = view.AutoHideMenu = true;
            view.MenuHidden += delegate { AreOptionsOpen = false; };
            view.ShowAtRight(target);
        }

        /// <summary>Options of a dimension of an axis: edit, move, total, percentage, remove.</summary>
        internal virtual IEnumerable<ContextMenuItem> BuildActions()
        {
            List<ContextMenuItem> actions = new List<ContextMenuItem>();
            actions.Add(new ContextMenuItem("Edit", item => this.Edit()));
            // No axis or a vertical axis gives Up/Down; a horizontal axis gives Left/Right. A lone
            // dimension is both first and last, so neither move item appears.
            bool alongRows = Axis == null || Axis.Orientation == Orientation.Vertical;
            if (!IsFirstDimension)
                actions.Add(new ContextMenuItem(string.Format("Move Dimension {0}", alongRows ? "Up" : "Left"), item => OnMoveUp()));
            if (!IsLastDimension)
                actions.Add(new ContextMenuItem(string.Format("Move Dimension {0}", alongRows ? "Down" : "Right"), item => OnMoveDown()));
            actions.Add(ContextMenuItem.SeparatorItem);
            // Each toggle sends the opposite of the current flag and does nothing without a
            // matrix; HasTotal and HasPercent are not changed here, only read from a definition in
            // DimensionDefinition.
            actions.Add(new ContextMenuItem(HasTotal ? "Hide Total" : "Show Total", item => { if (MatrixConfig != null) MatrixConfig.SetDimensionTotal(ElementId, !HasTotal); }));
            actions.Add(new ContextMenuItem(HasPercent ? "Hide Percentage" : "Show Percentage", item => { if (MatrixConfig != null) MatrixConfig.SetDimensionPercentage(ElementId, !HasPercent); }));
            actions.Add(ContextMenuItem.SeparatorItem);
            actions.Add(new ContextMenuItem("Remove Dimension", item => OnRemove()));
            return actions;
        }

        /// <summary>
        /// Subclasses can anchor the menu at an inner element; ShowOptions falls back to this
        /// control when null is returned.
        /// </summary>
        internal virtual FrameworkElement GetContextMenuTarget()
        {
            return this;
        }

        protected void OnMoveUp()
        {
            if (MatrixConfig != null)
                MatrixConfig.MoveElement(ElementId, true);
        }

        protected void OnMoveDown()
        {
            if (MatrixConfig != null)
                MatrixConfig.MoveElement(ElementId, false);
        }

        protected void OnRemove()
        {
            if (MatrixConfig != null)
                MatrixConfig.Remove(ElementId);
        }

        /// <summary>
        /// These act on the containing dimension's id instead of this element's, for field configs
        /// inside a calc or summary dimension; without a parent they do nothing.
        /// </summary>
        protected void OnMoveParentUp()
        {
            if (MatrixConfig != null && ParentDimension != null)
                MatrixConfig.MoveElement(ParentDimension.ElementId, true);
        }

        protected void OnMoveParentDown()
        {
            if (MatrixConfig != null && ParentDimension != null)
                MatrixConfig.MoveElement(ParentDimension.ElementId, false);
        }

        protected void OnRemoveParent()
        {
            if (MatrixConfig != null && ParentDimension != null)
                MatrixConfig.Remove(ParentDimension.ElementId);
        }
        #endregion
    }
}
