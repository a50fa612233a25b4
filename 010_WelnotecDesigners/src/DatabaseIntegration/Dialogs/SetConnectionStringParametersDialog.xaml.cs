/*
 * A dialog that splits a connection string into name/value rows in a list box, lets the user edit
 * the values, and joins them back on request. Parsing happens once in the constructor.
 * GetConnectionString reads the same array back out of ItemsSource. The remaining handlers manage
 * keyboard movement between rows and line up the name column.
 */
using NorbeTix.UI.Controls;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Welnotec.Designers.DatabaseIntegration.Component;

namespace Welnotec.Designers.DatabaseIntegration.Dialogs
{
    public partial class SetConnectionStringParametersDialog : SilverChildWindow
    {
        public SetConnectionStringParametersDialog(string connectionString)
        {
            InitializeComponent();   
            // A null or empty string leaves ItemsSource null, and GetConnectionString then returns
            // an empty string.
            lbParameters.ItemsSource = !string.IsNullOrEmpty(connectionString) ? GetConnectionStringParameters(connectionString) : null; 
        }

        private SilverQueryParameter[] GetConnectionStringParameters(string connectionString)
        {
            // A pair is a run of characters other than '=' and ';', an '=', then another such run.
            // For "Server=db1; Database=Sales" the matches give Server/db1 and Database/Sales
            // after trimming. A pair with an empty value such as "Key=;" produces no row, and a
            // value containing '=' keeps only the part before it.
            var regex = new Regex(@"(?<key>[^=;]+)[=](?<value>[^=;]+)");
            var matches = regex.Matches(connectionString);
            return 
                matches.Cast<Match>().
                Select(match => new SilverQueryParameter()
                {
                    Name = match.Groups["key"].Value.Trim(),
                    Value = match.Groups["value"].Value.Trim()
                }).ToArray();        
        }

        public string GetConnectionString()
        {
            var parameters = lbParameters.ItemsSource as SilverQueryParameter[];
            if (parameters == null)
                return string.Empty;
            // Pairs are joined as name=value with ';' between them and none at the end, e.g.
            // "Server=db1;Database=Sales".
            return parameters.Aggregate(string.Empty, (current, t) => current + ((!string.IsNullOrEmpty(current) ? ";" : "") + string.Format("{0}={1}", t.Name, t.Value)));                    
        }

        private void OKButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true; 
        }

        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void lbParameters_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting a row moves focus into its first TextBox and selects the text, so typing
            // replaces the value; a row with no generated container is ignored.
            var item = lbParameters.ItemContainerGenerator.ContainerFromItem(lbParameters.SelectedItem) as ListBoxItem;
            if (item != null)
            {
                var textBox = item.GetVisualDescendants().OfType<TextBox>().First();
                textBox.Focus();
                textBox.SelectAll();
            }
        }

        private void lbParameters_KeyDown(object sender, KeyEventArgs e)
        {
            // Tab and Shift+Tab move the selection and wrap around. With three rows, Tab from
            // index 2 goes to 0 and Shift+Tab from 0 goes to 2. With nothing selected (index -1),
            // Tab goes to 0. Marking the event handled stops the default focus move.
            if (e.Key == Key.Tab)
            {
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    if (lbParameters.SelectedIndex > 0)
                        lbParameters.SelectedIndex--;
                    else
                        lbParameters.SelectedIndex = lbParameters.Items.Count - 1;
                }
                else
                {
                    if (lbParameters.SelectedIndex < lbParameters.Items.Count - 1)
                        lbParameters.SelectedIndex++;
                    else
                        lbParameters.SelectedIndex = 0; 
                }
                e.Handled = true;
            }
        }

        private void lbParameters_LayoutUpdated(object sender, EventArgs e)
        { 
            // First pass: the widest first TextBlock among the generated rows is found; rows
            // without a container are skipped.
            double width = 0;
            foreach (var item in lbParameters.Items)
            {
                var listItem = lbParameters.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                if (listItem != null)
                {
                    var textBlock = listItem.GetVisualDescendants().OfType<TextBlock>().First();                  
                    if (width < textBlock.ActualWidth)                    
                        width = textBlock.ActualWidth;                                        
                }
            }
            // Second pass: every generated row's TextBlock gets that width so the value boxes line
            // up in one column.
            foreach (var item in lbParameters.Items)
            {
                var listItem = lbParameters.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                if (listItem != null)
                {
                    var textBlock = listItem.GetVisualDescendants().OfType<TextBlock>().First();                     
                    textBlock.Width = width;
                }
            }
        }

        private void SilverChildWindow_KeyDown(object sender, KeyEventArgs e)
        { 
        // Enter accepts and Escape cancels from anywhere in the window, the same results the OK
        // and Cancel buttons set.
        if (e.Key == Key.Enter)
        {
            this.DialogResult = true;
            this.Close();
        }
        if (e.Key == Key.Escape)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
    }
}
