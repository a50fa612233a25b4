/*
 * Lets the user reorder key/value items in lstItems. Assigning ReorderItemData copies the array
 * into an ObservableCollection bound to the list, with Value as the display text. Reading it
 * returns the current order as a new array, so ReorderItemData must be assigned before it is read.
 * The up and down buttons swap the selected item with its neighbour and keep it selected.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Services.ServiceCatalog;

namespace Welnotec.Host.Actions.UI
{    
    public partial class ReorderItemControl : UserControl
    {        
        private ObservableCollection<ReorderItemKeyValuePair> itemKeyValuePair;
        public ReorderItemKeyValuePair[] ReorderItemData
        {
            get
            {
                return this.itemKeyValuePair.ToArray();
            }
            set
            {
                ReorderList(value);
            }
        }
        private void ReorderList(ReorderItemKeyValuePair[] reorderItemData)
        {
            this.itemKeyValuePair = new ObservableCollection<ReorderItemKeyValuePair>(reorderItemData);
            this.lstItems.ItemsSource =this.itemKeyValuePair;        
            this.lstItems.DisplayMemberPath = "Value";
        }
        public ReorderItemControl()
        {            
            InitializeComponent();
        }        
        private void btnMoveUp_Click(object sender, RoutedEventArgs e)
        {
            // Skips when nothing is selected (-1) or when the first item is selected, since it has
            // nothing above it.
            if (this.lstItems != null && this.lstItems.SelectedIndex != -1 && this.lstItems.SelectedIndex != 0)
            {
                int selectedIndex = this.lstItems.SelectedIndex;
                this.MoveSelectedItemUp(selectedIndex);
            }                    
        }

        public void MoveSelectedItemUp(int index)
        {
            if (index > 0)
            {
                // With [A, B, C] and index 2, C and B trade places to give [A, C, B], and
                // selection follows C to index 1; index 0 is ignored.
                ReorderItemKeyValuePair item = this.itemKeyValuePair[index];
                this.itemKeyValuePair[index] = this.itemKeyValuePair[index - 1];
                this.itemKeyValuePair[--index] = item;
                this.lstItems.SelectedIndex = index;                
            }
        }

        private void btnMoveDown_Click(object sender, RoutedEventArgs e)
        {
            if (this.lstItems != null && this.lstItems.SelectedIndex != -1 && this.lstItems.SelectedIndex != this.lstItems.Items.Count - 1)
            {
                int selectedIndex = this.lstItems.SelectedIndex;
                this.MoveSelectedItemDown(selectedIndex);
            }
        }

        public void MoveSelectedItemDown(int index)
        {
            // The last index is ignored, so [A, B, C] with index 2 stays unchanged.
            if (index < this.itemKeyValuePair.Count - 1)
            {
                ReorderItemKeyValuePair item = this.itemKeyValuePair[index];
                this.itemKeyValuePair[index] = this.itemKeyValuePair[index + 1];
                this.itemKeyValuePair[++index] = item;
                this.lstItems.SelectedIndex = index;                
            }
        }
    }
}
