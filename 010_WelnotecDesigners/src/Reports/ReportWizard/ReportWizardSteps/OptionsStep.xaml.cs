/*
 * Finishes the report wizard. On construction it loads the report's element registration on a
 * background thread, then sets the template checkbox from its attributes. The checkbox edits a
 * working copy of those attributes in lstElementAttribute. Finish writes the copy back, closes the
 * wizard, and saves the registration and then the report on a worker thread. The screen's
 * ReportSaved event drives a spinner that disables Preview and Finish while a save is in progress.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using System.Collections.Generic;

namespace Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps
{
    public partial class OptionsStep : UserControl
    {
        ReportWizardScreen rptWizardScreen;
        /// <summary>
        /// Null until MakeTemplate's load completes on the UI thread.
        /// </summary>
        ElementRegistration element;
        /// <summary>
        /// Working copy of the registration's attributes, edited by the checkbox and written back
        /// to element on Finish.
        /// </summary>
        List<ElementType> lstElementAttribute = new List<ElementType>();

        public OptionsStep()
        {
        }
        public OptionsStep(ReportWizardScreen rptWizardScreen)
        {
            this.InitializeComponent();
            this.rptWizardScreen = rptWizardScreen;
            this.rptWizardScreen.ReportSaved += rptWizardScreen_ReportSaved;
            MakeTemplate();
        }

        /// <summary>
        /// The event's sender carries a status string: "Saving" shows it beside the spinner, and
        /// any other string hides the spinner.
        /// </summary>
        void rptWizardScreen_ReportSaved(object sender, EventArgs e)
        {
            if (sender == null)
                return;
            string strMessage = sender as string;
            if (strMessage.Equals("Saving"))
            {
                ShowWorkerProgressMessage(strMessage);
            }
            else
            {
                HideWorkerProgressMessage();
            }
        }

        void MakeTemplate()
        {
            SilverDispatcher.StartThread(() =>
                {
                    ElementRegistration loaded = SilverServices.ConfigSerivce.GetByID(SilverServices.Context, rptWizardScreen.RegistrationId);

                    // Both fields are set inside one UI-thread call, so a Finish click, also on
                    // the UI thread, sees element and the attribute list filled together.
                    SilverDispatcher.Send(() =>
                        {
                            element = loaded;
                            this.makeTemplate.IsChecked = element.ElementAttribute.Any(p => p == ElementType.IsTemplate);
                            lstElementAttribute.AddRange(element.ElementAttribute);
                        });
                });
        }

        void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            // Finish does nothing until the load in MakeTemplate has set element on the UI thread.
            if (element == null)
                return;
            this.rptWizardScreen.WindowCloseState = true;
            this.rptWizardScreen.Close();
            // The load in MakeTemplate has finished here, since element is set there.
            element.ElementAttribute = lstElementAttribute.ToArray();
            SilverDispatcher.StartThread(() =>
                                     {
                                         // The registration is saved before the report, one after
                                         // the other on the same worker thread.
                                         SilverServices.ConfigSerivce.Save(SilverServices.Context, element);
                                         SilverServices.ReportingService.SaveReport(NorbeTix.UI.SilverServices.Context, rptWizardScreen.Context.ReportContextID);
                                     });
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.NavigateToPreviousVisibleStep();
        }
        
        void makeTemplate_Click(object sender, RoutedEventArgs e)
        {
            // Adds IsTemplate only when the box is checked and the list lacks it; in every other
            // case Remove drops the first IsTemplate entry, if there is one.
            if (this.makeTemplate.IsChecked == true && !lstElementAttribute.Any(p => p == ElementType.IsTemplate))
            {
                lstElementAttribute.Add(ElementType.IsTemplate);
            }
            else
            {
                lstElementAttribute.Remove(ElementType.IsTemplate);
            }
        }

        void previewReport_Click(object sender, RoutedEventArgs e)
        {
            // The preview is opened with an empty parameter set.
            LocalServicesHelper.DesignerService.ShowReportPreview(this.rptWizardScreen.FolderId, this.rptWizardScreen.RegistrationId, new DataPair[0]);
        }

        /// <summary>
        /// Shows message for save progress
        /// </summary>
        /// <param name="message">Message to be shown</param>
        void ShowWorkerProgressMessage (string message)
        {
            // When called from a worker thread, the method re-dispatches itself to the UI thread
            // and returns, so the controls are only touched there.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(ShowWorkerProgressMessage, message);
                return;
            }

            // Preview and Finish stay disabled until HideWorkerProgressMessage runs, so neither
            // can start while a save is running.
            this.previewReport.IsEnabled = false;
            this.btnFinish.IsEnabled = false;
            this.msgSpinner.Visibility = Visibility.Visible;
            this.msgSpinner.IsSpinning = true;
            this.msgLabel.Visibility = Visibility.Visible;
            this.msgLabel.Text = message;
        }

        /// <summary>
        /// Hide message for save progress
        /// </summary>
        void HideWorkerProgressMessage()
        {
            // Uses the same UI-thread hand-off as ShowWorkerProgressMessage, then undoes each
            // change it made.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(HideWorkerProgressMessage);
                return;
            }
            this.msgSpinner.IsSpinning = false;
            this.msgSpinner.Visibility = Visibility.Collapsed;
            this.msgLabel.Visibility = Visibility.Collapsed;
            this.previewReport.IsEnabled = true;
            this.btnFinish.IsEnabled = true;
        }
    }
}
