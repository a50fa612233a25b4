using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Actions.Common;

namespace Welnotec.Host.Actions.UI.UserSelection
{
    /// <summary>
    /// One side of the two-list multi selection: the source side holds the choices not picked,
    /// the other side the picked ones. Items move between the sides through
    /// GetAndRemoveSelection and AddItems.
    /// </summary>
    public class SelectableItemList : ListBox, ISettableItemList
    {
        private readonly ObservableCollection<ActionSelectionItem> items = new ObservableCollection<ActionSelectionItem>();

        public SelectableItemList()
        {
            this.SelectionMode = SelectionMode.Extended;
            this.DisplayMemberPath = "DisplayText";
            this.ItemsSource = items;
        }

        public void Setup(ActionSelectionItem[] choices, string[] currentSelection, bool isSource)
        {
            items.Clear();
            string[] selection = currentSelection ?? new string[0];
            foreach (ActionSelectionItem choice in choices ?? new ActionSelectionItem[0])
            {
                bool picked = Array.IndexOf(selection, choice.Id) >= 0;
                if (picked != isSource)
                    items.Add(choice);
            }
        }

        public ActionSelectionItem[] GetAndRemoveSelection()
        {
            ActionSelectionItem[] selection = this.SelectedItems.OfType<ActionSelectionItem>().ToArray();
            foreach (ActionSelectionItem item in selection)
                items.Remove(item);
            return selection;
        }

        public void AddItems(ActionSelectionItem[] choices)
        {
            foreach (ActionSelectionItem choice in choices ?? new ActionSelectionItem[0])
                items.Add(choice);
        }

        /// <summary>The values of all items this side holds.</summary>
        public string[] GetSelectedValues()
        {
            return items.Select(item => item.Id).ToArray();
        }
    }
}
