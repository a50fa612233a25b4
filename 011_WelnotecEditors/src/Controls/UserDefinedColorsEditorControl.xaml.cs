/*
 * Hosts the user-defined colors editor: the given view model becomes the data context for its
 * bindings, and the Add button asks the view model's Model to append a new user-defined color.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.Charting;

namespace Welnotec.Editors.Controls
{
    public partial class UserDefinedColorsEditorControl : UserControl
    {
        private readonly UserDefinedColorsViewModel viewModel;

        public UserDefinedColorsEditorControl(UserDefinedColorsViewModel viewModel)
        {
            InitializeComponent();
            this.viewModel = viewModel;
            DataContext = this.viewModel;
        }

        private void OnAddClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.viewModel.Model.AddNewUserDefinedColor();
        }
    }
}
