/*
 * Shows the given paths in alphabetical order, each marked selected when it appears in
 * selectedPaths. OK raises PathsSelected with the names of the items still selected and then
 * closes with DialogResult true. Cancel closes with false and raises nothing.
 */
using System;
using System.Linq;
using System.Windows;
using NorbeTix.UI.Controls;

namespace Welnotec.Controls.Editors {

	public partial class OutcomePathsSelector : SilverChildWindow {

		public OutcomePathsSelector(string[] paths, string[] selectedPaths) {

			InitializeComponent();

			// A null or empty paths array leaves the list empty, and a null selectedPaths counts
			// as no selection.
			if (paths != null && paths.Length > 0) {

				if (selectedPaths == null)
					selectedPaths = new string[0];

				// Array.Sort reorders the caller's array in place.
				Array.Sort(paths, (a, b) => String.Compare(a, b));

				foreach (var path in paths) {

				    lstPaths.Items.Add(new PathItem() { Name = path, Selected = selectedPaths.Contains(path) });
				}
			}
		}

		private void OnOkButtonClick(object sender, RoutedEventArgs e) {

			// With no subscriber the chosen paths are dropped, though the dialog still closes as
			// accepted.
			if (PathsSelected != null)
				PathsSelected(this, new OutcomePathSelectorEventArgs(lstPaths.Items.Cast<PathItem>().Where(pi => pi.Selected).Select(pi => pi.Name).ToArray()));
			DialogResult = true;
		}

		private void OnCancelButtonClick(object sender, RoutedEventArgs e) {
			DialogResult = false;
		}

		internal event EventHandler<OutcomePathSelectorEventArgs> PathsSelected;

		public sealed class PathItem {

		    public string Name { get; set; }
		    public bool Selected { get; set; }
		}
	}

	internal sealed class OutcomePathSelectorEventArgs : EventArgs {

	    internal string[] Paths { get; private set; }

		public OutcomePathSelectorEventArgs(string[] paths) {
		    Paths = paths;
		}
	}
}
