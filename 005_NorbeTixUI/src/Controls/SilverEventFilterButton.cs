using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// A toggle in a debugger's event list that tells whether one kind of event is shown: pressed
	/// while EventsEnabled. A click flips it and raises EventsEnabledChanged.
	/// </summary>
	public class SilverEventFilterButton : ToggleButton
	{
		public static readonly DependencyProperty EventsEnabledProperty =
			DependencyProperty.Register("EventsEnabled", typeof(bool), typeof(SilverEventFilterButton), new PropertyMetadata(true, OnEventsEnabledChanged));

		public SilverEventFilterButton()
		{
			IsChecked = true;
		}

		public event EventHandler EventsEnabledChanged;

		public bool EventsEnabled
		{
			get { return (bool)GetValue(EventsEnabledProperty); }
			set { SetValue(EventsEnabledProperty, value); }
		}

		protected override void OnToggle()
		{
			base.OnToggle();
			EventsEnabled = IsChecked == true;
		}

		private static void OnEventsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SilverEventFilterButton button = (SilverEventFilterButton)d;
			button.IsChecked = (bool)e.NewValue;
			button.Opacity = (bool)e.NewValue ? 1.0 : 0.5;
			EventHandler handler = button.EventsEnabledChanged;
			if (handler != null)
				handler(button, EventArgs.Empty);
		}
	}
}
