/*
 * Lets the user choose how to save a report: override it, save it in the shared folder, or save a
 * personal copy, and enter a name. Assigning ReportViewContext fills in the name, enables options
 * according to the context's edit permission and picks a default option. UpdateSaveReportMode then
 * derives SaveReportMode from the checked option and enables or disables the OK button. Every
 * later change to the override or shared option reruns that derivation, so SaveReportMode and
 * ReportName hold the user's choice when the dialog closes.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Report.Service.Comunication;

namespace Welnotec.Components.Page.ReportViewer
{
    public partial class SaveReportDialog : SilverChildWindow
    {
        #region Private fields
        private ReportViewContext reportViewContext;
        #endregion

        #region Constructors
        public SaveReportDialog()
        {
            InitializeComponent();

            base.DefaultWindowSize = new Size(250, 170);

            // The override and shared options are watched; leaving either for another option raises
            // Unchecked, so every mode change reaches UpdateSaveReportMode.
            OverrideOption.Checked += (sender, args) =>
            {
                UpdateSaveReportMode();
            };

            OverrideOption.Unchecked += (sender, args) =>
            {
                UpdateSaveReportMode();
            };

            SaveAsSharedOption.Checked += (sender, args) =>
            {
                UpdateSaveReportMode();
            };

            SaveAsSharedOption.Unchecked += (sender, args) =>
            {
                UpdateSaveReportMode();
            };
        }
        #endregion

        #region Public properties
        public ReportViewContext ReportViewContext
        {
            get { return reportViewContext; }
            set
            {
                // Setting the context rebuilds the whole dialog state and overwrites any name the
                // user typed with the context's report name.
                reportViewContext = value;

                UpdateUI();
            }
        }
        #endregion

        #region Public properties
        public SaveReportMode SaveReportMode { get; set; }

        public string ReportName
        {
            get { return SaveAsTextBox.Text; }
        }
        #endregion

        #region Private methods
        private void UpdateUI()
        {
            if (ReportViewContext == null)
            {
                OverrideOption.IsEnabled = false;
                SaveAsSharedOption.IsEnabled = false;
                SaveAsMyCopyOption.IsEnabled = false;
                SaveAsTextBox.IsEnabled = false;
                OKButton.IsEnabled = false;
            }
            else
            {
                // Without edit permission, both override and shared saving are disabled, which
                // leaves only the personal copy.
                OverrideOption.IsEnabled = ReportViewContext.CanEditReport;
                SaveAsSharedOption.IsEnabled = ReportViewContext.CanEditReport;
                SaveAsMyCopyOption.IsEnabled = true;
                // Reads the override option's state before the default below is applied;
                // UpdateSaveReportMode at the end recomputes it.
                SaveAsTextBox.IsEnabled = OverrideOption.IsChecked == false;
                SaveAsTextBox.Text = ReportViewContext.ReportName;
                OKButton.IsEnabled = true;

                // SaveAsMyCopyOption was enabled just above, so when override is unavailable the
                // personal copy is always checked. Checking an option raises its Checked event,
                // which already runs UpdateSaveReportMode once before the explicit call below.
                if (OverrideOption.IsEnabled)
                    OverrideOption.IsChecked = true;
                else if (SaveAsMyCopyOption.IsEnabled)
                    SaveAsMyCopyOption.IsChecked = true;
            }

            UpdateSaveReportMode();
        }

        private void UpdateSaveReportMode()
        {
            // A null IsChecked compares unequal to false, so an indeterminate override option also
            // disables the name box.
            SaveAsTextBox.IsEnabled = OverrideOption.IsChecked == false;

            // Override takes precedence over shared, and anything else, including no option
            // checked, counts as SaveAsMyCopy.
            if (OverrideOption.IsChecked ?? false)
                this.SaveReportMode = SaveReportMode.OverrideCurrentReport;
            else if (SaveAsSharedOption.IsChecked ?? false)
                this.SaveReportMode = SaveReportMode.SaveAsInSharedFolder;
            else
                this.SaveReportMode = SaveReportMode.SaveAsMyCopy;

            // Reduces to CanEditReport or SaveAsMyCopy. For example, with CanEditReport false,
            // SaveAsInSharedFolder leaves OK disabled and SaveAsMyCopy enables it; a null context
            // always disables it.
            OKButton.IsEnabled = ReportViewContext != null &&
                (ReportViewContext.CanEditReport || (!ReportViewContext.CanEditReport && this.SaveReportMode == SaveReportMode.SaveAsMyCopy));
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        #endregion        
    }
}
