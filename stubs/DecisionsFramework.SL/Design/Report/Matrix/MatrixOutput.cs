// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the result of a matrix
// report: row and column dimensions (trees) and the values at their intersections.
using System.Collections.Generic;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;

namespace DecisionsFramework.Design.Report.Matrix
{
    public enum DataDimensionType
    {
        Normal,
        CalculatedRow,
        Total
    }

    public partial class DataDimension
    {
        public string Name { get; set; }
        public DataDimension Parent { get; set; }
        public List<DataDimension> Children { get; set; }
        public DataDimensionType DimensionType { get; set; }
        /// <summary>True for a dimension that selects data (rather than grouping or totalling it).</summary>
        public bool IsDataSelectionDimension { get; set; }
        public string CellValueFormat { get; set; }
        /// <summary>Computes the value of an empty cell of this dimension from the cells it spans; null to count rows.</summary>
        public DimensionCalculator Calculator { get; set; }
    }

    /// <summary>An aggregate (sum, average...) a dimension computes over the values of its cells.</summary>
    public abstract partial class DimensionCalculator
    {
        public abstract double? Calculate(IEnumerable<double> values, object parameters);
    }

    /// <summary>The value at one row/column intersection.</summary>
    public partial class IntersectionData
    {
        public DataDimension Row { get; set; }
        public DataDimension Column { get; set; }
        public double? ComputedValue { get; set; }
        public int DataRowCount { get; set; }
        public IntersectionDisplayData[] DisplayData { get; set; }
    }

    /// <summary>Data shown for an intersection besides its value.</summary>
    public partial class IntersectionDisplayData
    {
    }

    public partial class Output
    {
        public DataDimension[] Rows { get; set; }
        public DataDimension[] Columns { get; set; }
        public IntersectionData[] IntersectionData { get; set; }
        public bool ShowIntersectionData { get; set; }
        public TableTemplate IntersectionTemplate { get; set; }
        public TableTemplate SummaryTemplate { get; set; }
    }
}
