using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// A list of suggestions shown under a text box. As the user types, the entries matching the
	/// text are offered (all entries when FilterSuggestions is off); picking one puts its name in
	/// the text box and reports it through SelectionAction, and Clicked.
	/// </summary>
	public class SilverSuggestionBox : SilverLayer
	{
		public static readonly DependencyProperty AttachedSuggestionBoxProperty = DependencyProperty.RegisterAttached("AttachedSuggestionBox", typeof(SilverSuggestionBox), typeof(SilverSuggestionBox), new PropertyMetadata(null, OnAttachedSuggestionBoxChanged));

		private readonly ListBox list = new ListBox();
		private TextBox textBox;
		private double verticalOffset;

		public SilverSuggestionBox()
		{
			this.DataItems = new List<SuggestionEntity>();
			this.FilterSuggestions = true;
			this.LimitResults = int.MaxValue;
			this.ShowOverlay = false;
			this.AutoClose = true;
			this.LayerGroupId = KnownSilverLayerGroups.TopMostLayers;
			// Placed in a panel or template it takes no room and no clicks there until shown.
			this.Visibility = Visibility.Collapsed;
			this.list.MaxHeight = 200;
			this.list.HorizontalAlignment = HorizontalAlignment.Left;
			this.list.VerticalAlignment = VerticalAlignment.Top;
			this.list.MouseLeftButtonUp += (s, e) => this.Pick();
			this.list.KeyUp += (s, e) =>
			{
				if (e.Key == Key.Enter)
					this.Pick();
				else if (e.Key == Key.Escape)
					this.HideSuggestions();
			};
			ThemeManager.SetStyleKey(this.list, "SilverSuggestionBox");
			this.Content = this.list;
		}

		private IList<SuggestionEntity> dataItems;

		/// <summary>
		/// The entries to choose from; null stands for none.
		/// </summary>
		public IList<SuggestionEntity> DataItems
		{
			get { return this.dataItems; }
			set { this.dataItems = value ?? new List<SuggestionEntity>(); }
		}

		/// <summary>
		/// Called with the picked entry.
		/// </summary>
		public Action<SilverLayer, SuggestionEntity> SelectionAction { get; set; }

		/// <summary>
		/// When set, picking an entry shows that entry's actions instead: it is called with the
		/// point beside the entry (the list stays open) and the entry.
		/// </summary>
		public Action<GlobalPoint, SuggestionEntity> ShowContextMenuAction { get; set; }

		/// <summary>
		/// The text the entries are matched against instead of the text box's text (such as the
		/// last part of a typed path); null or empty uses the text box.
		/// </summary>
		public string AlternateMatch { get; set; }

		/// <summary>
		/// The number of coming text changes of the text box to pass over (each one counts it
		/// down), so text set by the owner does not open the suggestions.
		/// </summary>
		public int IgnoreTextChanged { get; set; }

		/// <summary>
		/// Called after an entry was picked.
		/// </summary>
		public Action Clicked { get; set; }

		/// <summary>
		/// When set, typing in the text box does not open the suggestions.
		/// </summary>
		public bool IgnoreTextBoxEvents { get; set; }

		public bool FilterSuggestions { get; set; }

		/// <summary>
		/// Order the entries that start with the text before those that only contain it.
		/// </summary>
		public bool HightlightPartialMatches { get; set; }

		/// <summary>
		/// Show the type and folder of each entry besides its name.
		/// </summary>
		public bool DetailedMode { get; set; }

		public int LimitResults { get; set; }

		public bool AreSuggestionsVisible
		{
			get { return this.IsShown; }
		}

		private static void OnAttachedSuggestionBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// A search box is attached through its text field.
			TextBox box = d is SilverSearchBox ? ((SilverSearchBox)d).TextBox : d as TextBox;
			if (box == null)
				return;
			SilverSuggestionBox old = e.OldValue as SilverSuggestionBox;
			if (old != null && old.textBox == box)
				old.SetAttachedSearchControl(null, false, 0);
			SilverSuggestionBox suggestions = e.NewValue as SilverSuggestionBox;
			if (suggestions != null)
				suggestions.SetAttachedSearchControl(box, true, 0);
		}

		/// <summary>
		/// Attaches the list to a text box: it opens below it (verticalOffset lower) and, when
		/// listenToText, follows what is typed.
		/// </summary>
		public void SetAttachedSearchControl(TextBox textBox, bool listenToText, double verticalOffset)
		{
			if (this.textBox != null)
			{
				this.textBox.TextChanged -= this.OnTextChanged;
				this.textBox.PreviewKeyDown -= this.OnTextBoxKeyDown;
			}
			this.textBox = textBox;
			this.verticalOffset = verticalOffset;
			if (this.textBox != null && listenToText)
			{
				this.textBox.TextChanged += this.OnTextChanged;
				this.textBox.PreviewKeyDown += this.OnTextBoxKeyDown; // before WPF's text box handles the arrows
			}
		}

		private void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			if (this.IgnoreTextChanged > 0)
			{
				this.IgnoreTextChanged--;
				return;
			}
			if (this.IgnoreTextBoxEvents)
				return;
			if (this.CountMatches() > 0)
				this.ShowSuggestions();
			else
				this.HideSuggestions();
		}

		private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Down && this.IsShown && this.list.Items.Count > 0)
			{
				this.list.SelectedIndex = 0;
				this.list.Focus();
				e.Handled = true;
			}
			else if (e.Key == Key.Escape)
			{
				this.HideSuggestions();
			}
		}

		private string Text
		{
			get { return this.textBox == null ? string.Empty : (this.textBox.Text ?? string.Empty).Trim(); }
		}

		/// <summary>
		/// The entries offered for the current text, in the order shown.
		/// </summary>
		private IEnumerable<SuggestionEntity> Matches()
		{
			string text = string.IsNullOrEmpty(this.AlternateMatch) ? this.Text : this.AlternateMatch.Trim();
			IEnumerable<SuggestionEntity> items = this.DataItems.Where(i => i != null && i.EntityName != null);
			if (this.FilterSuggestions && text.Length > 0)
				items = items.Where(i => i.EntityName.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
			if (this.HightlightPartialMatches && text.Length > 0)
				items = items.OrderBy(i => i.EntityName.StartsWith(text, StringComparison.OrdinalIgnoreCase) ? 0 : 1);
			return items.Take(this.LimitResults);
		}

		public int CountMatches()
		{
			return this.Matches().Count();
		}

		public void ShowSuggestions()
		{
			this.list.Items.Clear();
			foreach (SuggestionEntity item in this.Matches())
				this.list.Items.Add(new SuggestionListBoxItem { Content = this.DetailedMode ? string.Format("{0} ({1})", item.EntityName, item.EntityTypeName) : item.EntityName, Tag = item, ToolTip = string.IsNullOrEmpty(item.Description) ? null : item.Description });
			if (this.textBox != null)
			{
				this.list.MinWidth = this.textBox.ActualWidth;
				this.LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(this.textBox), 0, double.NaN, double.NaN, this.verticalOffset, false, false);
			}
			this.Show();
		}

		/// <summary>
		/// A box placed in a panel or template leaves it for the layer host (an element has one
		/// parent); without a text box it opens under the place it left.
		/// </summary>
		public override void Show()
		{
			Panel place = this.IsShown ? null : System.Windows.Media.VisualTreeHelper.GetParent(this) as Panel;
			if (place != null)
			{
				place.Children.Remove(this);
				if (this.textBox == null)
					this.LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(place), 0, double.NaN, double.NaN, 0, false, false);
			}
			this.Visibility = Visibility.Visible;
			base.Show();
		}

		public void HideSuggestions()
		{
			this.Close();
		}

		private void Pick()
		{
			SuggestionListBoxItem selected = this.list.SelectedItem as SuggestionListBoxItem;
			SuggestionEntity entity = selected == null ? null : selected.Tag as SuggestionEntity;
			if (entity == null)
				return;
			if (this.ShowContextMenuAction != null)
			{
				this.ShowContextMenuAction(new GlobalPoint(selected, new Point(selected.ActualWidth, 0)), entity);
				return;
			}
			bool ignore = this.IgnoreTextBoxEvents;
			this.IgnoreTextBoxEvents = true;
			if (this.textBox != null)
				this.textBox.Text = entity.EntityName;
			this.IgnoreTextBoxEvents = ignore;
			this.HideSuggestions();
			if (this.SelectionAction != null)
				this.SelectionAction(this, entity);
			if (this.Clicked != null)
				this.Clicked();
		}
	}

	/// <summary>
	/// An entry of a SilverSuggestionBox list (its Tag is the SuggestionEntity).
	/// </summary>
	public class SuggestionListBoxItem : ListBoxItem
	{
	}
}
