/*
 * Checks which output and series a chart part's data source reads, and what it exports. OutputOf
 * returns the view's aggregation data in the default report mode and the matrix output in Matrix
 * mode. SeriesNames gives the picked series' output names, or null once none are picked.
 * ExportItems gives one item per picked series at the top level, with the column's format. With no
 * output it gives a single total item, or nothing when the total is null too.
 */
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report.SubcalcFields;
using Welnotec.Components.Page.Charts;
using Xunit;

namespace Welnotec.Components.Page.Tests
{
    public class ChartDataSourceTests
    {
        /// <summary>A chart part reads the report's subtotals in report mode (the default) and the matrix in matrix mode, only its picked series.</summary>
        [Fact]
        public void ChartReadsTheOutputOfItsModeAndItsPickedSeries()
        {
            // Two distinct Output objects, so Same can tell which one OutputOf returned.
            var view = new ReportViewContext { ReportAggregationData = new Output(), MatrixOutput = new Output() };
            var source = new ChartDataSource { ReportId = "r", Series = new[] { new SubCalcFieldDefinition { OutputName = "Sum of Amount" } } };

            Assert.Same(view.ReportAggregationData, source.OutputOf(view));
            Assert.Equal(new[] { "Sum of Amount" }, source.SeriesNames());
            source.Mode = ChartDataSourceMode.Matrix;
            Assert.Same(view.MatrixOutput, source.OutputOf(view));
            source.Series = new SubCalcFieldDefinition[0];
            Assert.Null(source.SeriesNames());
        }

        /// <summary>A chart exports the top level of its picked series; a chart with no output (counter, gauge) exports the report's total.</summary>
        [Fact]
        public void ChartExportsItsPickedSeriesOrTheTotal()
        {
            var sum = new DataDimension { Name = "Sum", CellValueFormat = "N0" };
            var count = new DataDimension { Name = "Count" };
            var east = new DataDimension { Name = "East", IsDataSelectionDimension = true };
            var output = new Output
            {
                IntersectionData = new[]
                {
                    new IntersectionData { Row = east, Column = sum, ComputedValue = 12 },
                    new IntersectionData { Row = east, Column = count, ComputedValue = 3 }
                }
            };
            // Only Sum is picked, so East's Count cell of 3 stays out of the export.
            var source = new ChartDataSource { ReportId = "r", Series = new[] { new SubCalcFieldDefinition { OutputName = "Sum" } } };

            // With an output present, the item comes from its cells: Sum at East, ComputedValue 12
            // read back as 12.0, with the column's N0 format.
            var item = Assert.Single(source.ExportItems(output, 5));
            Assert.Equal(new object[] { "Sum", "East", 12.0, "N0" }, new object[] { item.Series, item.Label, item.Value, item.Format });
            // A null output falls back to the given total of 5.
            var total = Assert.Single(source.ExportItems(null, 5));
            Assert.Equal(5, total.Value);
            // No output and no total give an empty sequence, not null.
            Assert.Empty(source.ExportItems(null, null));
        }
    }
}
