/*
 * Shows or hides the grid of action checkboxes from the state of the generate-service checkbox.
 * Checked and Unchecked both go to one handler, which reads IsChecked rather than relying on which
 * event fired.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Host.Actions.UI
{
    public partial class GenerateServiceControl : UserControl
    {
        public GenerateServiceControl()
        {
            InitializeComponent();
            chkGenerateService.Checked += new RoutedEventHandler(chkGenerateService_Checked);
            chkGenerateService.Unchecked += new RoutedEventHandler(chkGenerateService_Checked);
        }
        void chkGenerateService_Checked(object sender, RoutedEventArgs e)
        {
            ActionsGrid.Visibility = System.Windows.Visibility.Visible;
            // Unchecking also clears the three action boxes, so no action stays selected while the
            // grid is hidden.
            if (chkGenerateService.IsChecked == false)
            {
                ActionsGrid.Visibility = System.Windows.Visibility.Collapsed;
                chkAddAction.IsChecked = false;
                chkDeleteAction.IsChecked = false;
                chkEditAction.IsChecked = false;
            }
        }
    }
}
