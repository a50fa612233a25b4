/*
 * Places children in a grid of equal slots, filling each row from left to right before the next.
 * Measure sizes each child against the slot, fills any unset slot dimension from the largest child
 * and returns the size of the whole grid; arrange then puts each child in its slot by its position
 * in the child list.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.Matrix
{
	/// <summary>
	/// Lays its children out in rows of ItemsPerRow, each in a slot of ItemWidth x ItemHeight. A
	/// NaN item size is taken from the largest child, and kept.
	/// </summary>
	public class MatrixFlexPanel : Panel
	{
		public MatrixFlexPanel()
		{
			this.ItemWidth = double.NaN;
			this.ItemHeight = double.NaN;
			this.ItemsPerRow = 1;
		}

		public double ItemWidth { get; set; }

		public double ItemHeight { get; set; }

		public int ItemsPerRow { get; set; }

		private int Columns
		{
			// Always between 1 and the child count: ItemsPerRow 3 with 2 children gives 2, and
			// ItemsPerRow 0 gives 1.
			get { return Math.Max(1, Math.Min(this.ItemsPerRow, Math.Max(1, this.InternalChildren.Count))); }
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			Size slot = new Size(double.IsNaN(this.ItemWidth) ? double.PositiveInfinity : this.ItemWidth, double.IsNaN(this.ItemHeight) ? double.PositiveInfinity : this.ItemHeight);
			foreach (UIElement child in this.InternalChildren)
				child.Measure(slot);
			if (double.IsNaN(this.ItemWidth))
				this.ItemWidth = this.InternalChildren.Cast<UIElement>().Select(c => c.DesiredSize.Width).DefaultIfEmpty(0).Max();
			if (double.IsNaN(this.ItemHeight))
				this.ItemHeight = this.InternalChildren.Cast<UIElement>().Select(c => c.DesiredSize.Height).DefaultIfEmpty(0).Max();
			// Ceiling division: 5 children in 3 columns give 2 rows, and arrange puts child 4 at
			// column 1, row 1.
			int rows = (this.InternalChildren.Count + this.Columns - 1) / this.Columns;
			return new Size(this.Columns * this.ItemWidth, rows * this.ItemHeight);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			int index = 0;
			foreach (UIElement child in this.InternalChildren)
			{
				child.Arrange(new Rect((index % this.Columns) * this.ItemWidth, (index / this.Columns) * this.ItemHeight, this.ItemWidth, this.ItemHeight));
				index++;
			}
			return finalSize;
		}
	}
}
