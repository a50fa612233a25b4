// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the column settings the
// report viewer stores for a report (kind of column, subtotal expressions and formats, filter text), and
// the editor attributes of the viewer's settings. Data classes only; attributes keep their arguments.
using System;

namespace DecisionsFramework.Design.Report.Service.Comunication
{
    /// <summary>What a report column holds besides a plain field value.</summary>
    public enum ColumnType
    {
        Normal,
        SubTotalColumn,
        AverageColumn,
        MaxColumn,
        MinColumn,
        CountColumn,
        StdDev,
        Correlation,
        AppendStringColumn,
        IntersectionPercent,
        DerivativeColumn,
        DBCalculation
    }

    public partial class ReportColumnInfo
    {
        public ColumnType ColumnType { get; set; }
        public ReportColumnInfo[] DerivativeSourceColumns { get; set; }
        public bool AllowFilter { get; set; }
        public string FilterText { get; set; }
        public DecisionsFramework.Utilities.Data.DateTimeFormat DateTimeFormat { get; set; }
        public DecisionsFramework.Utilities.Data.NumberFormat NumberFormat { get; set; }
        public string StringFormat { get; set; }
        public string EditorExpression { get; set; }
        public string SubtotalExpression { get; set; }
        public string SubtotalFormat { get; set; }
        public string GroupPreSubtotalExpression { get; set; }
        public string GroupPreSubtotalFormat { get; set; }
        public string GroupPostSubtotalExpression { get; set; }
        public string GroupPostSubtotalFormat { get; set; }
        public bool IsSumColumn { get; set; }
        public bool IsDbSummary { get; set; }
        public bool UsePreviousReportDataExpression { get; set; }
        public object[] ColorCodingConditions { get; set; }
    }
}

namespace DecisionsFramework.Design.Properties
{
    public partial class SelectStringEditorAttribute
    {
        /// <summary>False keeps the values in the source's order.</summary>
        public bool SortValues { get; set; } = true;
        /// <summary>True leaves null values out of the list.</summary>
        public bool IgnoreNulls { get; set; }
    }
}

namespace DecisionsFramework.Design.Properties.Attributes
{
    /// <summary>Edits an array property as a list of the values of an enum.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EnumListAttribute : Attribute
    {
        public EnumListAttribute(Type enumType)
        {
            EnumType = enumType;
        }

        public Type EnumType { get; private set; }
        /// <summary>False keeps the enum's declaration order.</summary>
        public bool Sort { get; set; } = true;
    }
}
