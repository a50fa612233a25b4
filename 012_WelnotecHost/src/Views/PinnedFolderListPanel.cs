/*
 * Stacks its visible children vertically, keeping only as many as fit the available height, and
 * arranges the fitted ones against the bottom edge. RealizedViews, VirtualViews and
 * AreAllViewsRendered report how many children fit, for PinnedFolderListBox to read after arrange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Welnotec.Host.Views
{
	public class PinnedFolderListPanel : Panel
	{
		protected override Size MeasureOverride(Size availableSize)
		{
			UIElement[] views = Children.ToArray();

			if (views.Length == 0)
				return new Size(0, 0);

			double retHeight = 0;
			foreach (UIElement ui in views)
			{
				if (ui.Visibility != Visibility.Visible)
					continue;

				// Measuring stops at the first child that would overflow; with 100 available and
				// heights 40, 40 and 40, the returned height is 80.
				ui.Measure(availableSize);
				
				// Don't let the height exceed the height available to us.
				if (retHeight + ui.DesiredSize.Height > availableSize.Height)
					break;
				
				retHeight += ui.DesiredSize.Height;
			}
			
			// Width is the widest desired width of all children, including ones skipped this pass,
			// which keep their earlier desired size.
			var width = views.Length > 0 ? views.Max(ui => ui.DesiredSize.Width) : availableSize.Width;
			retHeight = Math.Min(retHeight, availableSize.Height);

			return new Size(width, retHeight);
		}

		public int RealizedViews { get; private set; }

		public int VirtualViews { get; set; }

		public bool AreAllViewsRendered { get; private set; }

		protected override Size ArrangeOverride(Size finalSize)
		{
			UIElement[] views = Children.ToArray();

			RealizedViews = 0;
			VirtualViews = views.Length;

			double coordinate = 0;
			List<UIElement> renderedElements = new List<UIElement>();
			foreach (UIElement ui in views)
			{
				if (ui.Visibility == Visibility.Collapsed)
				{
					ui.Arrange(new Rect(0, 0, 0, 0));
					continue;
				}

				// The first child that does not fit ends placement, and later children are not
				// counted as realized.
				if (coordinate + ui.DesiredSize.Height > finalSize.Height)
					break;

				Rect rect = new Rect(0, coordinate, ui.DesiredSize.Width, ui.DesiredSize.Height);
				ui.Arrange(rect);
				renderedElements.Add(ui);
				RealizedViews++;

				coordinate += ui.DesiredSize.Height;
			}

			// The second pass places the fitted children upward from the bottom while keeping
			// their order; with a height of 100 and fitted heights 40 then 30, they land at 30 and
			// 70, leaving 30 empty at the top.
			coordinate = finalSize.Height;
			renderedElements.Reverse();
			foreach (UIElement ui in renderedElements)
			{
				Rect rect = new Rect(0, coordinate - ui.DesiredSize.Height, ui.DesiredSize.Width, ui.DesiredSize.Height);
				ui.Arrange(rect);
				coordinate -= ui.DesiredSize.Height;
			}

			AreAllViewsRendered = RealizedViews == views.Length;

			RectangleGeometry clippingGeometry = new RectangleGeometry();
			// Clips to the measured width and arranged height so items cut off at the edge are not
			// drawn outside the panel.
			clippingGeometry.Rect = new Rect(0, 0, DesiredSize.Width, finalSize.Height);
			Clip = clippingGeometry;

			return new Size(DesiredSize.Width, finalSize.Height);
		}
	}
}
