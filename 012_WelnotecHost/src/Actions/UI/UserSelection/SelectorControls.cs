/*
 * Provides four interchangeable selection controls behind ISelectionControl: a dropdown, a list
 * box, a radio-button list and an incremental-search combo box. Each is filled through SetupDialog
 * with ActionSelectionItem choices and a current selection, and each reports the chosen value
 * through SelectedValue. Callers register a callback through SelectedValueChangedHandler; it fires
 * only when a selection change adds an item, so clearing a selection raises nothing. The first
 * three controls hold ActionSelectionItem objects and return their Id, while the combo box holds
 * display strings and returns its text.
 */
using DecisionsFramework.ServiceLayer.Actions.Common;
using Welnotec.Controls.Editors;
using System;
using System.Linq;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using DecisionsFramework.Utilities;
using NorbeTix.UI.Themes;

namespace Welnotec.Host.Actions.UI.UserSelection
{
    public class DropdownSelector : ComboBox, ISelectionControl
    {
        /// <summary>
        /// Null until a caller assigns it through the interface; until then selection changes are
        /// ignored.
        /// </summary>
        private Action selectionHandler;

        public DropdownSelector()
        {
            this.SetValue(ThemeManager.StyleKeyProperty, "ComboBox");
            this.SelectionChanged += DropdownSelector_SelectionChanged;
        }

        private void DropdownSelector_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only changes that add an item count; removing the selection alone raises no
            // callback.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                if(selectionHandler != null)
                    selectionHandler();
            }
        }

        /// <summary>
        /// Should run before reading SelectedValue, since the list shows DisplayText but the value
        /// returned is the item's Id.
        /// </summary>
        public void SetupDialog(ActionSelectionItem[] choices, string currentSelection)
        {
            this.DisplayMemberPath = "DisplayText";
            this.ItemsSource = choices;
            // The helper picks the starting item from currentSelection; how it matches is decided
            // inside ActionSelectionItemHelper.
            ActionSelectionItemHelper.SetSelectedItem(this, currentSelection);
        }

        string ISelectionControl.SelectedValue
        {
            // Throws when nothing is selected, because the null cast result is dereferenced.
            get { return (this.SelectedItem as ActionSelectionItem).Id; }
        }

        /// <summary>
        /// Implemented explicitly, so the callback is reachable only through an ISelectionControl
        /// reference.
        /// </summary>
        Action ISelectionControl.SelectedValueChangedHandler
        {
            get { return selectionHandler; }
            set { selectionHandler = value; }
        }
    }

    public class ListBoxSelector : ListBox, ISelectionControl
    {
        private Action selectionHandler;

        public ListBoxSelector()
        {
            // Size defaults are set before the theme style is applied.
            ActionSizeHelper.SetDefaultListSize(this);
            this.SetValue(ThemeManager.StyleKeyProperty, "ListBox");
            this.SelectionChanged += ListBoxSelector_SelectionChanged;
        }

        private void ListBoxSelector_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Same rule as the dropdown: the callback fires only when an item is added.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                if (selectionHandler != null)
                    selectionHandler();
            }
        }

        public void SetupDialog(ActionSelectionItem[] choices, string currentSelection)
        {
            this.DisplayMemberPath = "DisplayText";
            this.ItemsSource = choices;
            ActionSelectionItemHelper.SetSelectedItem(this, currentSelection);
        }

        string ISelectionControl.SelectedValue
        {
            // Like the dropdown, this throws when no item is selected.
            get { return (this.SelectedItem as ActionSelectionItem).Id; }
        }

        Action ISelectionControl.SelectedValueChangedHandler
        {
            get { return selectionHandler; }
            set { selectionHandler = value; }
        }
    }

    public class RadioButtonSelector : RadioButtonList, ISelectionControl
    {
        private Action selectionHandler;

        public RadioButtonSelector()
        {
            // Unlike the other two list controls, no theme style key is set here.
            ActionSizeHelper.SetDefaultListSize(this);
            this.SelectionChanged += RadioButtonSelector_SelectionChanged;
        }

        private void RadioButtonSelector_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                if (selectionHandler != null)
                    selectionHandler();
            }
        }

        public void SetupDialog(ActionSelectionItem[] choices, string currentSelection)
        {
            this.DisplayMemberPath = "DisplayText";
            this.ItemsSource = choices;
            // The same helper as the other list controls chooses the starting item.
            ActionSelectionItemHelper.SetSelectedItem(this, currentSelection);
        }

        string ISelectionControl.SelectedValue
        {
            // Throws when no radio button is selected.
            get { return (this.SelectedItem as ActionSelectionItem).Id; }
        }

        Action ISelectionControl.SelectedValueChangedHandler
        {
            get { return selectionHandler; }
            set { selectionHandler = value; }
        }
    }

    public class AutoCompleteSelector : SilverComboBox, ISelectionControl
    {
        private Action selectionHandler;

        public AutoCompleteSelector()
        {
            // Turns on incremental search so typed text narrows the list.
            EnableIncrementalSearch = true;
            this.SelectionChanged += DropdownSelector_SelectionChanged;
        }

        private void DropdownSelector_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                if (selectionHandler != null)
                    selectionHandler();
            }
        }

        public void SetupDialog(ActionSelectionItem[] choices, string currentSelection)
        {
            // The items are display strings, not ActionSelectionItem objects, so the Id is lost
            // once the list is filled.
            ItemsSource = choices.Select(s => s.DisplayText).ToArray();

            // Matches on either Id or DisplayText; with two matches the first in choices order
            // wins, and with none the selection is left unset.
            var selected = choices.Where(a => a.Id == currentSelection || a.DisplayText == currentSelection);
            if (selected.Any())
            {
                this.SelectedItem = selected.FirstOrDefault().DisplayText;
            }
        }

        string ISelectionControl.SelectedValue
        {
            get
            {
                // Returns the control's text rather than an Id, so the value is whatever GetText
                // yields, such as a display name.
                return GetText();
            }
        }

        Action ISelectionControl.SelectedValueChangedHandler
        {
            get { return selectionHandler; }
            set { selectionHandler = value; }
        }
    }

}
