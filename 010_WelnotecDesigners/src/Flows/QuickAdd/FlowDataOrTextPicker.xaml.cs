/*
 * Takes either free text or a flow-data path chosen in a DataDefinitionPicker. Picking a path
 * writes "flow: " plus the path into the text box and locks it. Clearing empties the box and
 * unlocks it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DecisionsFramework.Utilities.Data;
using Welnotec.Designers.Common.Mapping;
using Welnotec.Designers.Common.Mapping.Editors;


namespace Welnotec.Designers.Flows.QuickAdd
{
	public partial class FlowDataOrTextPicker : UserControl
	{
		IMappingContext context;

		public FlowDataOrTextPicker(IMappingContext context)
		{
			InitializeComponent();
			this.context = context;
		}

		private void OnPickButtonClick(object sender, RoutedEventArgs e)
		{
			var picker = new DataDefinitionPicker(this.context,string.Empty,DataDescriptionType.FlowData);
			picker.Closed += (s, a) => 
			{
				// DialogResult is nullable, so a cancelled or unset result leaves the text
				// unchanged.
				if (picker.DialogResult == true)
				{
					// For example, a selected path of Order.Total gives "flow: Order.Total".
					this.txt.Text = "flow: " + picker.SelectedPath;
					txt.IsEnabled = false;
					btnClear.IsEnabled = true;
				}
			};
			picker.Show();
		}

		private void OnClearButtonClick(object sender, RoutedEventArgs e)
		{
			txt.Text = string.Empty;
			txt.IsEnabled = true;
			btnClear.IsEnabled = false;
		}

		public string Text
		{
			get { return this.txt.Text; }
		}
	}
}
