/*
 * Draws a bar split into coloured segments, one per Series entry, inside the template's SeriesHost
 * grid, and sizes the base Bar's indicator and overlay to the bar value. RenderBar rebuilds the
 * grid columns in proportion to each entry's number, then sets the indicator width from the value.
 * UpdateStackColors recolours the segments RenderBar has already built. It does nothing until
 * OnApplyTemplate has found SeriesHost and a RenderBar pass has made at least one border per
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
    [TemplatePart(Name = "SeriesHost", Type = typeof(Grid))]
    public class CompositeBar : Bar
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the CompositeBar class.
        /// </summary>
        public CompositeBar()
        {
            // Series is handed out by reference and has no setter; callers fill this list, and
            // changes appear only at the next RenderBar.
            series = new List<Tuple<string, double>>();

            ThemeManager.SetStyleKey(this, "ChartsPrimitives.Bar");
        }

        #endregion

        #region Public Properties

        public List<Tuple<string,double>> Series
        {
            get { return series; }
        }

        // Lets the bar span the full available width.
        private bool fullWidth;

        public bool FullWidth { get => fullWidth; set => fullWidth = value; }
        #endregion

        #region Public Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            seriesHost = GetTemplateChild("SeriesHost") as Grid;

            if (indicator != null) indicator.Background = null;
        }

        #endregion

        #region Internal Properties

        // Colors used for the stacked segments.
        private DesignerColor[] seriesColors;

        internal DesignerColor[] SeriesColors {
          get => seriesColors;
          set => seriesColors = value;
        }

        #endregion

        #region Event Handlers

        // Applies the series colors to the rendered segments.
        internal void UpdateStackColors() {
            if (seriesHost == null) return;
            // Each guard returns silently: no template part, fewer borders than entries (Series
            // grew since the last render), no colours, or fewer colours than entries.
            if (seriesHost.Children.Count < series.Count) return;
            if (this.SeriesColors == null) return;
            if (SeriesColors.Length < Series.Count)
                return;

            for (int i = 0; i < series.Count; i++)
            {
                ((Border)seriesHost.Children[i]).Background = ColorUtilities.GetBrush(this.SeriesColors[i]);
            }
        }

        #endregion

        #region Overrides

        protected override void RenderBar(double value)
        {
            if (seriesHost != null)
            {
                seriesHost.Children.Clear();
                seriesHost.ColumnDefinitions.Clear();

                // Only the ratio between entries matters, since columns use star sizing.
                var sum = Series.Sum(item => item.Item2);

                for (int i = 0; i < series.Count; i++)
                {
                    var item = series[i];

                    // Each column's share is its entry over the sum, e.g. 2 and 6 give 0.25 and
                    // 0.75. A zero sum gives every column 1, so the columns are equal.
                    var width = sum != 0 ? item.Item2 / sum : 1;

                    seriesHost.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width, GridUnitType.Star) });

                    // A segment without a colour in SeriesColors is left unfilled here.
                    var border = new Border
                                     {
                                         Background = this.SeriesColors != null && i < this.SeriesColors.Length ? ColorUtilities.GetBrush(this.SeriesColors[i]) : null,
                                         CornerRadius = i == series.Count - 1 ? new CornerRadius(0, 3, 3, 0) : new CornerRadius(0)
                                     };

                    // Border i sits in column i and at child index i, which is the index
                    // UpdateStackColors uses.
                    border.SetValue(Grid.ColumnProperty, i);

                    seriesHost.Children.Add(border);
                }
            }

            // The value is a fraction of the width, so 1 spans all the available width.
            if (this.FullWidth && value > 0) {
              // FullWidth turns any positive value into the whole width; zero or negative values
              // are kept.
              value = 1;
            }

            // Value is a fraction of the container, e.g. 0.4 of 300 gives 120.
            indicator.Width = overlay.Width = value * container.ActualWidth;
            indicator.CornerRadius = overlay.CornerRadius  = new CornerRadius(0, 3, 3, 0);

            indicator.SetValue(Grid.ColumnSpanProperty, 2);
            overlay.SetValue(Grid.ColumnSpanProperty, 2);

            indicator.HorizontalAlignment = overlay.HorizontalAlignment = HorizontalAlignment.Left;
        }

        #endregion

        #region Fields

        private List<Tuple<string, double>> series;
        private Grid seriesHost;
        #endregion
    }
}
