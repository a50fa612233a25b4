/*
 * Shows one menu item as a label, or as a separator for a separator view. It keeps the label in
 * step with changes to the item's Label, and on a left button release it runs the item's action
 * and then raises Click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorbeTix.UI.Controls.Menu
{
	/// <summary>
	/// The view of one SilverMenuItem: shows its label (nothing for a separator), and on a click
	/// runs the item's action and raises Click.
	/// </summary>
	public class SilverMenuItemView : ContentControl
	{
		private readonly TextBlock label = new TextBlock();
		private SilverMenuItem item;

		public SilverMenuItemView(SilverMenuItem item, MenuItemViewType viewType)
		{
			this.ViewType = viewType;
			this.Content = viewType == MenuItemViewType.Separator ? (object)new Separator() : this.label;
			this.Item = item;
			this.MouseLeftButtonUp += this.OnMouseLeftButtonUp;
		}

		public MenuItemViewType ViewType { get; private set; }

		public SilverMenuItem Item
		{
			get { return this.item; }
			set
			{
				// The handler moves from the old item to the new one, so a replaced item no longer
				// updates this label.
				if (this.item != null)
					this.item.PropertyChanged -= this.OnItemPropertyChanged;
				this.item = value;
				if (this.item != null)
					this.item.PropertyChanged += this.OnItemPropertyChanged;
				this.label.Text = this.item == null ? null : this.item.Label;
			}
		}

		public event EventHandler<MenuItemViewEventArgs> Click;

		private void OnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Label")
				this.label.Text = this.item.Label;
		}

		private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Separators and views without an item ignore the click.
			if (this.ViewType == MenuItemViewType.Separator || this.item == null)
				return;
			// Marking the event handled stops it from going on to the elements above.
			e.Handled = true;
			if (this.item.ItemAction != null)
				this.item.ItemAction(this.item);
			if (this.Click != null)
				this.Click(this, new MenuItemViewEventArgs(this));
		}
	}
}
