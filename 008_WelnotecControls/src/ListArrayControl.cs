/*
 * A plain string list with add and remove buttons that call handlers assigned by the host; the
 * owning code reads and sets the selection by index.
 */
using NorbeTix.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Controls
{
    public partial class ListArrayControl : UserControl
    {
        public ListArrayControl()
        {
            InitializeComponent();
        }

        public RoutedEventHandler OnAddClick { get; set; }
        public RoutedEventHandler OnEditClick { get; set; }
        public RoutedEventHandler OnDeleteClick { get; set; }

        internal void SetItems(string[] items)
        {
            int saveIndex = this.list.SelectedIndex;
            // Clearing ItemsSource first makes the list rebind even when the same array is passed
            // again.
            this.list.ItemsSource = null;
            this.list.ItemsSource = items;
            // The old index is kept only if it still exists: with 4 items and index 2 selected, a
            // new 2-item array gives 2 > 2 false and -1.
            this.list.SelectedIndex = (this.list.Items.Count > saveIndex)
                ? saveIndex
                : -1;
        }

        internal int GetSelectedIndex()
        {
            return this.list.SelectedIndex;
        }

        internal void SetSelectedIndex(int index)
        {
            this.list.SelectedIndex = index;
        }

        internal int GetItemsCount()
        {
            return this.list.Items.Count;
        }

        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            this.OnAddClick(sender, e);
        }

        private void removeButton_Click(object sender, RoutedEventArgs e)
        {
            this.OnDeleteClick(sender, e);
        }
    }
}
