using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// Holds a designer surface inside a scroll viewer: it is as large as its content needs and at
	/// least as large as the visible area of the nearest ScrollViewer above it (taking a zoom
	/// transform between the two into account), so the surface covers the whole view and clicks
	/// on its empty part reach it. Elements inside find it with GetProvidedStuff.
	/// </summary>
	public class StretchContainer : ContentControl
	{
		private ScrollViewer scrollViewer;

		public StretchContainer()
		{
			HorizontalContentAlignment = HorizontalAlignment.Stretch;
			VerticalContentAlignment = VerticalAlignment.Stretch;
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
		}

		protected override Size MeasureOverride(Size constraint)
		{
			Size desired = base.MeasureOverride(constraint);
			Size visible = GetVisibleSize();
			double width = Math.Max(desired.Width, visible.Width);
			double height = Math.Max(desired.Height, visible.Height);
			if (!double.IsInfinity(constraint.Width))
				width = Math.Max(desired.Width, Math.Min(width, constraint.Width));
			if (!double.IsInfinity(constraint.Height))
				height = Math.Max(desired.Height, Math.Min(height, constraint.Height));
			return new Size(width, height);
		}

		/// <summary>
		/// The viewport of the scroll viewer measured in this container's own units (a zoom of 2
		/// halves it).
		/// </summary>
		private Size GetVisibleSize()
		{
			if (scrollViewer == null || scrollViewer.ViewportWidth <= 0 || scrollViewer.ViewportHeight <= 0)
				return new Size(0, 0);
			double scaleX = 1d, scaleY = 1d;
			try
			{
				Rect unit = TransformToVisual(scrollViewer).TransformBounds(new Rect(0, 0, 1, 1));
				if (unit.Width > 0)
					scaleX = unit.Width;
				if (unit.Height > 0)
					scaleY = unit.Height;
			}
			catch (InvalidOperationException)
			{
				// Not connected to the scroll viewer (yet): no zoom is known.
			}
			return new Size(scrollViewer.ViewportWidth / scaleX, scrollViewer.ViewportHeight / scaleY);
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			DetachScrollViewer();
			DependencyObject current = VisualTreeHelper.GetParent(this);
			while (current != null && !(current is ScrollViewer))
				current = VisualTreeHelper.GetParent(current);
			scrollViewer = current as ScrollViewer;
			if (scrollViewer != null)
				scrollViewer.ScrollChanged += OnScrollViewerScrollChanged;
			InvalidateMeasure();
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			DetachScrollViewer();
		}

		private void DetachScrollViewer()
		{
			if (scrollViewer != null)
				scrollViewer.ScrollChanged -= OnScrollViewerScrollChanged;
			scrollViewer = null;
		}

		/// <summary>
		/// A resized view or a zoom (which changes the extent) gives another visible size.
		/// </summary>
		private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			if (e.ViewportWidthChange != 0 || e.ViewportHeightChange != 0 || e.ExtentWidthChange != 0 || e.ExtentHeightChange != 0)
				InvalidateMeasure();
		}
	}
}
