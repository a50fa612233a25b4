using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// A themable text label: a control (so it can carry a style and react to the mouse) showing
	/// its Text.
	/// </summary>
	public class SilverTextBlock : ContentControl
	{
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(SilverTextBlock), new PropertyMetadata(null, (d, e) => ((SilverTextBlock)d).textBlock.Text = (string)e.NewValue));

		private readonly TextBlock textBlock = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };

		public SilverTextBlock()
		{
			this.Content = this.textBlock;
		}

		public string Text
		{
			get { return (string)this.GetValue(TextProperty); }
			set { this.SetValue(TextProperty, value); }
		}
	}
}
