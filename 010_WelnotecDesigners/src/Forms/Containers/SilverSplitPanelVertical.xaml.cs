/*
 * Splits the container into top and bottom panels by mapping the first-panel percent onto the star
 * heights of grid rows 0 and 2, with row 1 left untouched. The same height ratio is read back as
 * the current percent.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Designers.Forms.Containers
{
	public partial class SilverSplitPanelVertical
    {
        public SilverSplitPanelVertical()
        {
            InitializeComponent();
        }

        protected override System.Windows.Controls.GridSplitter Splitter { get { return splitter; } }

        protected override System.Windows.Controls.ContentControl Panel1 { get { return top; } }

        protected override System.Windows.Controls.ContentControl Panel2 { get { return bottom; } }

        protected override void UpdateGridSize()
        {
            // Clamps the percent to 0–100, e.g. -10 gives heights 0* and 100*.
            double percent = Math.Max(0.0, Math.Min(100.0, GetFirstPanelPercentToUse()));
            LayoutRoot.RowDefinitions[0].Height = new GridLength(percent, GridUnitType.Star);
            LayoutRoot.RowDefinitions[2].Height = new GridLength(100 - percent, GridUnitType.Star);
        }

        protected override double GetFirstPanelPercent()
        {
            // For example, top 150 and bottom 450 gives 25; two zero heights give NaN, which
            // GetFirstPanelPercentToUse rejects on reload.
            return 100 * (top.ActualHeight / (top.ActualHeight + bottom.ActualHeight));
        }
	}
}
