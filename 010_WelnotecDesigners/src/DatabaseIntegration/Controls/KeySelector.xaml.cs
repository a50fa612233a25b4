/*
 * Lists parameter definitions with a tri-state select-all box and returns the chosen ones as new
 * ParameterDefinition objects. LoadFieldList wraps each definition in a SilverParameterDefinition,
 * or shows a no-items message when there are none. Selection can also be set by field name. Each
 * selection change recomputes the select-all state while its handlers are detached, so the update
 * does not feed back into the list.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using Welnotec.Designers.DatabaseIntegration.Component;

namespace Welnotec.Designers.DatabaseIntegration.Controls
{
    public partial class KeySelector : UserControl
    {
        public System.Windows.Controls.SelectionMode SelectMode { 
            get{return cklFields.SelectionMode;} 
            set {cklFields.SelectionMode = value;}
        }
        public ParameterDefinition[] SelectedFields { 
            get {
                // Builds fresh ParameterDefinition objects carrying only Name, TypeName and
                // DBTypeName, so the result is separate from the list items.
                return cklFields.SelectedItems.Cast<SilverParameterDefinition>()
                    .Select(s=>new ParameterDefinition(){Name=s.Name,TypeName=s.TypeName,DBTypeName=s.DBTypeName})
                    .ToArray();
            } 
            set
            {
                SetSelected(value.Select(p => p.Name).ToArray());
            }
        }
        /// <summary>
        /// Adds each item whose name matches and skips names with no match; earlier selections
        /// stay, and only a null array clears the selection.
        /// </summary>
        public void SetSelected(string[] fieldNames)
        {
            if (fieldNames == null)
            {
                cklFields.SelectedItems.Clear();
                return;
            }
            foreach (var s in fieldNames)
            {
                var selected = cklFields.Items.FirstOrDefault(f => (f as SilverParameterDefinition).Name == s);
                if (selected != null)
                    cklFields.SelectedItems.Add(selected);
            }
        }

        public KeySelector()
        {
            InitializeComponent();

            cklFields.SelectionChanged += FieldsSelectionChanged;
        }

        public void LoadFieldList(ParameterDefinition[] fields)
        {
            // Null and empty arrays are treated alike: the placeholder text is shown and the list
            // is hidden with no items source.
            bool IsNoItems = fields == null || fields.Length == 0;
            tbNoItems.Visibility = (IsNoItems) ?Visibility.Visible : Visibility.Collapsed;
            cklFields.Visibility = (IsNoItems) ? Visibility.Collapsed : Visibility.Visible;



            cklFields.ItemsSource = IsNoItems ? null : fields.Select(f=>new SilverParameterDefinition(f)).ToArray();
        }

        private void cbSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            if (cbSelectAll.IsChecked.HasValue && cbSelectAll.IsChecked.Value)
            {
                // Adds only items not already selected, so no item is added twice.
                foreach (var i in cklFields.Items.Where(obj => !cklFields.SelectedItems.Contains(obj)))
                    cklFields.SelectedItems.Add(i);
            }
        }

        private void cbSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            cklFields.SelectedItems.Clear();
        }

        private void FieldsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handlers are detached while IsChecked is set; otherwise setting it would run
            // select-all or clear and undo a partial selection. For example, 2 of 5 selected gives
            // null (indeterminate), 0 gives false, and 5 of 5 gives true.
            cbSelectAll.Unchecked -= cbSelectAll_Unchecked;
            cbSelectAll.Checked -= cbSelectAll_Checked;
            cbSelectAll.IsChecked = (cklFields.SelectedItems.Count == 0) ? false : (cklFields.SelectedItems.Count != cklFields.Items.Count) ? (bool?)null : true;
            cbSelectAll.Unchecked += cbSelectAll_Unchecked;
            cbSelectAll.Checked += cbSelectAll_Checked;
        }
    }
}
