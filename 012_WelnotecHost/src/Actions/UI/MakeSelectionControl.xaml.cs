/*
 * Hosts one selection editor, chosen by MakeSelectionType, and exposes its current value and
 * change callback. SetupDialog builds the editor, gives it the stored change handler and the
 * choices, and then shows it. SelectedValue reads from whichever editor was built last. The
 * handler is copied into the editor during SetupDialog, so SelectionChangedHandler must be set
 * before that call to take effect.
 */
using System.Windows;
using System.Windows.Controls;

using Welnotec.Host.Actions.UI.UserSelection;

using DecisionsFramework.ServiceLayer.Actions.Common;

namespace Welnotec.Host.Actions.UI
{
	public partial class MakeSelectionControl : UserControl
	{
		private ISelectionControl editor;
		private System.Action selectionHandler;
		public MakeSelectionControl()
		{
			// Required to initialize variables
			InitializeComponent();
		}

		/// <summary>
		/// Dropdown builds an autocomplete editor when allowOther is true and a plain dropdown
		/// otherwise. An unrecognised type leaves the previous editor and content unchanged.
		/// </summary>
		public void SetupDialog(MakeSelectionType selectionType, ActionSelectionItem[] choices, string currentSelection, bool allowOther)
		{
			switch (selectionType)
			{
				case MakeSelectionType.Dropdown:

					if (allowOther)
					{
						contentMain.Content = editor = new AutoCompleteSelector();
						editor.SelectedValueChangedHandler = selectionHandler;
						editor.SetupDialog(choices, currentSelection);
					}
					else
					{
						contentMain.Content = editor = new DropdownSelector();
						editor.SelectedValueChangedHandler = selectionHandler;
						editor.SetupDialog(choices, currentSelection);
					}
					break;
				case MakeSelectionType.ListBox:
					contentMain.Content = editor = new ListBoxSelector();
					editor.SelectedValueChangedHandler = selectionHandler;
					editor.SetupDialog(choices, currentSelection);
					break;
				case MakeSelectionType.RadioButtons:
					contentMain.Content = editor = new RadioButtonSelector();
					editor.SelectedValueChangedHandler = selectionHandler;
					editor.SetupDialog(choices, currentSelection);
					break;
				default:
					break;

			}
		}

		public string SelectedValue
		{
			get
			{
				// Returns null until SetupDialog has built an editor.
				return editor != null ? editor.SelectedValue : null;
			}
		}

		public System.Action SelectionChangedHandler
		{
			get { return this.selectionHandler; }
			set { this.selectionHandler = value; }
		}
	}
}
