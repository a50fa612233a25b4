/*
 * Renders charts through the renderer repository and decodes the PNG bytes it returns. Counter
 * tiles must be 48 by 48 and filled red or green by their thresholds. Column and pie charts must
 * take the requested size and show each series' or slice's palette colour. Stacked vertical bars
 * must differ from side-by-side bars, and a type with no registered renderer must give null. xUnit
 * makes a new instance for every test, so Initialize runs before each one.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using DecisionsFramework.Design.Flow.CoreSteps.StandardSteps;
using DecisionsFramework.Design.Report;
using DecisionsFramework.ServiceLayer.Services.ContextRegistry;
using Xunit;

namespace JaltaTec.ChartRenderer.Tests
{
    public class ChartRendererTests
    {
        public ChartRendererTests()
        {
            new ChartRenderer().Initialize();
        }

        /// <summary>
        /// Every row has Series, Label and Value, plus a ValueFormat of {0:0}, which formats values
        /// as whole numbers.
        /// </summary>
        private static DynamicDataRow Row(string series, string label, object value) =>
            new DynamicDataRow { { "Series", series }, { "Label", label }, { "Value", value }, { "ValueFormat", "{0:0}" } };

        /// <summary>
        /// Single() demands exactly one rendered image; its bytes are decoded into a bitmap for
        /// pixel checks.
        /// </summary>
        private static Bitmap Render(ChartOutputData data) =>
            new Bitmap(new MemoryStream(ChartRendererRepository.GetRenderer(data.OutputType).RenderChart(data).Single()));

        /// <summary>
        /// Scans every pixel for an exact ARGB match, so anti-aliased shades do not count; a 400 by
        /// 250 chart can take 100,000 GetPixel calls.
        /// </summary>
        private static bool HasColour(Bitmap image, string html)
        {
            int argb = ColorTranslator.FromHtml(html).ToArgb();
            for (int x = 0; x < image.Width; x++)
                for (int y = 0; y < image.Height; y++)
                    if (image.GetPixel(x, y).ToArgb() == argb)
                        return true;
            return false;
        }

        /// <summary>
        /// Thresholds are low 10, normal 50 and high 90. Without reverse, 5 is red and 95 is green;
        /// reversing the styles swaps them, so 5 is green and 95 is red.
        /// </summary>
        [Theory]
        [InlineData(5d, false, true)]
        [InlineData(95d, false, false)]
        [InlineData(5d, true, false)]
        [InlineData(95d, true, true)]
        public void CounterTile_IsFilledRedOrGreenByThresholds(double value, bool reverse, bool red)
        {
            var settings = new DynamicDataRow
            {
                { "LowValue", 10d }, { "NormalValue", 50d }, { "HighValue", 90d },
                { "HistoricalValueMode", HistoricalValueMode.None }, { "HistoricalValue", 0d },
                { "ReverseLowAndHighStyles", reverse }, { "LabelBehavior", CounterChartLabelBehavior.None }, { "LabelWidth", 0d }
            };
            var data = new ChartOutputData { OutputType = ChartType.CounterChart, ExtraSettings = settings, ChartDataSource = new[] { Row(null, "Sales", value) } };

            using (var tile = Render(data))
            {
                Assert.Equal(new Size(48, 48), tile.Size);
                // Samples a pixel near the bottom centre of the tile and judges red by the red
                // channel exceeding the green.
                var fill = tile.GetPixel(24, 44);
                Assert.Equal(red, fill.R > fill.G);
            }
        }

        /// <summary>A setting the host leaves out reads as its default (here: no label, no history).</summary>
        [Fact]
        public void CounterTile_RendersWithOnlyItsThresholds()
        {
            var settings = new DynamicDataRow { { "LowValue", 10d }, { "NormalValue", 50d }, { "HighValue", 90d } };
            var data = new ChartOutputData { OutputType = ChartType.CounterChart, ExtraSettings = settings, ChartDataSource = new[] { Row(null, "Sales", 5d) } };

            using (var tile = Render(data))
                Assert.Equal(new Size(48, 48), tile.Size);
        }

        [Fact]
        public void MultiSeriesChart_IsChartSizedWithEachSeriesColour()
        {
            // Two series with three months each, six rows in all.
            var rows = new[] { "North", "South" }.SelectMany(s => new[] { Row(s, "Jan", 10m), Row(s, "Feb", 20m), Row(s, "Mar", 15m) }).ToArray();
            var data = new ChartOutputData { OutputType = ChartType.ColumnChart, Width = 400, Height = 250, ChartDataSource = rows };

            using (var chart = Render(data))
            {
                Assert.Equal(new Size(400, 250), chart.Size);
                // One palette colour for each of the two series; the pie test shows these are the
                // palette's first two.
                Assert.True(HasColour(chart, "#659CD2"));
                Assert.True(HasColour(chart, "#C45F41"));
            }
        }

        [Fact]
        public void VerticalStackedBars_AreNotDrawnSideBySide()
        {
            var rows = new[] { "North", "South" }.SelectMany(s => new[] { Row(s, "Jan", 10m), Row(s, "Feb", 20m) }).ToArray();
            byte[] RenderBars(ChartType type) => ChartRendererRepository.GetRenderer(type)
                .RenderChart(new ChartOutputData { OutputType = type, Width = 400, Height = 250, ChartDataSource = rows }).Single();

            // Same rows for both types; equal bytes would mean stacking changed nothing.
            Assert.NotEqual(RenderBars(ChartType.BarChartVertical), RenderBars(ChartType.BarChartVerticalStacked));
        }

        [Fact]
        public void Pie_DrawsEachSliceColour()
        {
            var data = new ChartOutputData
            {
                OutputType = ChartType.Pie, Width = 300, Height = 300,
                ChartDataSource = new[] { Row(null, "A", 3m), Row(null, "B", 2m), Row(null, "C", 1m) }
            };

            using (var pie = Render(data))
                Assert.All(new[] { "#659CD2", "#C45F41", "#FFCF2D" }, c => Assert.True(HasColour(pie, c)));
        }

        [Fact]
        public void UnregisteredChartType_ReturnsNull()
        {
            // Calls the renderer itself rather than the repository; with no renderer registered
            // for GaugeChart the result is null, not an exception.
            Assert.Null(new ChartRenderer().RenderChart(new ChartOutputData { OutputType = ChartType.GaugeChart }));
        }
    }
}
