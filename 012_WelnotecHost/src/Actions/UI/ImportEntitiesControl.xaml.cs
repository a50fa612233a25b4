/*
 * Shows three import choices in a list and exposes an ImportEntitiesModel through the control's
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Host.Actions.UI
{
    public partial class ImportEntitiesControl : UserControl
    {
        ImportEntitiesModel model;
        public ImportEntitiesModel Model
        {
            // The getter reads DataContext rather than the field, so a data context set elsewhere
            // is what callers see. It returns null when the context is not an ImportEntitiesModel.
            get
            {
                return DataContext as ImportEntitiesModel;
            }
            set
            {
                // The setter compares the value with the field and reassigns DataContext only when
                // it changes.
                if (model != value)
                {
                    model = value;
                    DataContext = model;
                }
            }
        }

        public ImportEntitiesControl()
        {
            InitializeComponent();
            rblImportOptions.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
            rblImportOptions.BorderThickness = new Thickness(0);
            rblImportOptions.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
            rblImportOptions.Padding = new Thickness(10);
            rblImportOptions.ItemsSource = new[]{
                "Import any with Parent Folder Missing here",
                "Import any with Parent Folder Missing as Root Folder",
                "Import all here (No Folder Hierarchy will be created)"
            };
            // Strings compare by value, so this selects the first option as the default.
            rblImportOptions.SelectedItem = "Import any with Parent Folder Missing here";
        }
    }
}
