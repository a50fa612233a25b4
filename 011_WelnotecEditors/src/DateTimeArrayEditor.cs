/*
 * Array editor for a DateTime[] property. ReadValue copies the stored array into currentValues,
 * which every button handler edits. RefreshList rebuilds the list box from that list and stores it
 * again as a new array, so each change is saved at once. Add and Edit open a DateTimeEditor
 * wrapper in a context popup and apply its DateTimeValue when AfterEditComplete fires. Exceptions
 * in the handlers become a single critical validation issue instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;

namespace Welnotec.Editors
{
    public sealed class DateTimeArrayEditor : ArrayEditor
    {
        /// <summary>
        /// Working copy of the array. Its order matches the list rows, because RefreshList adds one
        /// item per value, so a list index is also an index into this list.
        /// </summary>
        private List<DateTime> currentValues;
        /// <summary>
        /// Held in a field so each completion handler reads the value from the wrapper that was
        /// last opened; a later Add or Edit replaces it.
        /// </summary>
        private DateTimeEditor dateTimeWrapper;

        public override void ReadValue()
        {
            DateTime[] dateTimeArray = this.GetValue<DateTime[]>();

            // A null stored array becomes an empty list, so the handlers always have a list to add
            // to.
            currentValues = new List<DateTime>();

            if (dateTimeArray != null)
                currentValues.AddRange(dateTimeArray);
        }

        protected override void OnAddClick(object sender, RoutedEventArgs e)
        {
            try
            {
                dateTimeWrapper = new DateTimeEditor();
                ReflectionContextProvider contextProvider = new ReflectionContextProvider(dateTimeWrapper);
                OnContextPopup(new KnownContextBuilder(contextProvider));
                // The new date is appended only in the AfterEditComplete handler, not when the
                // popup opens.
                contextProvider.AfterEditComplete += this.contextProvider_AfterAddComplete;
            }
            catch (Exception ex)
            {
                this.InvalidReasons = new DecisionsFramework.ValidationIssue[] { new DecisionsFramework.ValidationIssue(ex.Message, ex.ToString(), DecisionsFramework.BreakLevel.Critical) };
            }
        }

        private void contextProvider_AfterAddComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            this.currentValues.Add(dateTimeWrapper.DateTimeValue);
            this.RefreshList();
        }

        protected override void OnEditClick(object sender, RoutedEventArgs e)
        {
            if (this.list == null || this.list.SelectedIndex == -1)
                return;

            try
            {
                // RefreshList builds ListBoxItem rows whose Content is the DateTime, which this
                // handler casts back for the wrapper.
                ListBoxItem item = list.SelectedItem as ListBoxItem;
                if (item == null)
                    return;

                dateTimeWrapper = new DateTimeEditor
                {
                    DateTimeValue = (DateTime)item.Content
                };

                ReflectionContextProvider contextProvider = new ReflectionContextProvider(dateTimeWrapper);

                OnContextPopup(new KnownContextBuilder(contextProvider));
                contextProvider.AfterEditComplete += this.contextProvider_AfterEditComplete;
            }
            catch (Exception ex)
            {
                this.InvalidReasons = new DecisionsFramework.ValidationIssue[] { new DecisionsFramework.ValidationIssue(ex.Message, ex.ToString(), DecisionsFramework.BreakLevel.Critical) };
            }
        }

        private void contextProvider_AfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            // The value is replaced at the list's selected index as it stands when the edit
            // completes, so that row must still be the one that was edited.
            this.currentValues[this.list.SelectedIndex] = dateTimeWrapper.DateTimeValue;
            this.RefreshList();
        }

        protected override void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            if (this.list == null || this.list.SelectedIndex == -1)
                return;

            try
            {
                int currentIndex = this.list.SelectedIndex;
                this.currentValues.RemoveAt(this.list.SelectedIndex);
                // RefreshList clears every row, so the selection is lost before it is restored.
                this.RefreshList();

                // The previous row is selected afterwards: deleting index 2 selects index 1, and
                // deleting index 0 leaves nothing selected.
                if (currentIndex - 1 >= 0)
                    this.list.SelectedIndex = currentIndex - 1;
            }
            catch (Exception ex)
            {
                this.InvalidReasons = new DecisionsFramework.ValidationIssue[] { new DecisionsFramework.ValidationIssue(ex.Message, ex.ToString(), DecisionsFramework.BreakLevel.Critical) };
            }
        }

        protected override void OnMoveUpClick(object sender, RoutedEventArgs e)
        {
            // Row 0 cannot move up, and -1 means nothing is selected.
            if (this.list == null || this.list.SelectedIndex <= 0)
                return;

            try
            {
                int selectedIndex = this.list.SelectedIndex;
                // The two values are swapped, the rows rebuilt and the selection follows the moved
                // date, so index 3 ends up at 2.
                MoveListItemUp(selectedIndex);
                this.RefreshList();
                this.list.SelectedIndex = selectedIndex - 1;
            }
            catch (Exception ex)
            {
                this.InvalidReasons = new DecisionsFramework.ValidationIssue[] { new DecisionsFramework.ValidationIssue(ex.Message, ex.ToString(), DecisionsFramework.BreakLevel.Critical) };
            }
        }

        protected override void OnMoveDownClick(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no row is selected or the last row is selected.
            if (this.list == null || this.list.SelectedIndex == -1 || this.list.SelectedIndex == this.list.Items.Count - 1)
                return;

            try
            {
                int selectedIndex = this.list.SelectedIndex;
                MoveListItemDown(selectedIndex);
                this.RefreshList();
                this.list.SelectedIndex = selectedIndex + 1;
            }
            catch (Exception ex)
            {
                this.InvalidReasons = new DecisionsFramework.ValidationIssue[] { new DecisionsFramework.ValidationIssue(ex.Message, ex.ToString(), DecisionsFramework.BreakLevel.Critical) };
            }
        }

        protected override void RefreshList()
        {
            if (this.list == null)
                return;

            this.list.Items.Clear();

            foreach (DateTime value in this.currentValues)
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = value;
                list.Items.Add(item);
            }

            // Each rebuild writes the whole array, so the stored value follows every add, edit,
            // delete and move.
            SetValue(currentValues.ToArray());
            this.RefreshInvalidReasons();
        }

        private void MoveListItemUp(int index)
        {
            // This guard repeats the click handler's check, so an out-of-range index leaves the
            // list unchanged.
            if (index <= 0)
                return;

            DateTime tempState = currentValues[index];
            currentValues[index] = currentValues[index - 1];
            currentValues[index - 1] = tempState;
        }

        private void MoveListItemDown(int index)
        {
            // The last index has nothing below it, so it is left in place.
            if (index >= currentValues.Count - 1)
                return;

            DateTime tempState = currentValues[index];
            currentValues[index] = currentValues[index + 1];
            currentValues[index + 1] = tempState;
        }
    }
}
