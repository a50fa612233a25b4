/*
 * Holds the editable settings of an aging dimension of a matrix: its aging summaries, sort order,
 * reference point, and the action and label for values before and after the summaries.
 * GetConfigByDimention finds this class through the static DimensionType, creates it with
 * GetDimensionConfig and fills it with PopulateDimensionConfiguration, while FieldsFilter narrows
 * the field picker to dates.
 */
using System;
using System.Windows;
using DecisionsFramework.Design.Report.Matrix.Dimensions;
using DecisionsFramework.Design.Report.Service.Comunication;

namespace Welnotec.Designers.Reports.Matrix
{
    /// <summary>
    /// Config of a dimension that groups a date field by age (AgingDimension); the field picker only
    /// offers date fields.
    /// </summary>
    public class AgingDimensionConfig : DimensionConfig
    {
        /// <summary>
        /// Read by DimensionConfig.FindConfigType to map AgingDimension to this class.
        /// </summary>
        public static Type DimensionType
        {
            get { return typeof(AgingDimension); }
        }

        /// <summary>
        /// The empty-array default is one instance shared by every config that has not been given
        /// summaries.
        /// </summary>
        public static readonly DependencyProperty AgingSummariesProperty = DependencyProperty.Register("AgingSummaries", typeof(AgingSummary[]), typeof(AgingDimensionConfig), new PropertyMetadata(new AgingSummary[0]));

        public AgingSummary[] AgingSummaries
        {
            get { return (AgingSummary[])GetValue(AgingSummariesProperty); }
            set { SetValue(AgingSummariesProperty, value); }
        }

        public AgingSummarySortOrder AgingSortOrder { get; set; }
        public SummaryOverflowType BeforeSummariesAction { get; set; }
        public SummaryOverflowType AfterSummariesAction { get; set; }
        public string BeforeSummariesLabel { get; set; }
        public string AfterSummariesLabel { get; set; }
        public AgingDimensionReferencePointType ReferencePointType { get; set; }

        /// <summary>Keeps DateTime and DateTime? fields; anything that is no field passes.</summary>
        private static readonly Predicate<object> dateTypeFilter = o =>
        {
            ReportFieldInfo info = o as ReportFieldInfo;
            if (info == null)
                return true;
            // The field's Decisions type is turned into a .NET type; only DateTime and nullable
            // DateTime pass.
            Type type = info.DecisionsType.ToNativeType();
            return type == typeof(DateTime) || type == typeof(DateTime?);
        };

        /// <summary>
        /// The getter ignores anything assigned and always yields the date filter; assigning still
        /// runs the base setter, which rebuilds FieldsView through this getter.
        /// </summary>
        public override Predicate<object> FieldsFilter
        {
            get { return dateTypeFilter; }
            internal set { base.FieldsFilter = value; }
        }

        public AgingDimensionConfig()
        {
            Style = MatrixResources.AgingDimensionConfig;
        }

        /// <summary>
        /// Returns a blank config; the dimension's values are copied in by
        /// PopulateDimensionConfiguration.
        /// </summary>
        public static AgingDimensionConfig GetDimensionConfig(AgingDimension dimension)
        {
            return new AgingDimensionConfig();
        }

        public static void PopulateDimensionConfiguration(AgingDimension dimension, AgingDimensionConfig dimensionConfig)
        {
            // A dimension without summaries gets an empty array, so bindings to AgingSummaries
            // never see null; the other settings are copied as they are, and DimensionDefinition
            // is not set here.
            dimensionConfig.AgingSummaries = dimension.AgingSummaries ?? new AgingSummary[0];
            dimensionConfig.AgingSortOrder = dimension.SortOrder;
            dimensionConfig.ReferencePointType = dimension.ReferencePointType;
            dimensionConfig.BeforeSummariesAction = dimension.BeforeSummariesAction;
            dimensionConfig.BeforeSummariesLabel = dimension.BeforeSummariesLabel;
            dimensionConfig.AfterSummariesAction = dimension.AfterSummariesAction;
            dimensionConfig.AfterSummariesLabel = dimension.AfterSummariesLabel;
        }
    }
}
