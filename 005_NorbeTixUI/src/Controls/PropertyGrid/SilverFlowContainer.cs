/*
 * A panel that lays out SilverNode children in columns, indenting each child by 10 units per tree
 * level. AutoSize selects the measure strategy. The single-step pass flows children down a column
 * until the available height runs out. The two-step pass derives Columns from the widest child and
 * deals children round-robin into the columns dictionary. Arrange reuses the columnWidth left by
 * measure. It places children from the dictionary when the dictionary has entries; otherwise it
 * re-flows them down the columns. Only SilverNode children are positioned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Collections.Generic;
using NorbeTix.UI.Controls.Timber;
using System.Windows.Controls.Primitives;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	public class SilverFlowContainer : Panel
	{
		/// <summary>
		/// Filled only by TwoStepMeasure; ArrangeOverride takes the per-column path whenever it
		/// holds entries.
		/// </summary>
		private Dictionary<int, List<UIElement>> columns = new Dictionary<int,List<UIElement>>();
		/// <summary>
		/// Computed during measure and reused by arrange to place columns and size children.
		/// </summary>
		private double columnWidth = 0;

		#region DependencyProperty Registration

		/// <summary>
		/// Defaults to 1; with AutoSize on, TwoStepMeasure overwrites it on every measure.
		/// </summary>
		public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(Int32), typeof(SilverFlowContainer), new PropertyMetadata(1));
		public int Columns
		{
			get { return (int)GetValue(ColumnsProperty); }
			set { SetValue(ColumnsProperty, value); }
		}

		public static readonly DependencyProperty SpaceBetweenItemsProperty = DependencyProperty.Register("SpaceBetweenItems", typeof(Double), typeof(SilverFlowContainer), new PropertyMetadata(0.0));
		public double SpaceBetweenItems
		{
			get { return (double)GetValue(SpaceBetweenItemsProperty); }
			set { SetValue(SpaceBetweenItemsProperty, value); }
		}

		public static readonly DependencyProperty AutoSizeProperty = DependencyProperty.Register("AutoSize", typeof(bool), typeof(SilverFlowContainer), new PropertyMetadata(false));
		public bool AutoSize
		{
			get { return (bool)GetValue(AutoSizeProperty); }
			set { SetValue(AutoSizeProperty, value); }
		}

		#endregion

		protected override Size MeasureOverride(Size availableSize)
		{
			Size requestedSize;

			if (AutoSize)
			{
				requestedSize = TwoStepMeasure(availableSize);
			}
			else
			{
				requestedSize = OnStepMeasure(availableSize);
			}

			return requestedSize;
		}

		private Size OnStepMeasure(Size availableSize)
		{
			double currentX = 0;
			double currentY = 0;
			double lastY = 0;
			// For example, a width of 900 with Columns 3 gives 300 per column.
			columnWidth = availableSize.Width / Columns;

			int currentColumn = 1;

			foreach (SilverNode child in Children.OfType<SilverNode>())
			{
				if (child.Visibility == Visibility.Collapsed)
				{
					child.Measure(new Size(0, 0));
				}
				else
				{
					// Visible children get unbounded space so DesiredSize reports their natural
					// size.
					child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				}

				// Fill off this column?
				if (currentY + child.DesiredSize.Height > availableSize.Height)
				{
					// When this child would pass the available height, the running Y restarts at
					// the top of the next column.
					currentY = 0;
					currentColumn++;
					currentX = currentColumn * columnWidth;
				}
				else
				{
					currentY += child.DesiredSize.Height + SpaceBetweenItems;
				}

				// lastY tracks the tallest running column height and becomes the desired height;
				// the desired width is always the full available width.
				lastY = Math.Max(lastY, currentY);
			}

			// Return the amount taken
			return new Size(availableSize.Width, lastY);
		}

		private Size TwoStepMeasure(Size availableSize)
		{
			List<UIElement> uiNodeList = new List<UIElement>();
			double maxWidthColumn = 0;
			double prefferedHeight = 0;

			foreach (SilverNode child in Children.OfType<SilverNode>())
			{
				if (child.Visibility == Visibility.Collapsed)
				{
					child.Measure(new Size(0, 0));
				}
				else
				{
					child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
					// The level indent counts toward width, so a level-2 node that wants 100 needs
					// a 120-wide column.
					double currentElementWidth = child.Level * 10 + child.DesiredSize.Width;
					maxWidthColumn = Math.Max(maxWidthColumn, currentElementWidth);
					prefferedHeight = Math.Max(prefferedHeight, child.DesiredSize.Height);
					uiNodeList.Add(child);
				}
			}

			// When no visible child reported any width, the whole available width is used as the
			// column width.
			if (maxWidthColumn == 0)
			{
				maxWidthColumn = availableSize.Width;
			}

			if (prefferedHeight == 0)
			{
				prefferedHeight = availableSize.Height;
			}

			// Attempt One Column Per Width of Widest Element
			double requestedSize = (uiNodeList.Count * maxWidthColumn);

			// Example: 5 children with widest 120 and width 1000 need 600, which is not below 500,
			// so 1000 is used; 3 children of width 100 need 300, which is below 500, so 500 is
			// used.
			if (requestedSize < availableSize.Width)
			{
				if (requestedSize < availableSize.Width / 2)
				{
					requestedSize = availableSize.Width / 2;
				}
				else
				{
					requestedSize = availableSize.Width;
				}
			}
			else
			{
				requestedSize = availableSize.Width;
			}

			// Columns is the floor of requested width over widest child, at least 1. Continuing
			// the first example, floor(1000/120) is 8, then capped at 5 children, giving a
			// columnWidth of 200.
			Columns = Math.Max(1, (int)Math.Floor(requestedSize / maxWidthColumn));

			if (Columns > uiNodeList.Count)
			{
				Columns = uiNodeList.Count;
			}

			columnWidth = requestedSize / Columns;
			double maxHeight = 0;
			int currentColumn = 0;
			// Lists from the previous measure are discarded so arrange sees only this pass's
			// distribution.
			columns.Clear();

			for (int col = 0; col < Columns; col++)
				columns[col] = new List<UIElement>();

			// Children are dealt round-robin: with 3 columns, children 0–4 land in columns
			// 0,1,2,0,1.
			foreach (UIElement uiElem in uiNodeList)
			{
				columns[currentColumn].Add(uiElem);
				if (currentColumn < Columns - 1)
				{
					currentColumn++;
				}
				else
				{
					currentColumn = 0;
				}
			}

			for (int col = 0; col < Columns; col++)
			{
				double currentColumnHeight = 0;

				foreach (UIElement uiElem in columns[col])
				{
					// The Grid.Column attached value is recorded on each element, but
					// ArrangeOverride positions children from this dictionary, not from that
					// value.
					uiElem.SetValue(Grid.ColumnProperty, col);
					currentColumnHeight += uiElem.DesiredSize.Height;
				}

				// Spacing is added only between items, so a column of n items gets n−1 gaps.
				currentColumnHeight += SpaceBetweenItems * (columns[col].Count - 1);
				maxHeight = Math.Max(maxHeight, currentColumnHeight);
			}

			return new Size(requestedSize, maxHeight);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			Size arrangedSize = base.ArrangeOverride(finalSize);

			int columnsNeeded = 0;

			if (columns.Count > 0)
			{
				for (int column = 0; column < columns.Count; column++)
				{
					// Each column starts at its index times columnWidth. Children shift right by
					// their indent and shrink by the same amount, so their right edges stay on the
					// column boundary.
					double currentColumnX = column * columnWidth;
					double currentColumnY = 0;

					foreach (SilverNode child in columns[column].OfType<SilverNode>())
					{
						double childLevelWidthAdjustment = child.Level * 10;
						double childX = currentColumnX + childLevelWidthAdjustment;
						double childY = currentColumnY;
						double childWidth = (columnWidth - childLevelWidthAdjustment);
						double childHeight = child.DesiredSize.Height;
						// Collapsed children get an empty rectangle and do not advance the
						// column's Y.
						if (child.Visibility == Visibility.Collapsed)
						{
							child.Arrange(new Rect(0, 0, 0, 0));
							continue;
						}
						child.Arrange(new Rect(childX, childY, childWidth, childHeight));
						currentColumnY += child.DesiredSize.Height + SpaceBetweenItems;
					}
				}
			}
			else
			{
				// This path is reached when the dictionary is empty, as after a single-step
				// measure without any earlier two-step pass.
				double currentX = 0;
				double currentY = 0;
				foreach (SilverNode child in Children.OfType<SilverNode>())
				{
					// Wrapping stops at the last column; items that still do not
					// fit are arranged at zero size, so they are hidden, not clipped.
					if (currentY + child.DesiredSize.Height > finalSize.Height && columnsNeeded < Columns - 1)
					{
						currentY = 0;
						columnsNeeded++;
						// The first column sits at X 0; wrapping once with a columnWidth of 300
						// moves X to 300.
						currentX = columnsNeeded * columnWidth;
					}
					double childLevelWidthAdjustment = child.Level * 10;
					double collumnxYWidth = currentX + columnWidth;
					double childX = currentX + childLevelWidthAdjustment;
					double childY = currentY;
					double childWidth = (columnWidth - childLevelWidthAdjustment);
					double childHeight = child.DesiredSize.Height;
					if (child.Visibility == Visibility.Collapsed || (currentY + childHeight) > finalSize.Height)
					{
						child.Arrange(new Rect(0, 0, 0, 0));
						continue;
					}
					child.Arrange(new Rect(childX, childY, childWidth, childHeight));
					currentY += child.DesiredSize.Height + SpaceBetweenItems;
				}
			}

			return arrangedSize;

		}


	}
}
