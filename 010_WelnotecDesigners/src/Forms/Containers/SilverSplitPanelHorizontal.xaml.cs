/*
 * Splits the container into left and right panels by mapping the first-panel percent onto the star
 * widths of grid columns 0 and 2, with column 1 left untouched. The same width ratio is read back
 * as the current percent.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Designers.Forms.Containers
{
	public partial class SilverSplitPanelHorizontal
    {
        public SilverSplitPanelHorizontal()
        {
            InitializeComponent();
        }

        protected override System.Windows.Controls.GridSplitter Splitter { get { return splitter; } }

        protected override System.Windows.Controls.ContentControl Panel1 { get { return left; } }

        protected override System.Windows.Controls.ContentControl Panel2 { get { return right; } }

        protected override void UpdateGridSize()
        {
            // Clamps the percent to 0–100, e.g. 130 gives widths 100* and 0*.
            double percent = Math.Max(0.0, Math.Min(100.0, GetFirstPanelPercentToUse()));
            LayoutRoot.ColumnDefinitions[0].Width = new GridLength(percent, GridUnitType.Star);
            LayoutRoot.ColumnDefinitions[2].Width = new GridLength(100 - percent, GridUnitType.Star);
        }

        protected override double GetFirstPanelPercent()
        {
            // For example, left 300 and right 100 gives 75; two zero widths give NaN, which
            // GetFirstPanelPercentToUse rejects on reload.
            return 100 * (left.ActualWidth / (left.ActualWidth + right.ActualWidth));
        }
	}
}
