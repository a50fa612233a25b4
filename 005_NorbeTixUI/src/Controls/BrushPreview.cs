using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// A small framed swatch that shows a brush (a colour, gradient or theme brush).
	/// </summary>
	public class BrushPreview : ContentControl
	{
		public static readonly DependencyProperty BrushProperty =
			DependencyProperty.Register("Brush", typeof(Brush), typeof(BrushPreview), new PropertyMetadata(null, OnBrushChanged));

		// Transparent, not null, without a brush: WPF lets a null background take no clicks.
		private readonly Border swatch = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), MinWidth = 16, MinHeight = 16, Background = Brushes.Transparent };

		public BrushPreview()
		{
			Content = swatch;
		}

		public Brush Brush
		{
			get { return (Brush)GetValue(BrushProperty); }
			set { SetValue(BrushProperty, value); }
		}

		private static void OnBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((BrushPreview)d).swatch.Background = (Brush)e.NewValue ?? Brushes.Transparent;
		}
	}
}
