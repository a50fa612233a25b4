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
            var view = new ReportViewContext { ReportAggregationData = new Output(), MatrixOutput = new Output() };
            var source = new ChartDataSource { ReportId = "r", Series = new[] { new SubCalcFieldDefinition { OutputName = "Sum of Amount" } } };

            Assert.Same(view.ReportAggregationData, source.OutputOf(view));
            Assert.Equal(new[] { "Sum of Amount" }, source.SeriesNames());
            source.Mode = ChartDataSourceMode.Matrix;
            Assert.Same(view.MatrixOutput, source.OutputOf(view));
            source.Series = new SubCalcFieldDefinition[0];
            Assert.Null(source.SeriesNames());
        }
    }
}
