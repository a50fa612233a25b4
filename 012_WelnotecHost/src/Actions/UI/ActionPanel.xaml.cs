/*
 * A user control that shows a list of actions in its lbActions list box; ItemsSource passes
 * straight through to that list, so callers set the items here.
 */
namespace Welnotec.Host.Actions.UI
{
	using System.Windows.Controls;
	using System.Windows;
	using System.Collections;

	public partial class ActionPanel : UserControl
	{
		public ActionPanel()
		{
			InitializeComponent();
		}

		private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
		{
			var hyperlink = e.OriginalSource as HyperlinkButton;
			if (hyperlink != null)
			{
			}
		}

		public IEnumerable ItemsSource
		{
			get { return this.lbActions.ItemsSource; }
			set { this.lbActions.ItemsSource = value; }
		}

	}
}
