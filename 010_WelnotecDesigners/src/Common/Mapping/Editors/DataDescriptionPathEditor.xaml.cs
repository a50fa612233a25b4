/*
 * Edits a data path string in a property grid. Without a provided IMappingView the text box is
 * read-only and the browse button is the only way in; with one, the button is hidden and the path
 * is typed and committed on lost focus. ReadValue copies the stored value back into the box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Tree;
using DecisionsFramework.Utilities.Data;

namespace Welnotec.Designers.Common.Mapping.Editors
{
	/// <summary>
	/// Provides a custom editor for editing Data Descriptions (such as entry and exit points) on SilverDesigner.
	/// </summary>
	public sealed partial class DataDescriptionPathEditor : EditorBase
	{
		/// <summary>Instantiates a new DataDescriptionPathEditor.</summary>
		public DataDescriptionPathEditor()
			: base()
		{
			InitializeComponent();

			base.Loaded += OnLoaded;
		}

		private void OnLoaded(Object sender, RoutedEventArgs e)
		{
			var view = this.GetProvidedStuff<IMappingView>();
			if (view == null)
			{
				this.btnBrowse.Visibility = Visibility.Visible;
				this.txtPath.IsReadOnly = true;
			}
			else
			{
				this.btnBrowse.Visibility = Visibility.Collapsed;
				this.txtPath.IsReadOnly = false;
			}
		}

		private void OnBrowseButtonClick(Object sender, RoutedEventArgs e)
		{
			var context = this.GetProvidedStuff<IMappingContext>();


			// The picker needs a mapping context to build its tree, so an error dialog is shown
			// instead.
			if (context == null)
			{
				MessageDialog.Show(
					"Mapping context not found.",
					MessageDialogIcon.Error
				);
			}
			else
			{
				// A configuration "type" of "input", in any letter case, makes the picker list
				// writable definitions; any other value, including null, lists readable ones.
				Boolean isMappingInput = (String.Equals("input", this.context.GetConfigurationData<String>("type"), StringComparison.OrdinalIgnoreCase));
				var picker = new DataDefinitionPicker(context, this.GetValue<String>(), isMappingInput ? DataDescriptionType.Write : DataDescriptionType.Read);
				picker.Closed += (s, a) =>
					{
						// Only an OK close sets DialogResult to true; Cancel leaves the stored
						// path unchanged.
						if (picker.DialogResult.HasValue && picker.DialogResult.Value)
							SetValue(picker.SelectedPath);
					}; 
				picker.Show();
			}
		}

		private void OnTxtPathLostFocus(Object sender, RoutedEventArgs e)
		{
			this.SetValue(this.txtPath == null ? String.Empty : txtPath.Text);
		}

		public override void ReadValue()
		{
			if (this.txtPath != null)
			{
				// A null stored value shows as empty text, and the box is rewritten only when it
				// differs.
				String currentValue = this.GetValue<String>() ?? String.Empty;
				if (this.txtPath.Text != currentValue)
				{
					this.txtPath.Text = currentValue;
				}
			}
		}

		public override PropertyEditorLabelPlacement LabelPlacement
		{
			get { return PropertyEditorLabelPlacement.Top; }
		}
	}
}
