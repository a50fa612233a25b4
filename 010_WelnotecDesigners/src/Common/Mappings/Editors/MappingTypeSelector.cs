/*
 * A property grid editor that picks a mapping type from a combo box and offers add and remove
 * buttons for array mappings. The choices come from the "values" configuration of the edited node.
 * A selection that differs from the stored value is written back with SetValue. The buttons also
 * write through SetValue, but with command strings built from the selection. ReadValue keeps the
 * combo box and the add button in step with the stored value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities.Data;

namespace Welnotec.Designers.Common.Mappings.Editors
{
    public sealed class MappingTypeSelector : EditorBase
    {
        #region ctor and private variables
        private SilverComboBox selector;
        private Button btnAddArrayItem;
        private Button btnRemoveArrayItem;

        public MappingTypeSelector()
        {
            this.selector = new SilverComboBox()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(2),
            };
            // Both buttons start collapsed. ReadValue shows the add button and Initialize shows
            // the remove button, according to the value and the configuration.
            this.btnAddArrayItem = new Button()
            {
                Content = "+",
                Visibility = Visibility.Collapsed,
            };
            this.btnAddArrayItem.Click += new RoutedEventHandler(OnAddArrayItemButtonClick);
            this.btnRemoveArrayItem = new Button()
            {
                Content = "-",
                Visibility = Visibility.Collapsed,
            };
            this.btnRemoveArrayItem.Click += new RoutedEventHandler(OnRemoveArrayItemButtonClick);
            // Configure the grid
            Grid grid = new Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center,
            };
            // The combo box takes the remaining width, and the auto columns shrink to nothing
            // while their buttons are collapsed.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }); // ComboBox
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) }); // Add Array Item
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) }); // Remove Array Item
            Grid.SetColumn(this.selector, 0);
            Grid.SetColumn(this.btnAddArrayItem, 1);
            Grid.SetColumn(this.btnRemoveArrayItem, 2);
            grid.Children.Add(this.selector);
            grid.Children.Add(this.btnAddArrayItem);
            grid.Children.Add(this.btnRemoveArrayItem);
            // Configure the editor
            this.Content = grid;
            this.HorizontalAlignment = this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
        }
        #endregion

        #region Event Handlers
        private void OnRemoveArrayItemButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Writes the fixed command string "+remove" as the value instead of a type name
                // from the list.
                this.SetValue("+remove");
            }
            catch (Exception ex)
            {
                // Any error from SetValue is shown in a popup instead of escaping the click
                // handler.
                SilverErrorPopup.ShowException("Array Operations", "Error occured while removing item from array.", ex);
            }
        }

        private void OnAddArrayItemButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The command joins the selection and a suffix: with "Build Array" selected, the
                // value written is "Build Array+add".
                this.SetValue(this.selector.SelectedItem + "+add");
            }
            catch (Exception ex)
            {
                SilverErrorPopup.ShowException("Array Operations", "Error occured while adding item to array.", ex);
            }
        }
        #endregion

        public override PropertyEditorLabelPlacement LabelPlacement
        {
            get { return PropertyEditorLabelPlacement.Column; }
        }

        public override void Initialize(DecisionsFramework.Design.Properties.IContextProvider provider, PropertyNodeInformation context)
        {
            // Initialize the combobox
            this.selector.ItemsSource = provider.GetEditorConfigurationValue<string[]>(context.NodePath, "values").ToArray();
            this.selector.SelectionChanged += new SelectionChangedEventHandler(OnSelectionChanged);
            // Initialize the editor
            base.Initialize(provider, context);
            // Configure the button visibilities
            bool isMappingItem = this.context.GetConfigurationData<bool>("array.IsItem");
            // The remove button appears only for nodes whose configuration marks them as an array
            // item. It is set once here, not in ReadValue.
            this.btnRemoveArrayItem.Visibility = isMappingItem ? Visibility.Visible : Visibility.Collapsed;
        }

        public override void ReadValue()
        {
            // Skips reading while this editor is itself writing a value, so a set in progress is
            // not echoed back into the combo box.
            if (this.IsDuringSet)
            {
                return;
            }

            string value = this.GetValue<string>();
            // Assigning SelectedItem raises SelectionChanged. OnSelectionChanged then finds the
            // value unchanged and writes nothing, so the two do not loop.
            if (this.selector.SelectedItem as string != value)
            {
                this.selector.SelectedItem = value;
            }
            // Only "Build Array" and "Join Arrays" show the add button; any other value, including
            // null, hides it.
            this.btnAddArrayItem.Visibility = (value == "Build Array" || value == "Join Arrays") ? Visibility.Visible : Visibility.Collapsed;            
        }
        private void OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            string current = this.GetValue<string>();
            string next = (string)this.selector.SelectedItem; // String type selector
            // Writing only on a real change keeps selections made by ReadValue from being stored
            // again.
            if (current != next)
            {
                this.SetValue(next);
            }
        }
    }
}
