using System;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;

namespace Welnotec.Editors
{
    /// <summary>
    /// List editor for array properties: shows one row per item and edits the array in place in
    /// the context through Add, Edit, Delete, Up and Down. Subclasses that keep the array
    /// themselves override the click handlers and RefreshList.
    /// </summary>
    public class ArrayEditor : EditorBase
    {
        protected ListBox list;
        private Button addButton;
        private Button editButton;
        private Button deleteButton;
        private Button moveUpButton;
        private Button moveDownButton;

        public ArrayEditor()
        {
            ControlTemplate template = EditorsResources.ArrayEditorTemplate;
            if (template != null)
                this.Template = template;
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
        }

        public override PropertyEditorLabelPlacement LabelPlacement
        {
            get { return PropertyEditorLabelPlacement.Top; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            list = GetTemplateChild("List") as ListBox;
            addButton = Hook("AddButton", OnAddClick);
            editButton = Hook("EditButton", OnEditClick);
            deleteButton = Hook("DeleteButton", OnDeleteClick);
            moveUpButton = Hook("MoveUpButton", OnMoveUpClick);
            moveDownButton = Hook("MoveDownButton", OnMoveDownClick);
            if (list != null)
                list.SelectionChanged += (s, e) => UpdateButtons();
            // The template may arrive after the first read, so the rows are filled now.
            if (this.context != null)
                RefreshList();
            UpdateButtons();
        }

        private Button Hook(string name, RoutedEventHandler handler)
        {
            Button button = GetTemplateChild(name) as Button;
            if (button != null)
                button.Click += handler;
            return button;
        }

        /// <summary>
        /// Edit and Delete need a selected row; Up is off on the first row, Down on the last.
        /// </summary>
        private void UpdateButtons()
        {
            int index = list == null ? -1 : list.SelectedIndex;
            int count = list == null ? 0 : list.Items.Count;
            if (editButton != null) editButton.IsEnabled = index >= 0;
            if (deleteButton != null) deleteButton.IsEnabled = index >= 0;
            if (moveUpButton != null) moveUpButton.IsEnabled = index > 0;
            if (moveDownButton != null) moveDownButton.IsEnabled = index >= 0 && index < count - 1;
        }

        public override void ReadValue()
        {
            RefreshList();
        }

        /// <summary>
        /// Fills the rows with the item labels of the list node the context holds for the property.
        /// </summary>
        protected virtual void RefreshList()
        {
            if (list == null || this.context == null)
                return;
            int selected = list.SelectedIndex;
            list.Items.Clear();
            ContextListPropertyNode node = this.context.EditorContext.PropertyNode as ContextListPropertyNode;
            if (node != null && node.ItemLabels != null)
            {
                foreach (string label in node.ItemLabels)
                    list.Items.Add(new ListBoxItem() { Content = label });
            }
            list.SelectedIndex = selected < list.Items.Count ? selected : -1;
            UpdateButtons();
        }

        /// <summary>
        /// Adds an item of the list's own type in the context and opens it for editing.
        /// </summary>
        protected virtual void OnAddClick(object sender, RoutedEventArgs e)
        {
            Run(() => OnContextPopup(new NewItemContextBuilder(this.context.ContextProvider, this.context.PropertyPath, null)));
        }

        protected virtual void OnEditClick(object sender, RoutedEventArgs e)
        {
            int index = SelectedArrayIndex;
            if (index == -1)
                return;
            Run(() => OnContextPopup(new SubContextBuilder(this.context.ContextProvider, this.context.PropertyPath, index)));
        }

        protected virtual void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            int index = SelectedArrayIndex;
            if (index == -1)
                return;
            Run(() => this.context.ContextProvider.RemoveValue(this.context.PropertyPath, index));
        }

        protected virtual void OnMoveUpClick(object sender, RoutedEventArgs e)
        {
            int index = SelectedArrayIndex;
            if (index <= 0)
                return;
            Run(() => this.context.ContextProvider.MoveValueUp(this.context.PropertyPath, index));
        }

        protected virtual void OnMoveDownClick(object sender, RoutedEventArgs e)
        {
            int index = SelectedArrayIndex;
            if (index == -1 || index == ItemCount - 1)
                return;
            Run(() => this.context.ContextProvider.MoveValueDown(this.context.PropertyPath, index));
        }

        /// <summary>
        /// Array position of the selected item, or -1 when none is selected.
        /// </summary>
        protected virtual int SelectedArrayIndex
        {
            get { return list == null ? -1 : list.SelectedIndex; }
        }

        protected virtual int ItemCount
        {
            get { return list == null ? 0 : list.Items.Count; }
        }

        /// <summary>
        /// A closed item popup may have changed the list, so the rows are read again.
        /// </summary>
        public override void ContextPopupClosed(bool confirmed, IContextProvider context)
        {
            base.ContextPopupClosed(confirmed, context);
            RefreshList();
        }

        private void Run(Action action)
        {
            if (this.context == null)
                return;
            try
            {
                action();
            }
            catch (Exception ex)
            {
                this.InvalidReasons = new ValidationIssue[] { new ValidationIssue(ex.Message, ex.ToString(), BreakLevel.Fatal) };
            }
        }
    }
}
