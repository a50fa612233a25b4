using System;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// A canvas that asks for the room its children take (the right and bottom edges of the
	/// farthest ones, from Canvas.Left/Top and their sizes), plus ExtraRight, so a scroll viewer
	/// around it can reach every child; a plain canvas asks for none.
	/// </summary>
	public class StretchCanvas : Canvas
	{
		public static readonly DependencyProperty ExtraRightProperty = DependencyProperty.Register("ExtraRight", typeof(double), typeof(StretchCanvas), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsMeasure));

		/// <summary>
		/// Room added to the right of the farthest child.
		/// </summary>
		public double ExtraRight
		{
			get { return (double)GetValue(ExtraRightProperty); }
			set { SetValue(ExtraRightProperty, value); }
		}

		protected override Size MeasureOverride(Size constraint)
		{
			base.MeasureOverride(constraint);
			double width = 0, height = 0;
			foreach (UIElement child in InternalChildren)
			{
				if (child == null || child.Visibility == Visibility.Collapsed)
					continue;
				double left = GetLeft(child);
				double top = GetTop(child);
				width = Math.Max(width, (double.IsNaN(left) ? 0 : left) + child.DesiredSize.Width);
				height = Math.Max(height, (double.IsNaN(top) ? 0 : top) + child.DesiredSize.Height);
			}
			return new Size(width + Math.Max(0, ExtraRight), height);
		}
	}
}
