/*
 * Edits the settings of a numeric-range matrix dimension: the range summaries, the start value,
 * the sort order, and how values before and after the ranges are handled and labelled.
 * `GetDimensionConfig` returns a blank config. `PopulateDimensionConfiguration` then copies a
 * dimension's values into it, so the two are used in that order. The field filter offers only
 * report fields whose native type is numeric or nullable numeric. Items that are not
 * `ReportFieldInfo` pass the filter unchanged.
 */
using System;
using System.Windows;
using EventManager = System.Windows.EventManager;
using System.Windows.Media;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix.Dimensions;
using DecisionsFramework.Design.Report.Service.Comunication;
using NorbeTix.UI.Controls;
using Welnotec.Designers.Reports.Matrix.Editors;

namespace Welnotec.Designers.Reports.Matrix
{
    public class NumericRangeDimensionConfig : DimensionConfig
    {
        private SummaryOverflowType _before;
        private SummaryOverflowType _after;
        private string _beforeLabel;
        private string _afterLabel;
        private decimal _start;
        private SortOrder _sort;

        /// <summary>
        /// `new` hides the base member. Because it is static, the compile-time type chooses it, so
        /// code that reads `DimensionConfig.DimensionType` gets the base value.
        /// </summary>
        public new static Type DimensionType
        {
            get { return typeof(NumericRangeDimension); }
        }

        /// <summary>
        /// The default is an empty array, so the property reads as non-null before any population.
        /// </summary>
        public static readonly DependencyProperty NumericRangeSummariesProperty = DependencyProperty.Register(
            "NumericRangeSummaries", typeof(NumericRangeSummary[]), typeof(NumericRangeDimensionConfig),
            new PropertyMetadata(new NumericRangeSummary[0]));

        public NumericRangeSummary[] NumericRangeSummaries
        {
            get { return ((NumericRangeSummary[])GetValue(NumericRangeSummariesProperty)); }
            set { SetValue(NumericRangeSummariesProperty, value); }
        }

        /// <summary>
        /// Setting passes the value to the base, but reading always returns the numeric filter, so
        /// any predicate assigned here has no effect on the getter.
        /// </summary>
        public override Predicate<Object> FieldsFilter
        {
            get { return _numericTypeFilter; }
            internal set
            {
                base.FieldsFilter = value;
            }
        }

        /// <summary>
        /// Example: an `int?` field has `TypeCode.Object`. It is a `Nullable&lt;&gt;`, its
        /// underlying type is `Int32`, so it passes. A `string` field falls to `default` and fails.
        /// Only the type codes listed are accepted.
        /// </summary>
        private static Predicate<object> _numericTypeFilter = o =>
        {
            ReportFieldInfo f = o as ReportFieldInfo;
            if (f != null)
            {
                Type type = f.DecisionsType.ToNativeType();

                switch (Type.GetTypeCode(type))
                {
                    // Numeric types
                    case TypeCode.Int16:
                    case TypeCode.Int32:
                    case TypeCode.Int64:
                    case TypeCode.UInt16:
                    case TypeCode.UInt32:
                    case TypeCode.UInt64:
                    case TypeCode.Byte:
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        return true;
                    // `Nullable<T>` reports `TypeCode.Object`, so its underlying type has to be
                    // unwrapped to test it.
                    case TypeCode.Object:
                        // Allow nullable numeric fields.
                        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                        {
                            switch (Type.GetTypeCode(Nullable.GetUnderlyingType(type)))
                            {
                                // Numeric types
                                case TypeCode.Int16:
                                case TypeCode.Int32:
                                case TypeCode.Int64:
                                case TypeCode.UInt16:
                                case TypeCode.UInt32:
                                case TypeCode.UInt64:
                                case TypeCode.Byte:
                                case TypeCode.Single:
                                case TypeCode.Double:
                                case TypeCode.Decimal:
                                    return true;
                            }
                        }
                        // Covers non-nullable structs, classes, and nullables of non-numeric types
                        // such as `bool?`.
                        return false;
                    default:
                        return false;
                }
            }
            else
            {
                // We are binding to a dimension field.
                return true;
            }
        };

        public NumericRangeDimensionConfig()
        {
            // Gives the control its look from the shared resources.
            Style = MatrixResources.NumericRangeDimensionConfig;
        }

        /// <summary>
        /// These settings are plain backing fields and their setters raise no change notification.
        /// </summary>
        public SummaryOverflowType BeforeSummariesAction
        {
            get { return _before; }
            set { _before = value; }
        }

        public SummaryOverflowType AfterSummariesAction
        {
            get { return _after; }
            set { _after = value; }
        }

        public string BeforeSummariesLabel
        {
            get { return _beforeLabel; }
            set { _beforeLabel = value; }
        }

        public string AfterSummariesLabel
        {
            get { return _afterLabel; }
            set { _afterLabel = value; }
        }

        public decimal Start
        {
            get { return _start; }
            set { _start = value; }
        }

        public SortOrder SortOrder
        {
            get { return _sort; }
            set { _sort = value; }
        }
        /// <summary>
        /// Returns a config with default values only. The dimension's data is copied in by
        /// `PopulateDimensionConfiguration`.
        /// </summary>
        public static NumericRangeDimensionConfig GetDimensionConfig(NumericRangeDimension dimension)
        {

            return new NumericRangeDimensionConfig();
        }

        public static void PopulateDimensionConfiguration(NumericRangeDimension dimension, NumericRangeDimensionConfig dimensionConfig)
        {
            // A null array on the dimension becomes an empty one, matching the property's default
            // so readers never get null.
            dimensionConfig.NumericRangeSummaries = dimension.NumericRangeSummaries ?? new NumericRangeSummary[0];
            dimensionConfig.Start = dimension.Start;
            dimensionConfig.SortOrder = dimension.SortOrder;
            dimensionConfig.BeforeSummariesAction = dimension.BeforeSummariesAction;
            dimensionConfig.BeforeSummariesLabel = dimension.BeforeSummariesLabel;
            dimensionConfig.AfterSummariesAction = dimension.AfterSummariesAction;
            dimensionConfig.AfterSummariesLabel = dimension.AfterSummariesLabel;
        }
    }
}
