/*
 * An editable combo box made of a text box, a drop-down button and a list in a popup. Typing
 * filters Items to the entries that start with the typed text and keeps the popup open while any
 * match. The button shows the full list or closes it, and picking an entry writes it into the text
 * box. Each text change and each list pick raises ComboBoxChanged. Unless EditEnabled is set, the
 * text box is disabled on load and SelectedItem reports only values found in Items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Welnotec.Controls.General
{
    public partial class ComboBoxEdit : UserControl
    {
        private string[] items;
        private string selectedItem;
        /// <summary>
        /// Set when typed input starts and cleared after a list pick; only while it is set do text
        /// changes filter the list.
        /// </summary>
        private bool TextFromUser;
        /// <summary>
        /// Read in the Loaded handler, so it must be set before the control loads.
        /// </summary>
        public bool EditEnabled;

        public string[] Items
        {
            get { return items; }
            set { items = value; }
        }

        public event EventHandler ComboBoxChanged;

        /// <summary>
        /// With EditEnabled any text is returned; otherwise only an exact, case-sensitive match in
        /// Items. For example, with Items {"Red","Blue"}, the text "Re" gives null when not
        /// editable and "Re" when editable.
        /// </summary>
        public string SelectedItem
        {
            get
            {
                if (EditEnabled)
                {
                    return selectedItem;
                }
                if (selectedItem == null)
                    return null;
                if (Items != null)
                {
                    foreach (string N in Items)
                    {
                        if (selectedItem == N)
                        {
                            return selectedItem;
                        }
                    }
                }
                return null;
            }
            set
            {
                selectedItem = value;
                // Writing the text box raises TextChanged when the text differs, which assigns
                // SelectedItem again and raises ComboBoxChanged.
                tbCombo.Text = value;
            }
        }

        public ComboBoxEdit()
        {
            InitializeComponent();
            // Items is still null here, so the list stays empty until the button or typing fills
            // it.
            lstCombo.ItemsSource = Items;
            lstCombo.SelectionChanged += new SelectionChangedEventHandler(lstCombo_SelectionChanged);
            btnCombo.Click += new RoutedEventHandler(btnCombo_Click);
            tbCombo.TextChanged += new TextChangedEventHandler(tbCombo_TextChanged);
            tbCombo.TextInputStart += new TextCompositionEventHandler(tbCombo_TextInputStart);
            Loaded += new RoutedEventHandler(ComboBoxEdit_Loaded);
        }

        public void OnComboBoxChanged()
        {
            EventHandler OnComboBoxChangedHandler = ComboBoxChanged;
            if (OnComboBoxChangedHandler != null)
            {
                OnComboBoxChangedHandler(this, null);
            }
        }

        private void ComboBoxEdit_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.EditEnabled)
            {
                tbCombo.IsEnabled = false;
            }
            // Sized once at load to span the text box and the button; later resizes are not
            // followed.
            lstCombo.Width = tbCombo.ActualWidth + btnCombo.ActualWidth;
        }

        private void tbCombo_TextInputStart(object sender, TextCompositionEventArgs e)
        {
            TextFromUser = true;
        }

        private void tbCombo_TextChanged(object sender, TextChangedEventArgs e)
        {
            SelectedItem = ((TextBox)sender).Text;
            if (TextFromUser)
            {
                // A null Items counts as empty, and StartsWith is case-sensitive. For example,
                // with Items {"Apple","Apricot","Banana"}, typing "Ap" leaves two entries and
                // opens the popup, while "Ax" leaves none and closes it.
                IEnumerable<string> result = from n in Items ?? new string[0]
                                             where n.StartsWith(((TextBox)sender).Text)
                                             select n;
                // Clearing the source before assigning the new one forces the list to rebind.
                lstCombo.ItemsSource = "";
                lstCombo.ItemsSource = result;
                if (lstCombo.Items.Count > 0)
                {
                    PopupOpen();
                }
                else
                {
                    popCombo.IsOpen = false;
                }
            }
            OnComboBoxChanged();
        }

        private void PopupOpen()
        {
            // Takes the popup's position relative to the text box, shifted by the text box height,
            // and applies it as a render translation before opening.
            var point = popCombo.TransformToVisual(this.tbCombo).Transform(new Point(0, -tbCombo.ActualHeight));
            popCombo.RenderTransform = new TranslateTransform() { X = point.X, Y = point.Y };
            popCombo.IsOpen = true;

        }

        private void btnCombo_Click(object sender, RoutedEventArgs e)
        {
            // The button always shows all of Items, discarding any typed filter, and toggles the
            // popup.
            lstCombo.ItemsSource = "";
            lstCombo.ItemsSource = Items;
            if (!popCombo.IsOpen)
                PopupOpen();
            else
                popCombo.IsOpen = false;
        }

        private void lstCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ListBox)sender).SelectedItem != null)
            {
                SelectedItem = ((ListBox)sender).SelectedItem.ToString();
                tbCombo.Text = SelectedItem;
                SelectedItem = selectedItem;
                // Cleared so that later text changes do not filter until the user types again. The
                // text change above has already raised ComboBoxChanged, so handlers can be
                // notified twice per pick.
                TextFromUser = false;
                if (popCombo.IsOpen)
                    popCombo.IsOpen = false;
                OnComboBoxChanged();
            }
        }
    }
}
