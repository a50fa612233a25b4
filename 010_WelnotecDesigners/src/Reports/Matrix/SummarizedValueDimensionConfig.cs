/*
 * Configures a summarized-value dimension. It holds a list of `SummaryFieldConfig` children in the
 * inherited `configurations` collection, plus an optional "Other" placeholder taken from the
 * template. Children are built from the dimension's `ValuesToSummarize`, either by the static
 * populate method or when the dimension definition is set. Both template add buttons ask the
 * parent matrix to add a child under this element's id. Context-menu requests go to the
 * placeholder when its options are open, and otherwise to the first child with open options.
 * `BeforeEdit` records `HasOther` so that `Cancel` can restore it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Matrix.Dimensions;
using DecisionsFramework.Design.Report.Service.Comunication;
using NorbeTix.UI.Controls;
using Welnotec.Designers.Reports.Matrix;
using Welnotec.Designers.Reports.Matrix.Editors;

namespace Welnotec.Designers.Reports.Matrix
{
    [TemplatePart(Name = TemplatePartAddFieldButton, Type = typeof(Button))]
    [TemplatePart(Name = TemplatePartMenuAddFieldButton, Type = typeof(Button))]
    [TemplatePart(Name = TemplatePartOtherPlaceholder, Type = typeof(SummaryFieldConfig))]
    public class SummarizedValueDimensionConfig : DimensionConfigurations
    {
        private const string TemplatePartAddFieldButton = "PART_AddField";
        private const string TemplatePartMenuAddFieldButton = "PART_MenuAddField";
        private const string TemplatePartOtherPlaceholder = "PART_OtherPlaceholder";

        private Button _addButton;
        private Button _menuAddButton;
        private SummaryFieldConfig _otherPlaceholder;

        /// <summary>
        /// Value of `HasOther` when editing started, used by `Cancel` to undo changes made during
        /// the edit.
        /// </summary>
        private bool _previousHasOther;

        public static readonly DependencyProperty HasOtherProperty = DependencyProperty.Register(
            "HasOther", typeof(bool), typeof(SummarizedValueDimensionConfig),
            new PropertyMetadata(false, HasOtherPropertyChanged));

        public bool HasOther
        {
            get { return (bool)GetValue(HasOtherProperty); }
            internal set { SetValue(HasOtherProperty, value); }
        }

        /// <summary>
        /// Runs on every change of `HasOther`. If the placeholder is in the middle of an edit, that
        /// edit is cancelled and this control's edit is confirmed.
        /// </summary>
        protected static void HasOtherPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mv = d as SummarizedValueDimensionConfig;
            if (mv != null && mv._otherPlaceholder != null && mv._otherPlaceholder.IsEditing)
            {
                mv._otherPlaceholder.Cancel();
                mv.Confirm();
            }
        }

        /// <summary>
        /// Stays "Other" until populating overwrites it with the dimension's label, which may be
        /// null.
        /// </summary>
        public static readonly DependencyProperty OtherLabelProperty = DependencyProperty.Register(
            "OtherLabel", typeof(string), typeof(SummarizedValueDimensionConfig),
            new PropertyMetadata("Other"));

        public string OtherLabel
        {
            get { return (string)GetValue(OtherLabelProperty); }
            internal set { SetValue(OtherLabelProperty, value); }
        }

        private static Type _dimensionType = typeof(SummarizedValueDimension);

        public static Type DimensionType
        {
            get { return _dimensionType; }
        }

        public SummarizedValueDimensionConfig()
        {
            Style = MatrixResources.SummarizedValueDimensionConfig;
        }

        /// <summary>
        /// Every template part is optional. A missing part leaves its field null, and the code that
        /// uses each field checks for null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _addButton = GetTemplateChild(TemplatePartAddFieldButton) as Button;
            if (_addButton != null)
                _addButton.Click += OnAddButtonClick;

            _menuAddButton = GetTemplateChild(TemplatePartMenuAddFieldButton) as Button;
            if (_menuAddButton != null)
                _menuAddButton.Click += OnAddButtonClick;

            _otherPlaceholder = GetTemplateChild(TemplatePartOtherPlaceholder) as SummaryFieldConfig;
        }

        /// <summary>
        /// Does nothing when the control has no parent matrix.
        /// </summary>
        protected void OnAddButtonClick(object sender, RoutedEventArgs e)
        {
            if (MatrixConfig != null)
                MatrixConfig.AddChildElement(ElementId);
        }

        protected override void AfterCollectionChanged()
        {
            base.AfterCollectionChanged();

            // `length` is the last index. With three items, index 0 is first and index 2 is last.
            // One item is both first and last. An empty collection gives -1 and the loop does not
            // run.
            var length = configurations.Count - 1;

            for (int i = 0; !(i > length); i++)
            {
                DimensionConfig config = configurations[i];
                config.IsFirstDimension = i == 0;
                config.IsLastDimension = i == length;
            }
        }

        protected override void AfterConfiguringItem(DimensionConfig item)
        {
            base.AfterConfiguringItem(item);

            // Only newly added items open their editor straight away. Restored items stay closed.
            if (item.IsNew)
            {
                MatrixElementEditor.EditDimensionConfiguration(item);
            }
        }

        protected override void BeforeEdit()
        {
            base.BeforeEdit();
            // The snapshot must be taken before any edit changes `HasOther`, or `Cancel` would
            // restore the edited value.
            _previousHasOther = HasOther;
        }

        public override void Cancel()
        {
            HasOther = _previousHasOther;
            base.Cancel();
        }

        #region context Actions

        /// <summary>
        /// The placeholder takes precedence over the children. With nothing open, an empty list is
        /// returned rather than null.
        /// </summary>
        internal override IEnumerable<ContextMenuItem> BuildActions()
        {
            DimensionConfig field = null;

            if (_otherPlaceholder != null && _otherPlaceholder.AreOptionsOpen)
                field = _otherPlaceholder;
            else
                field = configurations.FirstOrDefault(c => c.AreOptionsOpen);
            

            return field != null
                       ? field.BuildActions()
                       : new ContextMenuItem[0];
        }

        internal override FrameworkElement GetContextMenuTarget()
        {
            if (_otherPlaceholder != null && _otherPlaceholder.AreOptionsOpen)
                return _otherPlaceholder;
            
            // Returns null when neither the placeholder nor any child has its options open.
            return configurations.FirstOrDefault(c => c.AreOptionsOpen);
        }

        #endregion context Actions

        public static SummarizedValueDimensionConfig GetDimensionConfig(SummarizedValueDimension dimension)
        {

            // Returns an empty config. Its children and flags come from
            // `PopulateDimensionConfiguration`.
            return new SummarizedValueDimensionConfig();
        }

        public static void PopulateDimensionConfiguration(SummarizedValueDimension dimension, SummarizedValueDimensionConfig dimensionConfig)
        {
            foreach (var dim in dimension.ValuesToSummarize)
            {
                // Null entries in the list are skipped, so the child count can be smaller than the
                // list length.
                if (dim != null)
                {
                    SummaryFieldConfig cfg = new SummaryFieldConfig();
                    cfg.ParentDimension = dimensionConfig;
                    SummaryFieldConfig.PopulateDimensionConfiguration(dim, cfg);
                    // Restored children start outside edit mode, unlike items flagged as new.
                    cfg.IsEditing = false;
                    dimensionConfig.configurations.Add(cfg);
                }
            }
            // Picks the first field whose name matches. If none matches, no field is selected.
            dimensionConfig.SelectedField = dimensionConfig.Fields.FirstOrDefault(f => f.FieldName == dimension.FieldName);
            // `HasOther` is true only when other-values handling is `Include`.
            dimensionConfig.HasOther = dimension.OtherHandling == SummarizedDataOtherHandling.Include;
            dimensionConfig.OtherLabel = dimension.OtherLabel;

            dimensionConfig.HasTotal = dimension.TotalDimension;
            dimensionConfig.HasPercent = dimension.ComputePercentageDimension;
        }

        /// <summary>
        /// Runs once the dimension definition is available. Unlike the static populate method, it
        /// binds each child's data context to its data and does not select a field. Children are
        /// appended to whatever the collection already holds.
        /// </summary>
        protected override void AfterDimensionIsSet()
        {
            var dimension = DimensionDefinition as SummarizedValueDimension;
            if (dimension == null)
                return;

            // A null list is treated as empty.
            foreach (var dim in dimension.ValuesToSummarize ?? new SummarizedValueData[0])
            {
                if (dim != null)
                {
                    SummaryFieldConfig cfg = new SummaryFieldConfig();
                    cfg.ParentDimension = this;
                    cfg.DataContext = dim;
                    SummaryFieldConfig.PopulateDimensionConfiguration(dim, cfg);
                    cfg.IsEditing = false;
                    configurations.Add(cfg);
                }
            }

            HasOther = dimension.OtherHandling == SummarizedDataOtherHandling.Include;
            OtherLabel = dimension.OtherLabel;

            HasTotal = dimension.TotalDimension;
            HasPercent = dimension.ComputePercentageDimension;
        }
    }
}
