/*
 * Registers one renderer instance for pie, doughnut, counter, bar, column, line, dot, area and
 * bubble chart types, and turns each request into a sequence of PNG byte arrays. RenderChart
 * dispatches on OutputType: most types get a fresh C1-based renderer object, while counter tiles
 * are drawn directly with System.Drawing. ExportCounterChart reads thresholds and label options
 * from ExtraSettings and creates the shared fonts, formats and brushes once. ExportCounterThing
 * then draws each tile, taking its colors from two brush factories that compare the value with the
 * low and normal thresholds. The small renderers at the end only override the chart group type,
 * series styling or value assignment of C1MultiSeriesBaseRenderer.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using C1.Win.C1Chart;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Page;
using DecisionsFramework.Design.Flow.CoreSteps.StandardSteps;
using System.Drawing.Drawing2D;
using DecisionsFramework.ServiceLayer.Services.ContextRegistry;

namespace JaltaTec.ChartRenderer
{
    /// <summary>
    /// Renders charts and counter tiles as PNG images.
    /// </summary>
    public sealed class ChartRenderer : IInitializable, IChartRenderer
    {
        /// <summary>
        /// Registers this same instance for thirteen chart types, and RenderChart has a branch for
        /// each of them. A type added here without a matching branch would fall through to the null
        /// return.
        /// </summary>
        public void Initialize()
        {
            ChartRendererRepository.RegisterRenderer(ChartType.Pie, this);
            ChartRendererRepository.RegisterRenderer(ChartType.Doughnut, this);

            ChartRendererRepository.RegisterRenderer(ChartType.CounterChart, this);
            ChartRendererRepository.RegisterRenderer(ChartType.CounterChartWithLabel, this);

            ChartRendererRepository.RegisterRenderer(ChartType.BarChartHorizontal, this);
            ChartRendererRepository.RegisterRenderer(ChartType.BarChartVertical, this);
            ChartRendererRepository.RegisterRenderer(ChartType.BarChartHorizontalStacked, this);
            ChartRendererRepository.RegisterRenderer(ChartType.BarChartVerticalStacked, this);

            ChartRendererRepository.RegisterRenderer(ChartType.ColumnChart, this);

            ChartRendererRepository.RegisterRenderer(ChartType.LineChart, this);
            ChartRendererRepository.RegisterRenderer(ChartType.DotChart, this);

            ChartRendererRepository.RegisterRenderer(ChartType.AreaChart, this);
            ChartRendererRepository.RegisterRenderer(ChartType.BubbleChart, this);
        }

        /// <summary>
        /// Vertical and horizontal bar types render unstacked; BarChartHorizontalStacked and
        /// BarChartVerticalStacked set the stacked flag. Returns null for a type this class does
        /// not handle.
        /// </summary>
        public IEnumerable<byte[]> RenderChart(ChartOutputData data)
        {
            // Each non-counter branch builds a new renderer per call, so no renderer state carries
            // over between requests. Pie and doughnut differ only in the bool passed to
            // PieRenderer, which is true for Doughnut.
            if (data.OutputType == ChartType.Pie)
                return new PieRenderer(false).Export(data);
            if (data.OutputType == ChartType.Doughnut)
                return new PieRenderer(true).Export(data);


            // The plain counter yields only the first row's tile, possibly with a trend arrow. The
            // label variant passes exportAll=true, which gives one tile per row and never reads
            // the historical value, so it draws no arrow.
            if (data.OutputType == ChartType.CounterChart)
                return ExportCounterChart(data);
            if (data.OutputType == ChartType.CounterChartWithLabel)
                return ExportCounterChart(data, true);


            // Both orientations share one BarsRenderer path. Only the stacked flag separates these
            // two branches.
            if (data.OutputType == ChartType.BarChartHorizontal
                || data.OutputType == ChartType.BarChartVertical)
                return new BarsRenderer(false).Export(data);
            if (data.OutputType == ChartType.BarChartHorizontalStacked
                || data.OutputType == ChartType.BarChartVerticalStacked)
                return new BarsRenderer(true).Export(data);


            if (data.OutputType == ChartType.ColumnChart)
                return new ColumnsRenderer().Export(data);

            if (data.OutputType == ChartType.LineChart)
                return new LinesRenderer().Export(data);
            if (data.OutputType == ChartType.BubbleChart)
                return new BubblesRenderer().Export(data);

            if (data.OutputType == ChartType.DotChart)
                return new DotsRenderer().Export(data);
            if (data.OutputType == ChartType.AreaChart)
                return new AreaRenderer().Export(data);

            return null;
        }

        /// <summary>
        /// Returns default(T) when the row is null, when GetByName gives null, or when the raw
        /// value is not exactly a T. For example, a LowValue stored as a boxed int fails the `is
        /// double` test and reads as 0.0, and a missing ReverseLowAndHighStyles reads as false.
        /// </summary>
        private static T GetRowValue<T>(DynamicDataRow row, string key)
        {
            if (row != null)
            {
                var res = row.GetByName(key);
                if (res != null && res.RawValue is T)
                    return (T)res.RawValue;
            }

            return default(T);
        }

        /// <summary>
        /// Because this is an iterator, nothing runs until the caller enumerates, including reading
        /// the settings and creating the fonts. The using block keeps the fonts, formats and
        /// brushes alive across every yielded tile and disposes them when enumeration ends or the
        /// enumerator is disposed early.
        /// </summary>
        private static IEnumerable<byte[]> ExportCounterChart(ChartOutputData data, bool exportAll = false)
        {
            double lowValue = GetRowValue<double>(data.ExtraSettings, "LowValue");
            double highValue = GetRowValue<double>(data.ExtraSettings, "HighValue");
            double normalValue = GetRowValue<double>(data.ExtraSettings, "NormalValue");
            // historicValue stays null in exportAll mode and when the mode is None. That null is
            // what suppresses the trend arrow later.
            double? historicValue = null;
            if(!exportAll)
            {
                var mode = GetRowValue<HistoricalValueMode>(data.ExtraSettings, "HistoricalValueMode");
                if(mode != HistoricalValueMode.None)
                {
                    historicValue = GetRowValue<double>(data.ExtraSettings, "HistoricalValue");
                }
            }
            bool reverseGradient = GetRowValue<bool>(data.ExtraSettings, "ReverseLowAndHighStyles");
            var labelBehavior = GetRowValue<CounterChartLabelBehavior>(data.ExtraSettings, "LabelBehavior");
            // LabelWidth is read only for BottomWrap and BottomFixedWidth; for other behaviors the
            // label width comes from measuring the text.
            double? labelWidth = null;
            if (labelBehavior == CounterChartLabelBehavior.BottomWrap
                || labelBehavior == CounterChartLabelBehavior.BottomFixedWidth)
            {
                labelWidth = GetRowValue<double>(data.ExtraSettings, "LabelWidth");
            }
            // A label is shown only if both the counter's own LabelBehavior and the chart's
            // ChartLabelType allow it.
            bool showLabel = labelBehavior != CounterChartLabelBehavior.None
                && data.ChartLabelType != ChartLabelType.None;
            using (var valueFont = new Font("Arial", 20, FontStyle.Bold, GraphicsUnit.Pixel))
            using (var labelFont = new Font("Arial", 12, FontStyle.Regular, GraphicsUnit.Pixel))
            using (var valueFormat = new StringFormat())
            using (var labelFormat = new StringFormat())
            using (LinearGradientBrush overlayBrush = new LinearGradientBrush(
                new Point(24, 0), 
                new Point(24, 30),
                Color.FromArgb(193, 255, 255, 255),
                Color.FromArgb(34, 255, 255, 255)))
            using (Brush arrowBrush = new SolidBrush(Color.FromArgb(178, Color.White)))
            {
                // Only BottomWrap lets the label wrap; every other behavior keeps it on one line.
                // This matches MeasureString receiving a maximum width only when wrapping.
                if (labelBehavior != CounterChartLabelBehavior.BottomWrap)
                    labelFormat.FormatFlags |= StringFormatFlags.NoWrap;

                foreach (var row in data.ChartDataSource)
                {
                    var label = row.GetByName("Label");
                    var value = row.GetByName("Value");
                    var valueFmt = row.GetByName("ValueFormat");

                    string lbl = label.TextValue;
                    // val is boxed into the object parameter rawValue as a decimal, so the row's
                    // format string applies to a decimal. For example, "{0:N1}" turns 1234.5 into
                    // "1,234.5" under the current culture.
                    decimal val = value.NumberValue;
                    string valFmt = valueFmt.TextValue;
                    
                    yield return ExportCounterThing(showLabel, true, lowValue, highValue, normalValue, reverseGradient, 
                        valueFont, labelFont, valueFormat, labelFormat,
                        overlayBrush, arrowBrush, lbl, labelWidth, labelBehavior == CounterChartLabelBehavior.BottomWrap,
                        valFmt, val, historicValue);

                    // Without exportAll the loop stops after the first yield, so CounterChart
                    // produces at most one image, and none for an empty data source.
                    if(!exportAll)
                        break;
                }
            }
        }

        /// <summary>
        /// Each tile starts at 48x48. A label adds its measured height below and may widen the
        /// image, and the value text widens the body to its own width plus 10. For example, with a
        /// label measuring 100 wide and value text measuring 60, w2 becomes 70 and width stays 100,
        /// so the body is shifted right by (100-70)/2 = 15.
        /// </summary>
        private static byte[] ExportCounterThing(bool showLabel, bool showValue, double lowValue, double highValue, double normalValue, bool reverseGradient, 
            Font font, Font labelFont, StringFormat valueFormat, StringFormat labelFormat, 
            LinearGradientBrush overlayBrush, Brush arrowBrush,
            string label, double? labelWidth, bool wrapLabel, string valueFormatString,
            object rawValue, double? historicValue)
        {
            int height = 48; int width = 48;
            // w captures the 48-pixel height before the label enlarges height. The body therefore
            // stays 48 tall and the label area begins at y = w.
            float w = height;
            float w2 = width; 
            if (showLabel && !String.IsNullOrWhiteSpace(label))
            {
                // A maximum width is passed only when wrapping with a known width, so the measured
                // height covers every wrapped line. With BottomFixedWidth the image width is still
                // forced to LabelWidth, but its height is that of a single line.
                var sz = MeasureString(label, labelFont, wrapLabel && labelWidth != null ? (int?) Math.Ceiling(labelWidth.Value) : null);
                height += (int) Math.Ceiling(sz.Height);
                if (labelWidth == null)
                    width = Math.Max(width, (int) Math.Ceiling(sz.Width));
                else
                    width = Math.Max(width, (int) Math.Ceiling(labelWidth.Value));
            }

            // Without a format string, the raw value's ToString is used, and a null value becomes
            // an empty string.
            string valText = String.IsNullOrWhiteSpace(valueFormatString)
                ? (rawValue ?? String.Empty).ToString()
                : String.Format(valueFormatString, rawValue);
            if (showValue && !String.IsNullOrWhiteSpace(valText))
            {
                var sz = MeasureString(valText, font);
                w2 = Math.Max(w2, sz.Width + 10);
                width = (int)Math.Max(Math.Ceiling(w2), width);
            }
            using (Bitmap image = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(image))
                {
                    valueFormat.LineAlignment = StringAlignment.Center;
                    valueFormat.Alignment = StringAlignment.Center;
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.TextRenderingHint = System .Drawing.Text.TextRenderingHint.AntiAlias;

                    g.Clear(Color.White);

                    // Centers the body horizontally inside a wider image; the shift is zero when
                    // the body sets the width. The value text is drawn under the same transform,
                    // so it stays centered on the body.
                    g.TranslateTransform((width - w2) / 2, 0);

                    // Fill and border come from the same value and thresholds. Both brushes span
                    // height w, so the gradient covers the body only and not the label area.
                    using (Brush fill = CreateCounterFillBrush(lowValue, normalValue, highValue, reverseGradient, Convert.ToDouble(rawValue), (int)w))
                    using (Brush brush = CreateCounterBorderBrush(lowValue, normalValue, highValue, reverseGradient, Convert.ToDouble(rawValue), (int)w))
                    using (Pen p = new Pen(brush))
                    {
                        // Four arcs with radius 9, at start angles 180, 270, 0 and 90, joined by
                        // straight edges, trace a rounded rectangle w2 wide and w tall, clockwise
                        // from the top-left.
                        float r = 9;

                        float x = 0, y = 0;

                        GraphicsPath gp = new GraphicsPath();
                        gp.AddArc(x, y, 2 * r, 2 * r, 180, 90);
                        gp.AddLine(x + r, y, x + (w2) - r, y);
                        gp.AddArc(x + (w2) - 2 * r, y, 2 * r, 2 * r, 270, 90);
                        gp.AddLine(x + (w2), y + r, x + (w2), y + (w) - r);
                        gp.AddArc(x + (w2) - 2 * r, y + (w) - 2 * r, 2 * r, 2 * r, 0, 90);
                        gp.AddLine(x + (w2) - r, y + (w), x + r, y + (w));
                        gp.AddArc(x, y + (w) - 2 * r, 2 * r, 2 * r, 90, 90);
                        gp.AddLine(x, y + (w) - r, x, y + r);
                        g.FillPath(fill, gp);

                        // The ellipse is centered at (w2/2, 0.15w) with radii 0.72w2 and 0.4w. For
                        // a 48x48 body that is center (24, 7.2) and radii 34.56 and 19.2, reaching
                        // down to y=26.4, so the overlay becomes a curved gloss on the upper half.
                        GraphicsPath clip = new GraphicsPath();
                        PointF c = new PointF((w2) * 50 / 100, (w) * 15 / 100);
                        float r2 = (w2) * 72 / 100; float r1 = (w) * 40 / 100;
                        clip.AddEllipse(c.X - r2, c.Y - r1, r2 * 2, r1 * 2);

                        g.SetClip(clip);
                        g.FillPath(overlayBrush, gp);
                        // Clearing the clip before drawing the border keeps the outline and the
                        // later text from being cut to the ellipse.
                        g.ResetClip();

                        g.DrawPath(p, gp);
                    }

                    // now draw the value
                    if(showValue)
                        g.DrawString(valText, font, Brushes.White, new RectangleF(0, 4, (w2), w - 4), valueFormat);

                    // draw trend arrow
                    if(historicValue != null)
                    {
                        double val = Convert.ToDouble(rawValue);
                        GraphicsPath gp = new GraphicsPath();
                        // When the current value is below the historic one, the triangle has a
                        // flat top and its apex at y=8, so it points down. Otherwise it points up,
                        // which means equal values show an up arrow.
                        if (val < historicValue)
                        {
                            gp.AddLine(0, 0, 15, 0);
                            gp.AddLine(15, 0, 15 / 2f, 8);
                        }
                        else
                        {
                            gp.AddLine(0, 8, 15, 8);
                            gp.AddLine(15, 8, 15 / 2f, 0);
                        }
                        gp.CloseFigure();
                        // Drops the body centering and instead centers the 15-pixel arrow on the
                        // full image width at y=4, at the top of the tile.
                        g.ResetTransform();
                        g.TranslateTransform((width - 15) / 2f, 4);
                        g.FillPath(arrowBrush, gp);
                    }
                    // Resetting here means the label is drawn in image coordinates across the full
                    // width, whether or not the arrow branch ran.
                    g.ResetTransform();

                    // The label box runs from the bottom of the body (y = w) to the bottom of the
                    // image.
                    if (showLabel && !String.IsNullOrWhiteSpace(label))
                        g.DrawString(label, labelFont, Brushes.Black, new RectangleF(0, w, image.Width, image.Height - w), labelFormat);
                }

                using (MemoryStream ms = new MemoryStream())
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    // MemoryStream.ToArray still returns the contents after Close, so closing
                    // before copying keeps the bytes.
                    ms.Close();

                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Uses a throwaway 1x1 bitmap's Graphics because no target image exists yet. With
        /// maxWidth, the text wraps at that width and the returned height grows to fit the lines.
        /// </summary>
        private static SizeF MeasureString(string text, Font font, int? maxWidth = null)
        {
            using (var image = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(image))
            {
                if (maxWidth == null)
                    return g.MeasureString(text, font);
                return g.MeasureString(text, font, maxWidth.Value);
            }
        }

        /// <summary>
        /// Picks a band by comparing against lowValue and then normalValue. A value at or below low
        /// is red (green when reversed), at or below normal is grey, and anything above is green
        /// (red when reversed). For example, with low 10 and normal 50: 10 gives red, 30 gives
        /// grey, 51 gives green. Each gradient goes from the darker color at the top to the lighter
        /// one at the bottom.
        /// </summary>
        private static LinearGradientBrush CreateCounterFillBrush(double lowValue, double normalValue, double highValue, bool reverseGradient, double value, int height)
        {
            if (value <= lowValue)
            {
                if (!reverseGradient)
                    return new LinearGradientBrush(new Point(0, 0), new Point(0, height), Color.FromArgb(194, 47, 47), Color.FromArgb(240, 96, 96));
                return new LinearGradientBrush(new Point(0, 0), new Point(0, height), Color.FromArgb(37, 133, 37), Color.FromArgb(70, 194, 70));
            }

            if (value <= normalValue)
                return new LinearGradientBrush(new Point(0, 0), new Point(0, height), Color.FromArgb(94, 94, 94), Color.FromArgb(153, 153, 153));

            // else, assume high
            if (!reverseGradient)
                return new LinearGradientBrush(new Point(0, 0), new Point(0, height), Color.FromArgb(37, 133, 37), Color.FromArgb(70, 194, 70));
            else
                return new LinearGradientBrush(new Point(0, 0), new Point(0, height), Color.FromArgb(194, 47, 47), Color.FromArgb(240, 96, 96));
        }

        /// <summary>
        /// Mirrors the band choice of CreateCounterFillBrush with a darker solid color per band, so
        /// the two methods must change together or fill and border will disagree.
        /// </summary>
        private static Brush CreateCounterBorderBrush(double lowValue, double normalValue, double highValue, bool reverseGradient, double value, int height)
        {
            if (value <= lowValue)
            {
                if (!reverseGradient)
                    return new SolidBrush(Color.FromArgb(153, 15, 15));
                return new SolidBrush(Color.FromArgb(38, 94, 38));
            }

            if (value <= normalValue)
                return new SolidBrush(Color.FromArgb(54, 54, 54));
                        
            // else, assume high
            if (!reverseGradient)
                return new SolidBrush(Color.FromArgb(38, 94, 38));
            else
                return new SolidBrush(Color.FromArgb(153, 15, 15));
        }
    }

    #region Base Renderers

    /// <summary>
    /// The stored flag is applied to group.Stacked. SetupChartArea runs the base setup first and
    /// then sets Inverted, so the axis swap is applied last.
    /// </summary>
    internal sealed class BarsRenderer : C1MultiSeriesBaseRenderer
    {
        private bool stacked = false;
        public BarsRenderer(bool stacked)
        {
            this.stacked = stacked;
        }

        protected override void SetupChartGroup(ChartOutputData data, ChartGroup group)
        {
            group.ChartType = Chart2DTypeEnum.Bar;
            group.Stacked = stacked;
        }

        protected override void SetupChartArea(ChartOutputData data, Area area)
        {
            base.SetupChartArea(data, area);
            area.Inverted = true;
        }
    }
    internal sealed class BubblesRenderer : C1MultiSeriesBaseRenderer
    {
        protected override void SetupChartGroup(ChartOutputData data, ChartGroup group)
        {
            group.ChartType = Chart2DTypeEnum.Bubble;
        }

        protected override ChartDataSeries GetChartSeries(C1Chart chart, string seriesName, ChartOutputData data, DynamicDataRow[] rows)
        {
            var res = base.GetChartSeries(chart, seriesName, data, rows);

            res.SymbolStyle.Shape = SymbolShapeEnum.Box;
            // Sizing Y1 to the row count keeps every rowIndex passed to SetValue in range.
            res.Y1.Length = rows.Length;

            return res;
        }

        protected override void SetValue(ChartDataSeries cds, int rowIndex, decimal value)
        {
            base.SetValue(cds, rowIndex, value);
            // Stores the same value in Y1 as the base stores, so each bubble's Y1 entry equals its
            // data value.
            cds.Y1[rowIndex] = value;
        }
    }

    /// <summary>
    /// An XYPlot with no line pattern and box symbols shows markers only. LinesRenderer uses the
    /// same group type with a solid line and no symbols.
    /// </summary>
    internal sealed class DotsRenderer : C1MultiSeriesBaseRenderer
    {
        protected override void SetupChartGroup(ChartOutputData data, ChartGroup group)
        {
            group.ChartType = Chart2DTypeEnum.XYPlot;
        }

        protected override ChartDataSeries GetChartSeries(C1Chart chart, string seriesName, ChartOutputData data, DynamicDataRow[] rows)
        {
            var res = base.GetChartSeries(chart, seriesName, data, rows);

            res.LineStyle.Pattern = LinePatternEnum.None;
            res.SymbolStyle.Shape = SymbolShapeEnum.Box;

            return res;
        }
    }
    /// <summary>
    /// Area group with a solid line and no symbols, so each series is drawn as a filled region
    /// without point markers.
    /// </summary>
    internal sealed class AreaRenderer : C1MultiSeriesBaseRenderer
    {
        protected override void SetupChartGroup(ChartOutputData data, ChartGroup group)
        {
            group.ChartType = Chart2DTypeEnum.Area;
        }
        
        protected override ChartDataSeries GetChartSeries(C1Chart chart, string seriesName, ChartOutputData data, DynamicDataRow[] rows)
        {
            var res = base.GetChartSeries(chart, seriesName, data, rows);

            res.LineStyle.Pattern = LinePatternEnum.Solid;
            res.SymbolStyle.Shape = SymbolShapeEnum.None;

            return res;
        }
    }
    internal sealed class LinesRenderer : C1MultiSeriesBaseRenderer
    {
        protected override void SetupChartGroup(ChartOutputData data, ChartGroup group)
        {
            group.ChartType = Chart2DTypeEnum.XYPlot;
        }

        protected override ChartDataSeries GetChartSeries(C1Chart chart, string seriesName, ChartOutputData data, DynamicDataRow[] rows)
        {
            var res = base.GetChartSeries(chart, seriesName, data, rows);

            res.LineStyle.Pattern = LinePatternEnum.Solid;
            res.SymbolStyle.Shape = SymbolShapeEnum.None;

            return res;
        }
    }
    #endregion
}
