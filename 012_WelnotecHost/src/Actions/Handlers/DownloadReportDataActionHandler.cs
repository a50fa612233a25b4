/*
 * Runs a report export through the print export service and hands the user a link to download the
 * result. Execute checks the action, records the report and folder ids and picks Excel or CSV,
 * then opens a progress window and starts ConverData on another thread. ConverData starts a server
 * export job, polls it once a second until it completes, then marshals to the UI thread. There
 * ShowLink builds a download URL from the job result and shows a link button, while ShowError
 * closes the window and reports any exception. The exporter type lives in a field that the
 * background thread and the UI callbacks all read.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using System.IO;
using NorbeTix.UI.Controls.Workers;
using DecisionsFramework.Design.Form.Output;
using System.Windows;
using DecisionsFramework.SL;
using static NorbeTix.UI.SilverServices;
using SilverServices = NorbeTix.UI.SilverServices;
using DecisionsFramework.Design.Page;
using System.Windows.Controls;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Workers;
using System.Windows.Browser;
using NorbeTix.UI.Controls;
using System.Threading;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Export;
using DecisionsFramework.Design.Form.Navigation;
using DecisionsFramework.Design.Page.Layouts;

namespace Welnotec.Host.Actions.Handlers
{
    public class DownloadReportDataActionHandler : BaseActionHandler
    {
        private ExportElement exportElement = null;
        //this is defaulted to excel because the download report data action defaults to that.
        private PrintExporterType printExporterType = PrintExporterType.Excel;

        /// <summary>
        /// These fields are set by Execute and read later by ConverData on the background thread,
        /// which builds its print context from them.
        /// </summary>
        private string selectedReportID;
        private string currentFolderid;
        public override void Execute(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, DecisionsFramework.ServiceLayer.Actions.BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null)
                throw new ArgumentNullException("entityTypeName");
            if (string.IsNullOrEmpty(entityID))
                throw new ArgumentNullException("entityID");
            // unreal.. but just in case
            if (!(action is DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.DownloadReportDataAction))
                throw new ArgumentException("action must be an DownloadReportDataAction");
            DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.DownloadReportDataAction ddataAction = (DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.DownloadReportDataAction)action;
            this.currentFolderid = folderID;
            selectedReportID = ddataAction.ElementId;
            // Only the exact strings "XLSX" and "CSV" change the format; any other PrintFormat
            // leaves the current field value, which is Excel on a new handler.
            if (ddataAction.PrintFormat == "XLSX")
            {
                printExporterType = PrintExporterType.Excel;
            }
            if (ddataAction.PrintFormat == "CSV")
            {
                printExporterType = PrintExporterType.CSV;
            }
            // Start over on a background worker and update the UI periodically
            BackgroundWorker bw = new BackgroundWorker(false);
            string friendlyDescription = string.Format("Preparing {0} file..", printExporterType.ToString());
            bw.SetWindowTitle(friendlyDescription);
            bw.Show();
            // The work moves off the UI thread here, so Execute returns right after the progress
            // window is shown.
            SilverDispatcher.StartThread(ConverData, bw, folderID, ddataAction.ElementId);
        }

        /// <summary>
        /// Runs on the thread started by Execute. Any exception thrown while the job is started,
        /// polled or read is caught and passed to ShowError on the UI thread.
        /// </summary>
        private void ConverData(IInteractiveBackgroundWorker worker, string folderId, string registrationId)
        {
            try
            {
                PrintContext printContext = new PrintContext();
                printContext.FolderId = this.currentFolderid;
                printContext.RegistrationId = this.selectedReportID;
                // This maps the UI exporter enum onto the service's context type. Any value not
                // listed falls to PDF, though Execute only ever sets Excel or CSV.
                switch (printExporterType)
                {
                    case PrintExporterType.CSV:
                        printContext.ExportType = PrintContextType.CSV;
                        break;
                    case PrintExporterType.HTML:
                        printContext.ExportType = PrintContextType.HTML;
                        break;
                    case PrintExporterType.Excel:
                        printContext.ExportType = PrintContextType.Excel;
                        break;
                    default:
                        printContext.ExportType = PrintContextType.PDF;
                        break;
                }
                PrintExportServiceClient printServiceClient = new PrintExportServiceClient();
                string jobId = printServiceClient.StartExportJob(SilverServices.Context, printContext);
                string docLink = string.Empty;
                // The loop ends as soon as IsJobCompleted returns true, through the break. While
                // the job runs it sleeps 1000 ms between checks, so a job that finishes in 3.5 s
                // is seen on roughly the fourth check.
                do
                {
                    if (printServiceClient.IsJobCompleted(SilverServices.Context, jobId))
                    {
                        docLink = printServiceClient.GetJobResult(SilverServices.Context, jobId);
                        break;
                    }
                    else
                    {
                        Thread.Sleep(1000);
                    }
                }
                while (string.IsNullOrWhiteSpace(docLink));
                // The job result goes into ShowLink's second parameter. The progress window is
                // retitled, for example to "CSV File Saved...", and made closable only after the
                // link has been shown.
                SilverDispatcher.Send(ShowLink, worker, docLink, printExporterType);
                SilverDispatcher.Send(() =>
                {
                    ((BackgroundWorker)worker).SetWindowTitle(string.Format("{0} File Saved...", printExporterType));
                    ((BackgroundWorker)worker).IsRunning = false;
                    ((BackgroundWorker)worker).CanClose = true;
                });
            }
            catch (Exception ee)
            {
                // ShowError closes the progress window before it shows the popup.
                SilverDispatcher.Send(ShowError, worker, ee);
            }
        }

        /// <summary>
        /// Builds the download URL from the host's own address and shows it as a clickable link
        /// inside the worker window.
        /// </summary>
        public void ShowLink(IInteractiveBackgroundWorker worker, string folderId, PrintExporterType exporterType)
        {
            // Re-sends itself through the dispatcher when it is called off the UI thread, because
            // it creates controls and reads Application.Current.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(ShowLink, worker, folderId, exporterType);
                return;
            }

            UriBuilder ub = new UriBuilder(Application.Current.Host.Source);

            //remove our path so we are at the root
            string pagesStartStr = string.Empty;
            // If the host path contains /silverbin/, the prefix keeps everything before
            // "silverbin/". For example, ".../DecisionsWeb/silverbin/x.xap" gives
            // ".../DecisionsWeb/", which the next step turns into ".../Decisions/" plus "../".
            if (ub.Path.IndexOf("/silverbin/", StringComparison.OrdinalIgnoreCase) > -1)
            {
                pagesStartStr = Application.Current.Host.Source.AbsoluteUri.Substring(0, Application.Current.Host.Source.AbsoluteUri.IndexOf("silverbin/", StringComparison.OrdinalIgnoreCase));
            }
            
            // The extension starts as xlsx, and only HTML, PDF and CSV override it, so Excel and
            // any other type both download as xlsx.
            string exportType = "xlsx";
            if (exporterType == PrintExporterType.HTML)
                exportType = "html";
            else if(exporterType == PrintExporterType.PDF)
                exportType = "pdf";
            else if (exporterType == PrintExporterType.CSV)
                exportType = "csv";
            

            //expects Folder ID as input of execute flow
            string path = Path.Combine(pagesStartStr.Replace("DecisionsWeb", "Decisions"), "../");            
            // The second argument received from ConverData, the job result, goes into
            // reportfolderId, and mode=download is added.
            path = String.Format("{0}?reportfolderId={1}&type={2}&mode=download", path, folderId, exportType);

            Uri target = new Uri(path);
            StackPanel panel = new StackPanel();
            panel.Orientation = System.Windows.Controls.Orientation.Vertical;
            panel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            panel.Margin = new Thickness(0,10,0,0);
            
            Button button = new Button();
            button.SetTranslationKey("Open Exported File");
            ThemeManager.SetStyleKey(button, "ButtonAsLink");
            ToolTipService.SetToolTip(button, target.ToString());
            // A click opens the target in a browser window named reportLinkTarget and then closes
            // the progress window.
            button.Click += (s, a) => 
            {
                HtmlPage.Window.Navigate(target, "reportLinkTarget");
                ((BackgroundWorker)worker).Close();
            };
            button.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            panel.Children.Add(button);

            // The panel is given to the worker to display in its window.
            worker.ShowControl(panel, true);
        }

        /// <summary>
        /// The window is closed only when the worker is the concrete BackgroundWorker. The popup
        /// title uses the upper-cased exporter type, for example "Error Exporting EXCEL".
        /// </summary>
        private void ShowError(IBackgroundWorker worker, Exception ex)
        {
            if (worker is BackgroundWorker)
                (worker as BackgroundWorker).Close();

            NorbeTix.UI.Controls.SilverErrorPopup.ShowException("Error Exporting " + this.printExporterType.ToString().ToUpper(), ex.Message, ex);
        }
    }
}
