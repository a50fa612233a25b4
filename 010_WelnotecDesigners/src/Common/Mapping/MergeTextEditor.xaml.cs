/*
 * Property-grid editor for a string value that opens a merge-text dialog and writes the text back
 * only when the dialog is confirmed.
 */
using System;
using System.Windows;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using Log = DecisionsFramework.Log;
namespace Welnotec.Designers.Common.Mapping {
	public partial class MergeTextEditor : EditorBase {

		/// <summary>
		/// The last value read or committed; it seeds the dialog before GetValue is consulted.
		/// </summary>
		private string lastValue = null;

		public MergeTextEditor() {
			InitializeComponent();
			this.HorizontalAlignment = HorizontalAlignment.Stretch;
			this.VerticalAlignment = VerticalAlignment.Top;
		}

		public override PropertyEditorLabelPlacement LabelPlacement {
			get {
				return PropertyEditorLabelPlacement.Top;
			}
		}

		private Log log = new Log("Merge Text");
		private string id = Guid.NewGuid().ToString();

		private void OnShowEditorButtonClick(object sender, RoutedEventArgs e) {
			var context = this.GetProvidedStuff<IMappingContext>();
			
			if(context == null) {
				NorbeTix.UI.Dialogs.MessageDialog.Show("Could not find mapping context.", NorbeTix.UI.Dialogs.MessageDialogIcon.Error);
				return;
			}

			var dialog = new MergeTextEditorDialog(context);
			dialog.Text = lastValue ?? GetValue<string>();
			// Formatting is allowed only if the editor's configuration sets allowFormatting.
			dialog.AllowFormatting = base.context.GetConfigurationData<bool>("allowFormatting");
			// Only an OK result (DialogResult true) writes back and updates lastValue; cancelling
			// leaves the value unchanged.
			dialog.Closed += (s, a) => {
				if(dialog.DialogResult == true) {
					SetValue(lastValue = dialog.Text);
				}
			};
			dialog.Show();
		}

		public override void ReadValue() {
			this.lastValue = this.GetValue<string>();
			base.ReadValue();
		}
	}
}
