// Part of the C1.Win.C1Chart stand-in: draws a C1Chart's groups, axes, legend and labels with
// System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;

namespace C1.Win.C1Chart
{
    internal static class ChartPainter
    {
        internal static void Paint(C1Chart chart, Graphics g)
        {
            g.SmoothingMode = chart.UseAntiAliasedGraphics ? SmoothingMode.AntiAlias : SmoothingMode.None;
            g.TextRenderingHint = chart.UseAntiAliasedText ? TextRenderingHint.AntiAlias : TextRenderingHint.SystemDefault;
            g.Clear(Color.White);

            using (var font = new Font("Arial", 11, FontStyle.Regular, GraphicsUnit.Pixel))
            {
                var plot = new RectangleF(6, 6, chart.Width - 12, chart.Height - 12);
                var allSeries = chart.ChartGroups.SelectMany(grp => grp.ChartData.SeriesList).ToList();
                if (chart.Legend.Visible && allSeries.Count > 0)
                    plot = DrawLegend(g, font, chart.Legend.Compass, allSeries, plot);

                // Where each point was drawn, by (group, series, point), for the attached labels.
                var anchors = new Dictionary<Tuple<int, int, int>, PointF>();
                // Only group 0 is drawn, and every anchor is keyed with group 0. Series in the
                // second group still appear in the legend, which takes all groups, but they never
                // reach the plot and labels attached to them are skipped. C1Chart draws both
                // groups, the second against its Y2 axis.
                var group = chart.ChartGroups[0];
                if (group.ChartType == Chart2DTypeEnum.Pie)
                    DrawPie(g, group, plot, anchors);
                else
                    DrawCartesian(g, font, chart.ChartArea, group, plot, anchors);

                foreach (var label in chart.ChartLabels.LabelsCollection)
                {
                    var d = label.AttachMethodData;
                    PointF at;
                    if (!label.Visible || string.IsNullOrEmpty(label.Text)
                        || !anchors.TryGetValue(Tuple.Create(d.GroupIndex, d.SeriesIndex, d.PointIndex), out at))
                        continue;
                    var size = g.MeasureString(label.Text, font);
                    g.DrawString(label.Text, font, Brushes.Black, at.X - size.Width / 2 + label.Offset, at.Y - size.Height / 2);
                }
            }
        }

        private static RectangleF DrawLegend(Graphics g, Font font, CompassEnum compass, List<ChartDataSeries> series, RectangleF plot)
        {
            const float box = 10, gap = 4;
            var sizes = series.Select(s => g.MeasureString(s.Label ?? string.Empty, font)).ToList();
            float lineHeight = Math.Max(box, sizes.Max(s => s.Height));
            bool vertical = compass == CompassEnum.East || compass == CompassEnum.West;
            float width = vertical ? box + gap + sizes.Max(s => s.Width) : sizes.Sum(s => box + gap + s.Width + 2 * gap);
            float height = vertical ? series.Count * (lineHeight + gap) : lineHeight;

            float x, y;
            switch (compass)
            {
                case CompassEnum.West:
                    x = plot.Left; y = plot.Top + (plot.Height - height) / 2;
                    plot = RectangleF.FromLTRB(plot.Left + width + 2 * gap, plot.Top, plot.Right, plot.Bottom);
                    break;
                case CompassEnum.North:
                    x = plot.Left + (plot.Width - width) / 2; y = plot.Top;
                    plot = RectangleF.FromLTRB(plot.Left, plot.Top + height + 2 * gap, plot.Right, plot.Bottom);
                    break;
                case CompassEnum.South:
                    x = plot.Left + (plot.Width - width) / 2; y = plot.Bottom - height;
                    plot = RectangleF.FromLTRB(plot.Left, plot.Top, plot.Right, plot.Bottom - height - 2 * gap);
                    break;
                default:
                    x = plot.Right - width; y = plot.Top + (plot.Height - height) / 2;
                    plot = RectangleF.FromLTRB(plot.Left, plot.Top, plot.Right - width - 2 * gap, plot.Bottom);
                    break;
            }

            for (int i = 0; i < series.Count; i++)
            {
                using (var fill = new SolidBrush(series[i].FillStyle.Color1))
                    g.FillRectangle(fill, x, y + (lineHeight - box) / 2, box, box);
                g.DrawString(series[i].Label ?? string.Empty, font, Brushes.Black, x + box + gap, y);
                if (vertical)
                    y += lineHeight + gap;
                else
                    x += box + gap + sizes[i].Width + 2 * gap;
            }
            return plot;
        }

        private static void DrawPie(Graphics g, ChartGroup group, RectangleF plot, Dictionary<Tuple<int, int, int>, PointF> anchors)
        {
            var series = group.ChartData.SeriesList;
            // Each series gives one slice from its first Y value only, with negative values
            // counted as zero, so this stub draws a single pie. C1Chart draws a separate pie for
            // each point index.
            double total = series.Sum(s => s.Y.Length > 0 ? Math.Max(0, (double)s.Y[0]) : 0);
            float diameter = Math.Min(plot.Width, plot.Height) - 4;
            if (total <= 0 || diameter <= 0)
                return;
            var rect = new RectangleF(plot.Left + (plot.Width - diameter) / 2, plot.Top + (plot.Height - diameter) / 2, diameter, diameter);
            var centre = new PointF(rect.Left + diameter / 2, rect.Top + diameter / 2);
            float hole = diameter / 2 * group.Pie.InnerRadius / 100f;
            float angle = -90, direction = group.Pie.Clockwise ? 1 : -1;

            for (int i = 0; i < series.Count; i++)
            {
                var s = series[i];
                double value = s.Y.Length > 0 ? Math.Max(0, (double)s.Y[0]) : 0;
                float sweep = (float)(360 * value / total) * direction;
                if (sweep == 0)
                    continue;
                using (var fill = new SolidBrush(s.FillStyle.Color1))
                    g.FillPie(fill, rect.X, rect.Y, rect.Width, rect.Height, angle, sweep);
                if (s.FillStyle.OutlineThickness > 0)
                    using (var pen = new Pen(s.FillStyle.OutlineColor, s.FillStyle.OutlineThickness))
                        g.DrawPie(pen, rect.X, rect.Y, rect.Width, rect.Height, angle, sweep);

                double mid = (angle + sweep / 2) * Math.PI / 180;
                float r = hole > 0 ? (diameter / 2 + hole) / 2 : diameter / 2 * 0.6f;
                anchors[Tuple.Create(0, i, 0)] = new PointF(centre.X + r * (float)Math.Cos(mid), centre.Y + r * (float)Math.Sin(mid));
                angle += sweep;
            }

            if (hole > 0)
                g.FillEllipse(Brushes.White, centre.X - hole, centre.Y - hole, 2 * hole, 2 * hole);
        }

        private static void DrawCartesian(Graphics g, Font font, Area area, ChartGroup group, RectangleF plot, Dictionary<Tuple<int, int, int>, PointF> anchors)
        {
            var series = group.ChartData.SeriesList.ToList();
            bool bars = group.ChartType == Chart2DTypeEnum.Bar;
            bool stacked = group.Stacked && (bars || group.ChartType == Chart2DTypeEnum.Area);

            // Each point's bottom (y0) and top (y1); stacked groups start each series on the ones before.
            var lows = new List<double[]>();
            var highs = new List<double[]>();
            var stackTops = new Dictionary<double, double>();
            foreach (var s in series)
            {
                int n = Math.Min(s.X.Length, s.Y.Length);
                var lo = new double[n];
                var hi = new double[n];
                for (int i = 0; i < n; i++)
                {
                    double x = (double)s.X[i], y = (double)s.Y[i], baseValue;
                    if (!stacked || !stackTops.TryGetValue(x, out baseValue))
                        baseValue = 0;
                    lo[i] = baseValue;
                    hi[i] = baseValue + y;
                    if (stacked)
                        stackTops[x] = hi[i];
                }
                lows.Add(lo);
                highs.Add(hi);
            }

            var xs = series.SelectMany(s => Enumerable.Range(0, Math.Min(s.X.Length, s.Y.Length)).Select(i => (double)s.X[i])).ToList();
            var ys = lows.Concat(highs).SelectMany(a => a).ToList();
            double xMin = !double.IsNaN(area.AxisX.Min) ? area.AxisX.Min : (xs.Count > 0 ? xs.Min() : 0);
            double xMax = !double.IsNaN(area.AxisX.Max) ? area.AxisX.Max : (xs.Count > 0 ? xs.Max() : 1);
            if (bars && double.IsNaN(area.AxisX.Min)) xMin -= 0.5;
            if (bars && double.IsNaN(area.AxisX.Max)) xMax += 0.5;
            if (xMax <= xMin) { xMin -= 1; xMax += 1; }

            double yLow = Math.Min(0, ys.Count > 0 ? ys.Min() : 0), yHigh = Math.Max(0, ys.Count > 0 ? ys.Max() : 1);
            double step = NiceStep(!double.IsNaN(area.AxisY.Min) && !double.IsNaN(area.AxisY.Max) ? area.AxisY.Max - area.AxisY.Min : yHigh - yLow);
            double yMin = !double.IsNaN(area.AxisY.Min) ? area.AxisY.Min : Math.Floor(yLow / step) * step;
            double yMax = !double.IsNaN(area.AxisY.Max) ? area.AxisY.Max : Math.Ceiling(yHigh / step) * step;
            if (yMax <= yMin) yMax = yMin + step;

            // Annotations: value labels (or numbers) along X, numbers along Y.
            var xAnnos = area.AxisX.AnnoMethod == AnnotationMethodEnum.ValueLabels
                ? area.AxisX.ValueLabels.Where(v => v.NumericValue >= xMin && v.NumericValue <= xMax).Select(v => Tuple.Create(v.NumericValue, v.Text ?? string.Empty)).ToList()
                : Ticks(xMin, xMax, NiceStep(xMax - xMin)).Select(v => Tuple.Create(v, v.ToString("0.###"))).ToList();
            var yAnnos = Ticks(yMin, yMax, step).Select(v => Tuple.Create(v, v.ToString("0.###"))).ToList();
            float lineHeight = g.MeasureString("0", font).Height;
            float xAnnoWidth = xAnnos.Select(a => g.MeasureString(a.Item2, font).Width).DefaultIfEmpty(0).Max();
            float yAnnoWidth = yAnnos.Select(a => g.MeasureString(a.Item2, font).Width).DefaultIfEmpty(0).Max();

            plot = area.Inverted
                ? RectangleF.FromLTRB(plot.Left + xAnnoWidth + 4, plot.Top + lineHeight / 2, plot.Right - yAnnoWidth / 2, plot.Bottom - lineHeight - 2)
                : RectangleF.FromLTRB(plot.Left + yAnnoWidth + 4, plot.Top + lineHeight / 2, plot.Right - 4, plot.Bottom - lineHeight - 2);
            if (plot.Width <= 0 || plot.Height <= 0)
                return;

            Func<double, double, PointF> map = (x, y) =>
            {
                float fx = (float)((x - xMin) / (xMax - xMin)), fy = (float)((y - yMin) / (yMax - yMin));
                return area.Inverted
                    ? new PointF(plot.Left + fy * plot.Width, plot.Bottom - fx * plot.Height)
                    : new PointF(plot.Left + fx * plot.Width, plot.Bottom - fy * plot.Height);
            };

            // Grid and axes.
            using (var grid = new Pen(Color.FromArgb(225, 225, 225)))
            using (var axisPen = new Pen(Color.FromArgb(110, 110, 110)))
            {
                foreach (var a in yAnnos)
                {
                    PointF p0 = map(xMin, a.Item1), p1 = map(xMax, a.Item1);
                    g.DrawLine(grid, p0, p1);
                    var size = g.MeasureString(a.Item2, font);
                    if (area.Inverted)
                        g.DrawString(a.Item2, font, Brushes.Black, p0.X - size.Width / 2, plot.Bottom + 2);
                    else
                        g.DrawString(a.Item2, font, Brushes.Black, plot.Left - size.Width - 2, p0.Y - size.Height / 2);
                }

                RectangleF last = RectangleF.Empty;
                foreach (var a in xAnnos)
                {
                    var p = map(a.Item1, yMin);
                    var size = g.MeasureString(a.Item2, font);
                    var r = area.Inverted
                        ? new RectangleF(plot.Left - size.Width - 2, p.Y - size.Height / 2, size.Width, size.Height)
                        : new RectangleF(p.X - size.Width / 2, plot.Bottom + 2, size.Width, size.Height);
                    if (area.AxisX.NoAnnoOverlap && r.IntersectsWith(last))
                        continue;
                    g.DrawString(a.Item2, font, Brushes.Black, r.Location);
                    last = r;
                }

                g.DrawLine(axisPen, plot.Left, plot.Top, plot.Left, plot.Bottom);
                g.DrawLine(axisPen, plot.Left, plot.Bottom, plot.Right, plot.Bottom);
            }

            g.SetClip(plot);
            double spacing = xs.Distinct().OrderBy(x => x).Zip(xs.Distinct().OrderBy(x => x).Skip(1), (a, b) => b - a).DefaultIfEmpty(1).Min();
            double maxBubble = series.SelectMany(s => Enumerable.Range(0, s.Y1.Length).Select(i => Math.Abs((double)s.Y1[i]))).DefaultIfEmpty(0).Max();
            float bubbleMax = Math.Min(plot.Width, plot.Height) / 5;
            double baseline = Math.Max(yMin, Math.Min(0, yMax));

            for (int si = 0; si < series.Count; si++)
            {
                var s = series[si];
                var fill = s.FillStyle;
                using (var brush = new SolidBrush(fill.Color1))
                using (var outline = fill.OutlineThickness > 0 ? new Pen(fill.OutlineColor, fill.OutlineThickness) : null)
                using (var line = new Pen(fill.Color1, 2))
                {
                    var points = new List<PointF>();
                    for (int i = 0; i < lows[si].Length; i++)
                    {
                        double x = (double)s.X[i];
                        double lo = stacked ? lows[si][i] : baseline, hi = highs[si][i];
                        PointF top = map(x, hi);
                        switch (group.ChartType)
                        {
                            case Chart2DTypeEnum.Bar:
                                double width = spacing * 0.8 / (stacked ? 1 : series.Count);
                                double left = x - spacing * 0.4 + (stacked ? 0 : si * width);
                                PointF a = map(left, lo), b = map(left + width, hi);
                                var rect = RectangleF.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
                                g.FillRectangle(brush, rect);
                                if (outline != null)
                                    g.DrawRectangle(outline, rect.X, rect.Y, rect.Width, rect.Height);
                                top = map(left + width / 2, hi);
                                break;
                            case Chart2DTypeEnum.Bubble:
                                double size = i < s.Y1.Length && maxBubble > 0 ? Math.Abs((double)s.Y1[i]) / maxBubble : 0;
                                float d = Math.Max(3, (float)Math.Sqrt(size) * bubbleMax);
                                g.FillEllipse(brush, top.X - d / 2, top.Y - d / 2, d, d);
                                if (outline != null)
                                    g.DrawEllipse(outline, top.X - d / 2, top.Y - d / 2, d, d);
                                break;
                        }
                        points.Add(top);
                        anchors[Tuple.Create(0, si, i)] = top;
                    }

                    if (points.Count == 0)
                        continue;
                    if (group.ChartType == Chart2DTypeEnum.Area)
                    {
                        var polygon = new List<PointF>(points);
                        for (int i = points.Count - 1; i >= 0; i--)
                            polygon.Add(map((double)s.X[i], stacked ? lows[si][i] : baseline));
                        g.FillPolygon(brush, polygon.ToArray());
                        if (outline != null)
                            g.DrawPolygon(outline, polygon.ToArray());
                    }
                    else if (group.ChartType == Chart2DTypeEnum.XYPlot)
                    {
                        if (s.LineStyle.Pattern != LinePatternEnum.None && points.Count > 1)
                            g.DrawLines(line, points.ToArray());
                        if (s.SymbolStyle.Shape != SymbolShapeEnum.None)
                            foreach (var p in points)
                            {
                                g.FillRectangle(brush, p.X - 4, p.Y - 4, 8, 8);
                                if (outline != null)
                                    g.DrawRectangle(outline, p.X - 4, p.Y - 4, 8, 8);
                            }
                    }
                }
            }
            g.ResetClip();
        }

        private static double NiceStep(double range)
        {
            if (range <= 0 || double.IsNaN(range) || double.IsInfinity(range))
                return 1;
            double raw = range / 5, magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw))), f = raw / magnitude;
            return (f <= 1 ? 1 : f <= 2 ? 2 : f <= 5 ? 5 : 10) * magnitude;
        }

        private static IEnumerable<double> Ticks(double min, double max, double step)
        {
            for (double v = Math.Ceiling(min / step) * step; v <= max + step / 1000; v += step)
                yield return Math.Round(v, 10);
        }
    }
}
