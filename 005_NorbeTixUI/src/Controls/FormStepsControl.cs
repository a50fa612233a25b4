using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// Shows the steps of a form, one after the other, with the current step marked.
	/// </summary>
	public class FormStepsControl : ContentControl
	{
		private IEnumerable itemsSource;
		private string currentStep;

		public IEnumerable ItemsSource
		{
			get { return itemsSource; }
			set
			{
				itemsSource = value;
				BuildSteps();
			}
		}

		/// <summary>
		/// The step shown as the current one (compared with each item's text).
		/// </summary>
		public string CurrentStep
		{
			get { return currentStep; }
			set
			{
				currentStep = value;
				BuildSteps();
			}
		}

		private void BuildSteps()
		{
			if (itemsSource == null)
				return;
			StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
			int index = 0;
			foreach (object item in itemsSource)
			{
				string text = item == null ? string.Empty : item.ToString();
				bool current = currentStep != null && text == currentStep;
				if (index > 0)
					panel.Children.Add(new TextBlock { Text = ">", Margin = new Thickness(4, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center });
				panel.Children.Add(new TextBlock
				{
					Text = text,
					FontWeight = current ? FontWeights.Bold : FontWeights.Normal,
					Foreground = current ? Brushes.Black : Brushes.Gray,
					VerticalAlignment = VerticalAlignment.Center
				});
				index++;
			}
			Content = panel;
		}
	}
}
