using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// A search field: Enter or the search button raises Search (and SearchButtonClick for the
	/// button) with the text; the clear button empties it and raises Clear.
	/// </summary>
	public class SilverSearchBox : ContentControl
	{
		private readonly TextBox textBox = new TextBox { MinWidth = 100 };
		private readonly Button searchButton = new Button { Content = "Search", Margin = new Thickness(2, 0, 0, 0) };
		private readonly Button clearButton = new Button { Content = "x", Margin = new Thickness(2, 0, 0, 0) };

		public SilverSearchBox()
		{
			DockPanel panel = new DockPanel();
			DockPanel.SetDock(this.clearButton, Dock.Right);
			DockPanel.SetDock(this.searchButton, Dock.Right);
			panel.Children.Add(this.clearButton);
			panel.Children.Add(this.searchButton);
			panel.Children.Add(this.textBox);
			this.Content = panel;
			ThemeManager.SetStyleKey(this, "SilverSearchBox");

			this.textBox.KeyUp += (s, e) =>
			{
				if (e.Key == Key.Enter)
					this.RaiseSearch();
			};
			this.textBox.TextChanged += (s, e) =>
			{
				if (this.TextChanged != null)
					this.TextChanged(this, new TextItemChangedEventArgs(this.Text));
			};
			this.searchButton.Click += (s, e) =>
			{
				if (this.SearchButtonClick != null)
					this.SearchButtonClick(this, new SearchEventArgs(this.Text));
				this.RaiseSearch();
			};
			this.clearButton.Click += (s, e) =>
			{
				this.Text = string.Empty;
				if (this.Clear != null)
					this.Clear(this, EventArgs.Empty);
			};
		}

		public string Text
		{
			get { return this.textBox.Text; }
			set { this.textBox.Text = value; }
		}

		/// <summary>
		/// The text field, under which suggestions are shown.
		/// </summary>
		internal TextBox TextBox
		{
			get { return this.textBox; }
		}

		public event EventHandler<SearchEventArgs> Search;
		public event EventHandler<SearchEventArgs> SearchButtonClick;
		public event EventHandler Clear;
		public event EventHandler<TextItemChangedEventArgs> TextChanged;

		private void RaiseSearch()
		{
			if (this.Search != null)
				this.Search(this, new SearchEventArgs(this.Text));
		}

		/// <summary>
		/// The text searched for.
		/// </summary>
		public class SearchEventArgs : EventArgs
		{
			public SearchEventArgs(string searchText)
			{
				this.SearchText = searchText;
			}

			public string SearchText { get; private set; }
		}

		/// <summary>
		/// The text after it changed.
		/// </summary>
		public class TextItemChangedEventArgs : EventArgs
		{
			public TextItemChangedEventArgs(string text)
			{
				this.Text = text;
			}

			public string Text { get; private set; }

			/// <summary>
			/// The searched text (as object, for handlers shared with other item events).
			/// </summary>
			public object Data
			{
				get { return this.Text ?? string.Empty; }
			}
		}
	}
}
