using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Designers.Flows.Executioner
{
	/// <summary>
	/// Face of the flow run container: the running form fills the view, and the container's
	/// outcome buttons stand in a row under it.
	/// </summary>
	internal sealed class SilverFlowRunContainerUI : Grid
	{
		internal readonly ContentControl view;
		internal readonly StackPanel stack;

		public SilverFlowRunContainerUI()
		{
			this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			this.view = new ContentControl
			{
				HorizontalContentAlignment = HorizontalAlignment.Stretch,
				VerticalContentAlignment = VerticalAlignment.Stretch
			};
			this.stack = new StackPanel
			{
				Orientation = Orientation.Horizontal,
				HorizontalAlignment = HorizontalAlignment.Right,
				Margin = new Thickness(4)
			};
			Grid.SetRow(this.stack, 1);
			this.Children.Add(this.view);
			this.Children.Add(this.stack);
		}
	}
}
