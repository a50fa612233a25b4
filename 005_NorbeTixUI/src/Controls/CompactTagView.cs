/*
 * Shows one tag as a row of name text, a hidden note box and a delete button, and turns user
 * actions into events. Clicking the name opens the note box with the current note, unless read
 * only. Enter commits and Escape cancels. Handlers never change tagNote or HasNote themselves; the
 * owner sets both through the properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// One tag of a CompactTagsView: its name, its note (as tool tip), and unless read only a
	/// button to delete the tag and a box to add or delete its note.
	/// </summary>
	public class CompactTagView : ContentControl
	{
		private readonly TextBlock nameText = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 2, 0) };
		private readonly Button deleteButton = new Button { Content = "x", Margin = new Thickness(2, 0, 0, 0) };
		private readonly TextBox noteBox = new TextBox { MinWidth = 80, Visibility = Visibility.Collapsed };
		private string tagNote;
		private bool readOnly;

		public CompactTagView(string tagName)
		{
			this.TagName = tagName;
			this.nameText.Text = tagName;
			StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
			panel.Children.Add(this.nameText);
			panel.Children.Add(this.noteBox);
			panel.Children.Add(this.deleteButton);
			this.Content = panel;
			ThemeManager.SetStyleKey(this, "CompactTagView");

			this.deleteButton.Click += (s, e) =>
			{
				if (this.DeleteTag != null)
					this.DeleteTag(this);
			};
			this.nameText.MouseLeftButtonUp += (s, e) =>
			{
				// Read only blocks note editing here, since the ReadOnly setter only hides the
				// delete button.
				if (this.readOnly)
					return;
				this.noteBox.Text = this.tagNote ?? string.Empty;
				this.noteBox.Visibility = Visibility.Visible;
				this.noteBox.Focus();
			};
			this.noteBox.KeyUp += (s, e) =>
			{
				if (e.Key != System.Windows.Input.Key.Enter && e.Key != System.Windows.Input.Key.Escape)
					return;
				// Enter and Escape both hide the box, but only Enter goes on to commit.
				this.noteBox.Visibility = Visibility.Collapsed;
				if (e.Key == System.Windows.Input.Key.Escape)
					return;
				// For example, "  " trims to empty and raises DeleteTagNote only if HasNote is
				// set. An unchanged note raises nothing.
				string note = this.noteBox.Text.Trim();
				if (note.Length == 0)
				{
					if (this.HasNote && this.DeleteTagNote != null)
						this.DeleteTagNote(this);
				}
				else if (note != this.tagNote && this.AddTagNote != null)
				{
					this.AddTagNote(this, note);
				}
			};
		}

		public string TagName { get; private set; }

		public string TagNote
		{
			get { return this.tagNote; }
			set
			{
				this.tagNote = value;
				// An empty or null note clears the tool tip instead of showing an empty one.
				this.ToolTip = string.IsNullOrEmpty(value) ? null : value;
			}
		}

		public bool HasNote { get; set; }

		public bool ReadOnly
		{
			get { return this.readOnly; }
			set
			{
				this.readOnly = value;
				this.deleteButton.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
			}
		}

		public event Action<CompactTagView> DeleteTag;

		public event Action<CompactTagView, string> AddTagNote;

		public event Action<CompactTagView> DeleteTagNote;
	}
}
