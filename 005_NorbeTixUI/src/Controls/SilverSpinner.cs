/*
 * Changing IsSpinning calls Update, which either shows the control and starts a 50 ms dispatcher
 * timer or collapses it and stops the timer. Each tick turns the control 30 degrees about its
 * centre, so a full turn takes 12 ticks, about 600 ms.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// A busy indicator: while IsSpinning it is visible and turns.
	/// </summary>
	public class SilverSpinner : ContentControl
	{
		public static readonly DependencyProperty IsSpinningProperty = DependencyProperty.Register("IsSpinning", typeof(bool), typeof(SilverSpinner), new PropertyMetadata(false, (d, e) => ((SilverSpinner)d).Update()));

		private readonly RotateTransform rotation = new RotateTransform();
		private readonly DispatcherTimer timer;

		public SilverSpinner()
		{
			// (0.5, 0.5) makes the rotation pivot on the control's centre.
			this.RenderTransformOrigin = new Point(0.5, 0.5);
			this.RenderTransform = this.rotation;
			this.timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
			// The modulo keeps the angle between 0 and 330.
			this.timer.Tick += (s, e) => this.rotation.Angle = (this.rotation.Angle + 30) % 360;
			// The property callback does not run for the default false, so this call collapses the
			// control and leaves the timer stopped.
			this.Update();
		}

		public bool IsSpinning
		{
			get { return (bool)this.GetValue(IsSpinningProperty); }
			set { this.SetValue(IsSpinningProperty, value); }
		}

		private void Update()
		{
			this.Visibility = this.IsSpinning ? Visibility.Visible : Visibility.Collapsed;
			if (this.IsSpinning)
				this.timer.Start();
			else
				this.timer.Stop();
		}
	}
}
