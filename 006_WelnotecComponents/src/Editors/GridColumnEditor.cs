/*
 * Edits an array of GridColumn objects through a list with add, edit, delete and move buttons from
 * the LinkArrayEditor base. ReadValue copies the bound array into the currentValues list. Each
 * change is made on that list and then written back as a new array by the overridden RefreshList,
 * so the list is the working copy between reads. Add and edit open a property popup over the
 * single columnWrapper field, and the list changes only when that popup's completion event reports
 * OK. The labels shown in the list are the columns' Title values.
 */
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report;
using Welnotec.Editors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Components.Editors
{
    public class GridColumnEditor : LinkArrayEditor
    {
        /// <summary>
        /// Working copy of the edited columns. It is null until ReadValue runs; the handlers index
        /// into it, and GetPropertyItemLabels returns an empty array while it is still null.
        /// </summary>
        private List<GridColumn> currentValues;
        /// <summary>
        /// Column currently open in the property popup, shared between a click handler and its
        /// completion handler. For an edit this is the same object stored in currentValues, so the
        /// popup changes the stored column in place.
        /// </summary>
        private GridColumn columnWrapper;

        public GridColumnEditor()
        {
        }

        public override void ReadValue()
        {
            // A null bound value is treated as an empty array, so the editor starts with zero
            // columns.
            var items = GetValue<GridColumn[]>();
            currentValues = new List<GridColumn>(items ?? new GridColumn[0]);
            // Calls the base RefreshList directly, so reading redraws the list without writing the
            // value back through SetValue.
            base.RefreshList();
        }

        protected override void OnAddClick(object sender, RoutedEventArgs e)
        {
            // New columns start groupable, unsorted, visible, 100 wide and in field edit mode.
            // Their field names and types come from the "fields" and "types" configuration data,
            // and each falls back to an empty array.
            columnWrapper = new GridColumn();
            columnWrapper.CanGroup = true;
            columnWrapper.CanSort = false;
            columnWrapper.OrderBy = SortOrder.None;
            columnWrapper.IsVisible = true;
            columnWrapper.Width = 100;
            columnWrapper.InFieldEditMode = true;
            var fields = context.GetConfigurationData<string[]>("fields") ?? new string[0];
            columnWrapper.Fields = fields;
            var types = context.GetConfigurationData<string[]>("types") ?? new string[0];
            columnWrapper.FieldTypes = types;
            try
            {
                var propContextProvider = new DecisionsFramework.Design.Properties.ReflectionContextProvider(columnWrapper);
                this.OnContextPopup(new NorbeTix.UI.Controls.PropertyGrid.KnownContextBuilder(propContextProvider));

                // The column is added only when the popup completes with OK, so cancelling leaves
                // the list unchanged.
                propContextProvider.AfterEditComplete += contextProvider_AfterAddComplete;
            }
            catch (Exception ex)
            {
                // Any failure while building or showing the popup becomes one fatal validation
                // issue holding the message and the full exception text. It replaces any earlier
                // issues.
                this.InvalidReasons = new ValidationIssue[] { new ValidationIssue(ex.Message, ex.ToString(), BreakLevel.Fatal) };
            }
        }

        private void contextProvider_AfterAddComplete(DecisionsFramework.Design.Properties.IContextProvider sender, DecisionsFramework.Design.Properties.ContextProviderEditCompleteEventArgs args)
        {
            if (args.Result == DecisionsFramework.Design.Properties.EditCompleteType.OK)
            {
                currentValues.Add(columnWrapper);
                this.RefreshList();
            }
        }

        protected override void OnEditClick(object sender, RoutedEventArgs e)
        {
            // -1 means no item is selected.
            var index = GetSelectedItemArrayIndex();
            if (index == -1)
                return;

            try
            {
                var column = currentValues[index];
                if (column == null)
                    return;

                this.columnWrapper = column;
                // Marks the column as an existing one being edited rather than a newly added one.
                this.columnWrapper.InFieldEditMode = false;


                var propContextProvider = new DecisionsFramework.Design.Properties.ReflectionContextProvider(columnWrapper);
                this.OnContextPopup(new NorbeTix.UI.Controls.PropertyGrid.KnownContextBuilder(propContextProvider));

                propContextProvider.AfterEditComplete += contextProvider_AfterEditComplete;
            }
            catch (Exception ex)
            {
                this.InvalidReasons = new ValidationIssue[] { new ValidationIssue(ex.Message, ex.ToString(), BreakLevel.Fatal) };
            }
        }

        private void contextProvider_AfterEditComplete(DecisionsFramework.Design.Properties.IContextProvider sender, DecisionsFramework.Design.Properties.ContextProviderEditCompleteEventArgs args)
        {
            if (args.Result == DecisionsFramework.Design.Properties.EditCompleteType.OK)
            {
                // Stores the wrapper at whatever index is selected when the popup closes. The
                // refresh then writes the new array to the bound value.
                currentValues[GetSelectedItemArrayIndex()] = this.columnWrapper;
                this.RefreshList();
            }
        }

        protected override void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            var index = GetSelectedItemArrayIndex();
            if (index == -1)
                return;

            try
            {
                currentValues.RemoveAt(index);
                this.RefreshList();

                // Selects the previous item: deleting index 3 selects index 2. Deleting index 0
                // selects nothing here.
                if (index > 0)
                    SelectItemByArrayIndex(index - 1);
            }
            catch (Exception ex)
            {
                this.InvalidReasons = new ValidationIssue[] { new ValidationIssue(ex.Message, ex.ToString(), BreakLevel.Fatal) };
            }
        }

        protected override void OnMoveUpClick(object sender, RoutedEventArgs e)
        {
            var index = GetSelectedItemArrayIndex();
            // Only the top item is rejected here. With no selection (-1), MoveListItemUp swaps
            // nothing and no item is reselected, so only the list is refreshed.
            if (index == 0)
                return;

            try
            {
                MoveListItemUp(index);
                this.RefreshList();

                if (index > 0)
                    SelectItemByArrayIndex(index - 1);
            }
            catch (Exception ex)
            {
                this.InvalidReasons = new ValidationIssue[] { new ValidationIssue(ex.Message, ex.ToString(), BreakLevel.Fatal) };
            }
        }

        protected override void OnMoveDownClick(object sender, RoutedEventArgs e)
        {
            var index = GetSelectedItemArrayIndex();
            if (index == -1)
                return;

            try
            {
                MoveListItemDown(index);
                this.RefreshList();

                // Selection follows the moved item: moving index 1 of 3 selects index 2. For the
                // last item the swap is skipped and no item is reselected.
                if (index + 1 < GetItemsCount())
                    SelectItemByArrayIndex(index + 1);
            }
            catch (Exception ex)
            {
                this.InvalidReasons = new ValidationIssue[] { new ValidationIssue(ex.Message, ex.ToString(), BreakLevel.Fatal) };
            }
        }

        protected override string[] GetPropertyItemLabels()
        {
            if (currentValues == null)
                return new string[0];

            return currentValues.Select<GridColumn, string>((c) => c.Title).ToArray();
        }

        protected override void RefreshList()
        {
            // Redraws the list, then writes a fresh array copy of currentValues as the bound
            // value, so adds, OK edits, deletes and moves are saved immediately.
            base.RefreshList();

            SetValue(currentValues.ToArray());
        }

        private void MoveListItemUp(int index)
        {
            // Swaps with the previous item. Index 0 or below does nothing.
            if (index > 0)
            {
                GridColumn temp = currentValues[index];
                currentValues[index] = currentValues[index - 1];
                currentValues[index - 1] = temp;
            }
        }

        private void MoveListItemDown(int index)
        {
            // Swaps with the next item. The last index does nothing.
            if (index < currentValues.Count - 1)
            {
                GridColumn temp = currentValues[index];
                currentValues[index] = currentValues[index + 1];
                currentValues[index + 1] = temp;
            }
        }
    }
}
