/*
 * Renders grouped data as one PNG chart image, with one series per distinct "Series" value and one
 * X position per row in each series. Export builds a C1Chart, has the subclass set the chart type
 * on the first chart group, then calls PopulateChart and applies the legend position.
 * PopulateChart clears the series and axis labels, sets the Y range, and groups the rows by
 * series. For each group it finds or creates a series, colors it from a shared palette and writes
 * one point per row through the overridable SetValue.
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
    internal abstract class C1MultiSeriesBaseRenderer
    {
        /// <summary>
        /// Subclasses set the chart type here; it runs once, before any data is added, on the first
        /// chart group, which all the other methods also use.
        /// </summary>
        protected abstract void SetupChartGroup(ChartOutputData data, ChartGroup group);

        internal IEnumerable<byte[]> Export(ChartOutputData data)
        {
            C1Chart chart = new C1Chart();
            // BeginInit holds off chart updates until EndInit, which runs only after the data and
            // legend are set.
            chart.BeginInit();

			chart.Width = data.Width;
			chart.Height = data.Height;

            chart.ChartArea.Inverted = false;
            this.SetupChartArea(data, chart.ChartArea);

            chart.ChartGroups[0].Use3D = false;
            this.SetupChartGroup(data, chart.ChartGroups[0]);

            // Sixteen palette entries, taken in series order and wrapped back to the first, so a
            // 17th series reuses the first color.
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

            // colorIndex is passed by ref so overrides of PopulateChart can continue the palette
            // position.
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

                    // Any position other than None, South, North or West, East included, puts the
                    // legend on the east side.
                    default:
                        chart.Legend.Compass = CompassEnum.East;
                        break;
                }

                chart.Legend.Visible = true;
            }

            chart.EndInit();

            byte[] imageData = null;

            // Anti-aliasing is switched on after EndInit and just before the image is rendered.
            chart.UseAntiAliasedGraphics = true;
            chart.UseAntiAliasedText = true;

            // SaveImage fills imageData with PNG bytes, and the method returns them as a
            // one-element sequence.
            chart.SaveImage(ref imageData, System.Drawing.Imaging.ImageFormat.Png);

            return new byte[][] { imageData };
        }

        protected virtual void PopulateChart(ChartOutputData data, C1Chart chart, List<Color> colors, ref int colorIndex)
        {
            // Clearing first means only the series built from this call's rows are drawn.
            chart.ChartGroups[0].ChartData.SeriesList.Clear();
            this.SetupAxis(chart, data);

            // A null data source gives no groups and an empty chart. Rows with the same "Series"
            // text share a group, for example rows A, B, A give groups A (2 rows) and B (1 row).
            var groupedRows = (data.ChartDataSource ?? new DynamicDataRow[0]).GroupBy(r => this.GetRowSeriesName(r)).ToDictionary(g => g.Key, g => g.ToArray());
            var addedLabels = new HashSet<string>();

            foreach (var grp in groupedRows)
            {
                var cds = this.GetChartSeries(chart, grp.Key, data, grp.Value);
                cds.FillStyle.FillType = FillTypeEnum.Solid;
                cds.FillStyle.Color1 = colors[colorIndex];
                cds.FillStyle.OutlineThickness = 2;
                // The outline ends up 0 thick with no border color and 1 thick with one; an
                // unparsable color name keeps the previous outline color but still draws the
                // outline.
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

                // rowIndex restarts for each series, so the nth row of every series lands on X
                // position n.
                var rowIndex = 0;
                foreach (var row in grp.Value)
                {
                    var label = row.GetByName("Label");
                    var value = row.GetByName("Value");
                    var labelString = label.TextValue;
                    var numberValue = value.NumberValue;
                    this.SetValue(cds, rowIndex, numberValue);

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

                        // A label text is added only once, at the first X position where it
                        // appears. With Label mode, series A rows "Jan", "Feb" add labels at 0 and
                        // 1, and series B's "Jan", "Feb" add nothing.
                        if (!addedLabels.Contains((labelText)))
                        {
                            chart.ChartArea.AxisX.ValueLabels.Add(rowIndex, labelText);
                            addedLabels.Add(labelText);
                        }
                    }

                    rowIndex++;
                }

                colorIndex++;

                // Wraps the palette once all 16 colors have been used.
                if (colorIndex >= colors.Count)
                {
                    colorIndex = 0;
                }
            }
        }

        /// <summary>
        /// Writes the point at position rowIndex with X equal to that index, within the point count
        /// set by GetChartSeries.
        /// </summary>
        protected virtual void SetValue(ChartDataSeries cds, int rowIndex, decimal value)
        {
            cds.X[rowIndex] = rowIndex;
            cds.Y[rowIndex] = value;
        }

        /// <summary>
        /// Returns the series whose label matches seriesName, or adds a new one sized to hold one
        /// point per row in the group.
        /// </summary>
        protected virtual ChartDataSeries GetChartSeries(C1Chart chart, string seriesName, ChartOutputData data, DynamicDataRow[] rows)
        {
            foreach (ChartDataSeries cds in chart.ChartGroups[0].ChartData.SeriesList)
            {
                if (cds.Label == seriesName)
                {
                    return cds;
                }
            }

            var newCds = chart.ChartGroups[0].ChartData.SeriesList.AddNewSeries();
            newCds.Label = seriesName;
            newCds.PointData.Length = rows.Length;

            return newCds;
        }

        private string GetRowSeriesName(DynamicDataRow row)
        {
            // A null row or a missing "Series" column gives the empty-string series name, so such
            // rows share one group.
            return (row?.GetByName("Series")?.TextValue) ?? string.Empty;
        }

        private string GetRowLabel(DynamicDataRow row)
        {
            return (row?.GetByName("Label")?.TextValue) ?? string.Empty;
        }

        /// <summary>
        /// Value labels replace numeric X annotations, and NoAnnoOverlap lets the chart skip labels
        /// that would overlap.
        /// </summary>
        protected virtual void SetupAxis(C1Chart chart, ChartOutputData data)
        {
            chart.ChartArea.AxisX.ValueLabels.Clear();
            chart.ChartArea.AxisX.NoAnnoOverlap = true;
            chart.ChartArea.AxisX.AnnoMethod = AnnotationMethodEnum.ValueLabels;

            // The Y limits are set only when given, with the decimal values converted to double;
            // otherwise the chart scales the axis itself.
            if (data.MinValue != null)
            {
                chart.ChartArea.AxisY.Min = (double)data.MinValue.Value;
            }

            if (data.MaxValue != null)
            {
                chart.ChartArea.AxisY.Max = (double)data.MaxValue.Value;
            }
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
