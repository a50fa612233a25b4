/*
 * Renders rows as a PNG chart image in which each row becomes its own one-point series, so each
 * bar has its own palette color and its own legend entry, labeled with the row's "Label" text.
 * Export builds the chart, has the subclass set the chart type on the first group, then calls
 * PopulateChart, applies the legend position and saves the image. PopulateChart walks the rows in
 * order and calls the overridable GetSeriesForRow, SetDataSeriesValue and SetDataSeriesLabel for
 * each one. It then sets the X range to one position beyond the first and last rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Flow.CoreSteps.StandardSteps;

using C1.Win.C1Chart;

namespace JaltaTec.ChartRenderer
{
    internal abstract class C1SingleSeriesBaseRenderer
    {
        /// <summary>
        /// Subclasses set the chart type on the first chart group here, before any series is added.
        /// </summary>
        protected abstract void SetupChartGroup(ChartOutputData data, ChartGroup group);

        internal IEnumerable<byte[]> Export(ChartOutputData data)
        {
            C1Chart chart = new C1Chart();
            chart.BeginInit();

			chart.Width = data.Width;
			chart.Height = data.Height;

            chart.ChartArea.Inverted = false;
            this.SetupChartArea(data, chart.ChartArea);

            chart.ChartGroups[0].Use3D = false;

            this.SetupChartGroup(data, chart.ChartGroups[0]);

            List<Color> colors = new List<Color>(new Color[] {
                ColorTranslator.FromHtml("#659CD2"),
                ColorTranslator.FromHtml("#C45F41"),
                ColorTranslator.FromHtml("#FFCF2D"),
                ColorTranslator.FromHtml("#8AC153"),
                ColorTranslator.FromHtml("#A9A3BD"),
                ColorTranslator.FromHtml("#B1A1B1"),
                ColorTranslator.FromHtml("#9DC2B3"),
                ColorTranslator.FromHtml("#B5B5B5"),
                ColorTranslator.FromHtml("#98C1DC"),
                ColorTranslator.FromHtml("#C1C0AE"),
                ColorTranslator.FromHtml("#ADBDC0"),
                ColorTranslator.FromHtml("#2F8CE2"),
                ColorTranslator.FromHtml("#DCDCDC"),
                ColorTranslator.FromHtml("#F4F4F4"),
                ColorTranslator.FromHtml("#F4F4F4"),
                ColorTranslator.FromHtml("#A3A3A3")
            });

            int colorIndex = 0;

            // The palette index advances once per row, not per series group.
            this.PopulateChart(data, chart, colors, ref colorIndex);

            if (data.LegendPosition == ChartLegendPosition.None)
            {
                chart.Legend.Visible = false;
            }
            else
            {
                switch (data.LegendPosition)
                {
                    case ChartLegendPosition.South:
                        chart.Legend.Compass = CompassEnum.South;
                        break;

                    case ChartLegendPosition.North:
                        chart.Legend.Compass = CompassEnum.North;
                        break;

                    case ChartLegendPosition.West:
                        chart.Legend.Compass = CompassEnum.West;
                        break;

                    // Any legend position other than None, South, North or West is shown on the
                    // east side.
                    default:
                        chart.Legend.Compass = CompassEnum.East;
                        break;
                }

                chart.Legend.Visible = true;
            }

            chart.EndInit();

            byte[] imageData = null;

            chart.UseAntiAliasedGraphics = true;
            chart.UseAntiAliasedText = true;

            // Anti-aliasing set above applies to this render; the PNG bytes come back as a
            // single-element sequence.
            chart.SaveImage(ref imageData, System.Drawing.Imaging.ImageFormat.Png);

            return new byte[][] { imageData };
        }

        protected virtual void PopulateChart(ChartOutputData data, C1Chart chart, List<Color> colors, ref int colorIndex)
        {
            chart.ChartGroups[0].ChartData.SeriesList.Clear();
            this.SetupAxis(chart);

            int rowIndex = 0;
            // Together with Max set after the loop, this pads the axis by one position on each
            // side. For example, three rows plot at X 0, 1 and 2 on an axis from -1 to 3.
            chart.ChartArea.AxisX.Min = -1;

            foreach (DynamicDataRow row in data.ChartDataSource)
            {
                var label = row.GetByName("Label");
                var value = row.GetByName("Value");

                var labelString = label.TextValue;
                var numberValue = value.NumberValue;

                // Each row gets a fresh series, so rows sharing a label still appear as separate
                // legend entries.
                ChartDataSeries cds = this.GetSeriesForRow(chart, data, rowIndex);
                this.SetDataSeriesValue(rowIndex, numberValue, cds);
                cds.Label = labelString;
                cds.FillStyle.FillType = FillTypeEnum.Solid;
                cds.FillStyle.Color1 = colors[colorIndex];
                cds.FillStyle.OutlineThickness = 2;
                // Without a border color the outline is 0 thick; with one it is 1 thick, and an
                // unparsable name leaves the outline color unchanged.
                if (data.ElementsBorderColor == null)
                {
                    cds.FillStyle.OutlineThickness = 0;
                }
                else
                {
                    try
                    {
                        cds.FillStyle.OutlineColor = ColorTranslator.FromHtml(data.ElementsBorderColor.ColorName);
                    }
                    catch
                    {
                        // ignored
                    }
                    cds.FillStyle.OutlineThickness = 1;
                }

                if (data.ChartLabelType != ChartLabelType.None)
                {
                    var labelText = string.Empty;
                    if (data.ChartLabelType == ChartLabelType.Value)
                    {
                        labelText = string.Format("{0}", numberValue);
                    }
                    else if (data.ChartLabelType == ChartLabelType.Label)
                    {
                        labelText = string.Format("{0}", labelString);
                    }
                    else if (data.ChartLabelType == ChartLabelType.Both)
                    {
                        labelText = string.Format("{0} {1}", labelString, numberValue);
                    }

                    // Labels are added per row with no de-duplication, one at each row's X
                    // position.
                    this.SetDataSeriesLabel(chart, rowIndex, labelText);
                }
                colorIndex++;

                // After 16 rows the colors repeat from the start of the palette.
                if (colorIndex >= colors.Count)
                {
                    colorIndex = 0;
                }

                rowIndex++;
            }

            // rowIndex now equals the row count, so with no rows the axis runs from -1 to 0.
            chart.ChartArea.AxisX.Max = rowIndex;
        }

        protected virtual ChartDataSeries GetSeriesForRow(C1Chart chart, ChartOutputData data, int rowIndex)
        {
            // Each new series holds exactly one point, written at index 0 by SetDataSeriesValue.
            var dataSeries = chart.ChartGroups[0].ChartData.SeriesList.AddNewSeries();
            dataSeries.PointData.Length = 1;

            return dataSeries;
        }

        protected virtual void SetDataSeriesLabel(C1Chart chart, int rowIndex, string text)
        {
            chart.ChartArea.AxisX.ValueLabels.Add(rowIndex, text);
        }

        /// <summary>
        /// Stores the row's position as X and its value as Y in the series' single point.
        /// </summary>
        protected virtual void SetDataSeriesValue(int rowIndex, decimal value, ChartDataSeries cds)
        {
            cds.X[0] = rowIndex;
            cds.Y[0] = value;
        }

        /// <summary>
        /// Replaces numeric X annotations with value labels, hiding those that would overlap; the Y
        /// axis is left to the chart's own scaling.
        /// </summary>
        protected virtual void SetupAxis(C1Chart chart)
        {
            chart.ChartArea.AxisX.ValueLabels.Clear();
            chart.ChartArea.AxisX.NoAnnoOverlap = true;
            chart.ChartArea.AxisX.AnnoMethod = AnnotationMethodEnum.ValueLabels;
        }

        /// <summary>
        /// No-op hook that subclasses can override to adjust the chart area before the data is
        /// added.
        /// </summary>
        protected virtual void SetupChartArea(ChartOutputData data, Area area)
        {
        }
    }
}
