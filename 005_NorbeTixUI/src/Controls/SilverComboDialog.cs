/*
 * A drop-down list panel that shows its owner's items and writes the chosen item back to the
 * owner. RefreshData binds the owner's ItemsSource and DisplayMemberPath and remembers the current
 * selection. A click or Enter commits the list's selection, Backspace puts back the remembered
 * one, and Escape closes without changing anything. Each of these closes the owner through
 * IClosable and focuses it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorbeTix.UI.Controls
{
    public class SilverComboDialog : ContentControl
    {
        internal SilverComboBox Owner { get; set; }

        private Object originalSelection;

        internal ListBox listBox;

#region Template

        /// <summary>
        /// Old list box handlers are removed before the part is looked up again. Data is bound here
        /// because RefreshData may have run before the list box existed.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (listBox != null)
            {
                listBox.Loaded -= OnListBoxLoaded;
                listBox.MouseLeftButtonUp -= OnListBoxMouseLeftButtonUp;
                listBox.KeyUp -= OnListBoxKeyUp;
                listBox.KeyDown -= OnListBoxKeyDown;
            }

            listBox = GetTemplateChild("PART_ListBox") as ListBox;

            if (listBox != null)
            {
                BindData();
                listBox.Loaded += OnListBoxLoaded;
                listBox.MouseLeftButtonUp += OnListBoxMouseLeftButtonUp;
                listBox.KeyUp += OnListBoxKeyUp;
                listBox.KeyDown += OnListBoxKeyDown;
            }
        }

#endregion

#region Events

        /// <summary>
        /// Scrolls to the selected item once, then unsubscribes so later loads keep their scroll
        /// position.
        /// </summary>
        private void OnListBoxLoaded(Object sender, RoutedEventArgs e)
        {
            listBox.Loaded -= OnListBoxLoaded;
            listBox.ScrollIntoView(listBox.SelectedItem);
        }

        private void OnListBoxMouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            CommitSelection();
        }

        private void OnListBoxKeyUp(Object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CommitSelection();
            }

            // Backspace cancels and is marked handled, so the owner's own Backspace handling does
            // not run as well.
            if (e.Key == Key.Back)
            {
                CancelSelection();
                e.Handled = true;
            }
        }

        private void OnListBoxKeyDown(Object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (Owner != null)
                    ((IClosable)Owner).Close();

                Owner.Focus();
            }
        }

#endregion

#region Methods

        public void RefreshData()
        {
            if (Owner == null) return;
            BindData();
        }

        public void RefreshSelection()
        {
            if (Owner == null) return;
            if (listBox == null) return;

            // The snapshot taken here is what CancelSelection restores.
            listBox.SelectedItem = originalSelection = Owner.SelectedItem;
        }

        private void BindData()
        {
            if (listBox == null) return;

            listBox.ItemsSource = Owner.ItemsSource;
            listBox.DisplayMemberPath = Owner.DisplayMemberPath;

            RefreshSelection();
        }

        private void CommitSelection()
        {
            Owner.SelectedItem = listBox.SelectedItem;

            if (Owner != null)
                ((IClosable)Owner).Close();

            Owner.Focus();
        }

        private void CancelSelection()
        {
            Owner.SelectedItem = originalSelection;

            if (Owner != null)
                ((IClosable)Owner).Close();

            Owner.Focus();
        }

#endregion
    }
}
