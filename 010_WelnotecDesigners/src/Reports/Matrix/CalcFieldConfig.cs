/*
 * Provides the WPF editor for a calculated-field column of a matrix report, keeping a title and a
 * calculation type as dependency properties. Changing the calculation type swaps the field list's
 * filter between showing every field (Value) and showing numeric fields only. Picking a field
 * writes a number format string onto the underlying dimension definition. AfterDimensionIsSet
 * loads title and calculation from a CalculatedField, BeforeEdit snapshots them and Cancel puts
 * them back. BuildActions assembles the context menu for the field itself and for its parent
 * dimension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Welnotec.Components;
using Welnotec.Components.Page;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using System.Windows.Controls.Primitives;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Matrix.Field;
#nullable disable annotations

namespace Welnotec.Designers.Reports.Matrix
{
    public class CalcFieldConfig : DimensionConfig
    {

        /// <summary>
        /// Registered with a default title, so a config shows that text until a definition or the
        /// user supplies one.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(CalcFieldConfig), new PropertyMetadata("Calc Field Dimension"));

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
// Settable only from derived classes or this assembly; AfterDimensionIsSet and Cancel are the
// writers shown here.
protected internal set
            {
                SetValue(TitleProperty, value);
            }
        }

        /// <summary>
        /// Defaults to Value, which means no numeric filter; every later change runs
        /// OnCalculationTypePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty CalculationTypeProperty = DependencyProperty.Register("CalculationType", typeof(CalculationType), typeof(CalcFieldConfig), new PropertyMetadata(CalculationType.Value, OnCalculationTypePropertyChanged));
        /// <summary>
        /// Lazily built cache shared by every instance; see CalculationTypes.
        /// </summary>
        private static List<CalculationType> _calculationTypes;
        /// <summary>
        /// Snapshot taken by BeforeEdit and restored by Cancel.
        /// </summary>
        private string _previousTitle;
        private CalculationType _previousCalcType;

        public CalculationType CalculationType
        {
            get
            {
                return (CalculationType)GetValue(CalculationTypeProperty);
            }
            set
            {
                SetValue(CalculationTypeProperty, value);
            }
        }
        /// <summary>
        /// Pushes a filter into the base class whenever the calculation changes: Value clears it,
        /// and every other calculation limits the field list to numeric types.
        /// </summary>
        protected static void OnCalculationTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                CalcFieldConfig config = d as CalcFieldConfig;
                if (config != null)
                {
                    if ((CalculationType)e.NewValue == CalculationType.Value)
                        config.FieldsFilter = null;
                    else
                    {
                        config.FieldsFilter = _numericTypeFilter;
                    }
                }
            }
        }
        public CalcFieldConfig()
        {
            this.Style = MatrixResources.CalcFieldConfig;
        }
        /// <summary>
        /// Lists the enum members in declaration order by reflecting over its public static fields,
        /// which are exactly the named members. The list is built once and then reused.
        /// </summary>
        public static List<CalculationType> CalculationTypes
        {
            get
            {
                if (_calculationTypes == null)
                {
                    _calculationTypes = new List<CalculationType>();
                    foreach (FieldInfo info in typeof(CalculationType).GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        _calculationTypes.Add((CalculationType)Enum.Parse(typeof(CalculationType), info.Name, false));
                    }
                }

                return _calculationTypes;
            }
        }
        /// <summary>
        /// Field-list predicate used for every calculation except Value. Items that are not
        /// ReportFieldInfo pass. A field passes when its native type, or the underlying type of a
        /// Nullable, is one of the listed integer or floating-point types; for example int?
        /// resolves to Int32 and passes, while string or DateTime fails. SByte, Char and Boolean
        /// are not counted as numeric.
        /// </summary>
        private static System.Predicate<object> _numericTypeFilter = new System.Predicate<object>(delegate(object o)
        {
            ReportFieldInfo info = o as ReportFieldInfo;
            if (info != null)
            {
                Type proxyObjectType = info.DecisionsType.ToNativeType();

                switch (Type.GetTypeCode(proxyObjectType))
                {
                    case TypeCode.Byte:
                    case TypeCode.UInt16:
                    case TypeCode.UInt32:
                    case TypeCode.UInt64:
                    case TypeCode.Int16:
                    case TypeCode.Int32:
                    case TypeCode.Int64:
                    case TypeCode.Decimal:
                    case TypeCode.Double:
                    case TypeCode.Single:
                        return true;

                    // Nullable<T> reports TypeCode.Object, so the wrapped type has to be unpacked
                    // and checked a second time.
                    case TypeCode.Object:
                        if (proxyObjectType.IsGenericType && proxyObjectType.GetGenericTypeDefinition() == typeof(Nullable<>))
                        {
                            switch (Type.GetTypeCode(Nullable.GetUnderlyingType(proxyObjectType)))
                            {
                                case TypeCode.Byte:
                                case TypeCode.UInt16:
                                case TypeCode.UInt32:
                                case TypeCode.UInt64:
                                case TypeCode.Int16:
                                case TypeCode.Int32:
                                case TypeCode.Int64:
                                case TypeCode.Decimal:
                                case TypeCode.Double:
                                case TypeCode.Single:
                                    return true;
                            }
                        }
                        return false;
                }
                return false;
            }
            return true;
        });
        /// <summary>
        /// Computed from the current CalculationType on every read, so the value stored through the
        /// setter goes to the base class while reads here still follow the calculation type.
        /// </summary>
        public override Predicate<object> FieldsFilter
        {
            get
            {
                return GetFilterForCalculationType(this.CalculationType);
            }
            internal set
            {
                base.FieldsFilter = value;
            }
        }
        /// <summary>
        /// Builds a composite format string of the form {0:Fn} for the chosen field and stores it
        /// on the definition. A null field leaves the existing format untouched.
        /// </summary>
        protected override void OnSelectedFieldChanged(ReportFieldInfo newValue)
        {
            base.OnSelectedFieldChanged(newValue);
            if (newValue != null)
            {
                StringBuilder builder = new StringBuilder("{0:F");
                Type proxyObjectType = newValue.DecisionsType.ToNativeType();
                TypeCode typeCode = Type.GetTypeCode(proxyObjectType);
                // Unwraps Nullable so that, for example, decimal? is formatted like decimal.
                if (typeCode == TypeCode.Object && proxyObjectType.IsGenericType && proxyObjectType.GetGenericTypeDefinition() == typeof(Nullable<>))
                    typeCode = Type.GetTypeCode(Nullable.GetUnderlyingType(proxyObjectType));
                switch (typeCode)
                {
                    // Floating types always get two decimals, e.g. a double field yields {0:F2}.
                    case TypeCode.Decimal:
                    case TypeCode.Double:
                    case TypeCode.Single:
                        builder.Append((this.CalculationType == CalculationType.Value) ? "2" : "2");
                        break;
                    // For integer and other types, Average yields {0:F2} because an average of
                    // whole numbers can be fractional; any other calculation yields {0:F0}.
                    default:
                        builder.Append((this.CalculationType == CalculationType.Average) ? "2" : "0");
                        break;
                }
                base.dimensionDefinition.NumberFormatString = builder.Append("}").ToString();
            }
        }
        /// <summary>
        /// Shows the title, calculation and field of the calculated field this config stands for.
        /// </summary>
        protected override void AfterDimensionIsSet()
        {
            CalculatedField field = base.dimensionDefinition as CalculatedField;
            if (field == null)
                return;
            // A null title on the definition keeps the current one, so the registered default
            // survives.
            if (field.Title != null)
                this.Title = field.Title;
            // Setting this fires the change callback, so the field filter follows the loaded
            // calculation before the base class continues.
            this.CalculationType = field.CalculationType;
            base.AfterDimensionIsSet();
        }
        /// <summary>
        /// Asks the owning matrix to add a new child element under the parent dimension; nothing
        /// happens when no matrix is attached.
        /// </summary>
        private void AddCalculation()
        {
            if (this.MatrixConfig != null)
                this.MatrixConfig.AddChildElement(this.ParentDimension.ElementId);
        }
        /// <summary>
        /// Returns null for Value, meaning no filtering, and the shared numeric predicate for every
        /// other calculation.
        /// </summary>
        protected static Predicate<object> GetFilterForCalculationType(CalculationType type)
        {
            if (type == CalculationType.Value)
            {
                return null;
            }
            else
            {
                return _numericTypeFilter;
            }
        }
        /// <summary>
        /// Captures title and calculation after the base setup so Cancel can roll back whatever the
        /// edit changes.
        /// </summary>
        protected override void BeforeEdit()
        {
            base.BeforeEdit();
            _previousTitle = this.Title;
            _previousCalcType = this.CalculationType;
        }
        public override void Cancel()
        {
            // Title and calculation are restored before the base cancel runs; restoring the
            // calculation also resets the field filter through the change callback.
            this.Title = _previousTitle;
            this.CalculationType = _previousCalcType;
            base.Cancel();
        }
        /// <summary>
        /// Menu order is Edit, then the move items, then Remove, then a separator and the actions
        /// that apply to the parent dimension.
        /// </summary>
        internal override IEnumerable<ContextMenuItem> BuildActions()
        {
            List<ContextMenuItem> actions = new List<ContextMenuItem>();
            actions.Add(new ContextMenuItem("Edit", item => this.Edit()));

            // Wording depends on layout: a vertical parent moves fields Up and Down, any other
            // orientation moves them Left and Right.
            if (!this.IsFirstDimension)
                actions.Add(new ContextMenuItem(string.Format("Move Field {0}", this.ParentDimension.Orientation == Orientation.Vertical ? "Up" : "Left"), (item => OnMoveUp())));

            if (!this.IsLastDimension)
                actions.Add(new ContextMenuItem(string.Format("Move Field {0}", this.ParentDimension.Orientation == Orientation.Vertical ? "Down" : "Right"), (item => OnMoveDown())));

            // Removal is offered only when the parent holds more than one configuration, so the
            // last one cannot be removed from here.
            if (this.ParentDimension.HasManyConfigurations)
                actions.Add(new ContextMenuItem("Remove Field", ((item) => OnRemove())));

            if (this.ParentDimension != null)
            {
                actions.Add(ContextMenuItem.SeparatorItem);
                actions.Add(new ContextMenuItem("Add calc", item => this.AddCalculation()));

                // Parent moves are offered only when the parent dimension is not already at that
                // end.
                if (!this.ParentDimension.IsFirstDimension)
                    actions.Add(new ContextMenuItem("Move All Calc Up", (item => OnMoveParentUp())));

                if (!this.ParentDimension.IsLastDimension)
                    actions.Add(new ContextMenuItem("Move All Calcs Down", (item => OnMoveParentDown())));

                actions.Add(new ContextMenuItem("Remove All Calcs", ((item) => this.OnRemoveParent())));
            }
            return actions;
        }
    }
}
