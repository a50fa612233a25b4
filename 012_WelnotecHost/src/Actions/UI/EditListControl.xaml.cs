/*
 * A list editor for strings: itemsSource holds the values, the list box shows them, and add, edit
 * and remove buttons change the list through input and confirmation dialogs before refreshing the
 * display. Items copies values in and out as arrays, so callers never hold the internal list.
 */
using System.Windows.Controls;
using System.Collections.Generic;
using NorbeTix.UI.Dialogs;
using System.Windows;
using DecisionsFramework.ServiceLayer.Actions.Common;



namespace Welnotec.Host.Actions.UI
{
	public partial class EditListControl : UserControl
	{
        List<string> itemsSource = new List<string>();
		public EditListControl()
		{
			InitializeComponent();
		}
		public string[] Items 
		{ 
			get
			{
				return itemsSource.ToArray();
			}
			set
			{
				this.itemsSource.Clear();
				// A null array empties the list.
				if (value != null)
                    this.itemsSource.AddRange(value);
				RefreshList();
			}
		}

		private void bnAdd_Click(object sender, RoutedEventArgs e)
		{
			var inputFrame = new StringEditDialog();
			inputFrame.SetupDialog("Add item to collection", "Please enter item:", "", GetTextType.Default);
			inputFrame.Closed += (a, b) =>
				{
					if( inputFrame.DialogResult == true)
					{
						itemsSource.Add(inputFrame.GetAnswer());
						RefreshList();
					}
				};	
			inputFrame.Show();
		}
		void RefreshList()
		{
			// hack to update the lists
			listItems.ItemsSource = null;
			// Assigning the same list instance again would not change the property, so it is
			// cleared first to make the list box re-read the items.
			listItems.ItemsSource = itemsSource;
		}
		private void bnEdit_Click(object sender, RoutedEventArgs e)
		{
            var inputFrame = new StringEditDialog();
            string oldValue = listItems.SelectedItem as string;
			inputFrame.SetupDialog("Edit item in collection", "Please enter item:", oldValue, GetTextType.Default);
			inputFrame.Closed += (a, b) =>
			{
				if (inputFrame.DialogResult == true)
				{
                    // The first entry equal to the old text is replaced in place, keeping its
                    // position; if none is found, for instance when nothing was selected, the
                    // answer is dropped.
                    int itemIdex = itemsSource.IndexOf(oldValue);
                    if (itemIdex < 0)
                        return;
					itemsSource.RemoveAt(itemIdex);
					itemsSource.Insert(itemIdex, inputFrame.GetAnswer());
					RefreshList();
				}
			};
			inputFrame.Show();
		}
		private void bnRemove_Click(object sender, RoutedEventArgs e)
		{

			MessageDialog.Question("Remove from collection.",  string.Format("Do you want to remove {0} from collection?", listItems.SelectedItem), MessageDialogButton.OKCancel,  (dialog, args) =>
				{
					if (args.MessageDialogResult == MessageDialogButton.OK)
					{
						// Only the first entry equal to the selected text is removed when
						// duplicates exist.
						itemsSource.Remove(listItems.SelectedItem  as string);
						RefreshList();
					}
				}, false);

		}
	}
}
