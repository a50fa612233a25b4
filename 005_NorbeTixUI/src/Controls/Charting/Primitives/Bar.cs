using System;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
	/// <summary>
	/// A horizontal bar whose indicator fills Value (a fraction, 0 to 1) of the container width;
	/// the overlay follows the indicator. Subclasses draw the bar in RenderBar.
	/// </summary>
	[TemplatePart(Name = "Container", Type = typeof(FrameworkElement))]
	[TemplatePart(Name = "Indicator", Type = typeof(Border))]
	[TemplatePart(Name = "Overlay", Type = typeof(Border))]
	public class Bar : Control
	{
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Bar), new PropertyMetadata(0.0, (d, e) => ((Bar)d).Render()));

		protected FrameworkElement container;
		protected Border indicator;
		protected Border overlay;

		public Bar()
		{
			this.SizeChanged += (s, e) => this.Render();
		}

		public double Value
		{
			get { return (double)this.GetValue(ValueProperty); }
			set { this.SetValue(ValueProperty, value); }
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			this.container = this.GetTemplateChild("Container") as FrameworkElement;
			this.indicator = this.GetTemplateChild("Indicator") as Border;
			this.overlay = this.GetTemplateChild("Overlay") as Border;
			this.Render();
		}

		private void Render()
		{
			if (this.container == null || this.indicator == null || this.overlay == null)
				return;
			this.RenderBar(Math.Max(0, Math.Min(1, this.Value)));
		}

		/// <summary>
		/// Sizes the indicator and the overlay to value of the container width.
		/// </summary>
		protected virtual void RenderBar(double value)
		{
			this.indicator.Width = this.overlay.Width = value * this.container.ActualWidth;
			this.indicator.HorizontalAlignment = this.overlay.HorizontalAlignment = HorizontalAlignment.Left;
		}
	}
}
