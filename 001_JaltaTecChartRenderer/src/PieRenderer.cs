/*
 * Draws a pie chart in which every row of the chart data (its "Label" and "Value" cells) becomes a
 * separate series holding one point, so each row is one slice of chart group 0. SetupChartGroup
 * chooses the pie type and turns it into a donut when that is forced or requested. PopulateChart
 * then fills in the slices, their outlines and optional labels. The caller passes colorIndex by
 * reference, so slices keep cycling through the shared palette from wherever it stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Report;
using C1.Win.C1Chart;
using System.Drawing;
using DecisionsFramework.Design.Flow.CoreSteps.StandardSteps;

namespace JaltaTec.ChartRenderer
{
    internal sealed class PieRenderer : C1SingleSeriesBaseRenderer
    {
        #region C1ChartRenderer Overrides
        /// <summary>
        /// When true, a donut is drawn even if the "PieIsDonut" setting is absent or false.
        /// </summary>
        private bool forceDonut = false;
        public PieRenderer(bool forceDonut = false)
        {
            this.forceDonut = forceDonut;
        }
        protected override void SetupChartGroup(ChartOutputData data, ChartGroup group)
        {
            group.ChartType = Chart2DTypeEnum.Pie;
            group.Pie.Clockwise = true;
            // With no ExtraSettings, cv is null and the pie stays solid unless forceDonut is set.
            CellValue cv = data.ExtraSettings == null ? null : data.ExtraSettings.GetByName("PieIsDonut");
            if (forceDonut || (cv != null && cv.IsBoolean && cv.BooleanValue))
                group.Pie.InnerRadius = 25;
        }

        protected override void PopulateChart(DecisionsFramework.Design.Report.ChartOutputData data, C1Chart chart, List<Color> colors, ref int colorIndex)
        {
            var rows = data.ChartDataSource;
            foreach (var row in rows)
            {
                CellValue label = row.GetByName("Label");
                CellValue value = row.GetByName("Value");

                string l = label.TextValue;
                decimal v = value.NumberValue;

                // Each slice needs its own series: one point per series, added to group 0.
                ChartDataSeries ds = chart.ChartGroups[0].ChartData.SeriesList.AddNewSeries();
                ds.PointData.Length = 1;
                ds.Y[0] = v;
                ds.Label = l;
                ds.FillStyle.FillType = FillTypeEnum.Solid;
                ds.FillStyle.Color1 = colors[colorIndex];
                // Both branches below overwrite this thickness, with 0 when there is no border
                // color and 1 when there is.
                ds.FillStyle.OutlineThickness = 2;

                // no border color
                if (data.ElementsBorderColor == null)
                    ds.FillStyle.OutlineThickness = 0;
                else
                {
                    // An unparsable color name throws here. The error is ignored, so the outline
                    // keeps its default color but still gets thickness 1.
                    try
                    {
                        ds.FillStyle.OutlineColor = ColorTranslator.FromHtml(data.ElementsBorderColor.ColorName);
                    }
                    catch
                    {
                    }

                    ds.FillStyle.OutlineThickness = 1;
                }

                // setup labels
                if (data.ChartLabelType != ChartLabelType.None)
                {
                    C1.Win.C1Chart.Label lbl = chart.ChartLabels.LabelsCollection.AddNewLabel();
                    lbl.AttachMethod = AttachMethodEnum.DataIndex;
                    lbl.AttachMethodData.GroupIndex = 0;
                    lbl.AttachMethodData.PointIndex = 0;
                    // The label is tied to this slice by its series index, with point 0 as the
                    // series' only point.
                    lbl.AttachMethodData.SeriesIndex = chart.ChartGroups[0].ChartData.SeriesList.IndexOf(ds);
                    // Any other non-None label type leaves the text unset.
                    if (data.ChartLabelType == ChartLabelType.Value)
                        lbl.Text = string.Format("{0}", v);
                    else if (data.ChartLabelType == ChartLabelType.Label)
                        lbl.Text = string.Format("{0}", l);
                    else if (data.ChartLabelType == ChartLabelType.Both)
                        lbl.Text = string.Format("{0} {1}", l, v);
                    lbl.Compass = LabelCompassEnum.Center;
                    lbl.Connected = true;
                    lbl.Offset = 0;
                    lbl.Visible = true;
                }

                // The index wraps around the palette: with 5 colors it goes 4, then 5, which
                // resets to 0.
                ++colorIndex;
                if (colorIndex >= colors.Count)
                    colorIndex = 0;
            }
        }

        #endregion
    }
}
