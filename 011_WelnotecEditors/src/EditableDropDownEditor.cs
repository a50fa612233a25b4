/*
 * Edits a string property with a combo box that takes listed choices or free text. Choices come
 * from the node's "values" configuration and are reloaded when it changes. A pick is written at
 * once, typed text is written on focus loss, and property reads are skipped while the editor has
 * focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities;


using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;

namespace Welnotec.Editors
{
    public sealed class EditableDropDownEditor : LabeledEditorBase
    {
        SilverComboBox combo;

        public EditableDropDownEditor()
        {
            combo = new SilverComboBox();
            combo.EnableIncrementalSearch = true;
            Content = combo;
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {

            combo.ItemsSource = provider.GetEditorConfigurationValue<String[]>(context.NodePath, "values");
            combo.SelectionChanged += OnSelectionChanged;
            combo.LostFocus += OnComboLostFocus;
            base.Initialize(provider, context);
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection gives null, which is then written as the value.
            UpdateValue((String)combo.SelectedItem);  

        }

        private void OnComboLostFocus(object sender, RoutedEventArgs e)
        {
            // Catches typed text that matches no item, since that raises no selection change.
            UpdateValue(combo.GetText());  
        }



        protected override bool ShouldReadValue()
        {
            // Keeps an outside refresh from overwriting text the user is still typing.
            return !this.IsFocused;
        }

        public override void ReadValue ()
        {

            if (IsDuringSet)
                return;

            String val = GetValue<String>();
            // Assigning only on a difference avoids a SelectionChanged that would write the same
            // value back.
            if ((combo.SelectedItem as String) != val)
                combo.SelectedItem = val;
        }


        public override void ConfigurationDataChanged()
        {
            base.ConfigurationDataChanged();

              String[] newItemsSource = context.ContextProvider.GetEditorConfigurationValue<String[]>(context.EditorContext.NodePath, "values");


              if (!ArrayUtilities.AreEqual<String>(newItemsSource, combo.ItemsSource as String[]))
              {
                  // Swapping ItemsSource can change the selection; detaching first keeps that
                  // change from being written as the value, and ReadValue then reselects the
                  // stored string.
                  combo.SelectionChanged -= OnSelectionChanged;

                  combo.ItemsSource = newItemsSource;
                  combo.SelectionChanged += OnSelectionChanged;
                  ReadValue();
              }


        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                combo.SelectionChanged -= OnSelectionChanged;
                combo.LostFocus -= OnComboLostFocus;
            }

            base.Dispose(isDisposing);
        }

        private void UpdateValue(String newValue)
        {

            String value = GetValue<String>();

            // A pick followed by focus loss with the same text therefore makes only one write.
            if (value != newValue)
            {
                SetValue(newValue);
            }

        }


    }
}
