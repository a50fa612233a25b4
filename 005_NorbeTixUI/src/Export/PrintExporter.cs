/*
 * Turns a form component tree into a server-side export job and reports progress in a
 * BackgroundWorker window. Start opens the window on the UI thread and runs DoWork on another
 * thread. DoWork gets the root from the supplied rootGetter, flattens it with the static Export
 * into an ExportElement tree, starts an Html, PDF or Excel job on PrintExportServiceClient, and
 * polls until the job completes. The job's result string is then offered as a link to the exported
 * file or, when ForEmail is set, handed to a SendPrintExportAsEmailDialog. Any exception closes
 * the worker and shows an error popup.
 */
using DecisionsFramework.Design.Page;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Workers;
using DecisionsFramework;
using DecisionsFramework.Design.Page.Layouts;
using DecisionsFramework.ServiceLayer.Preferences;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.IO;

namespace NorbeTix.UI.Export
{
    /// <summary>
    /// T is the caller's own parameter, passed untouched from Start to rootGetter.
    /// </summary>
    public sealed class PrintExporter<T>
    {   
        private PrintExportSettings settings;
        private Func<IBackgroundWorker, string, T, ISilverFormComponent> rootGetter;
        private Action<IBackgroundWorker, ISilverFormComponent> cleanUpAction;
        private string folderId;
        private string selectedView;
        /// <summary>
        /// rootGetter and settings are required, while cleanUpAction may be null and is then
        /// skipped. selectedView and folderId are kept apart from the copies inside settings and
        /// feed PrintExportContext.
        /// </summary>
        public PrintExporter(PrintExportSettings settings, string selectedView, Func<IBackgroundWorker, string, T, ISilverFormComponent> rootGetter, Action<IBackgroundWorker, ISilverFormComponent> cleanUpAction, string folderId)
        {
            // Check arguments.
            if (rootGetter == null)
                throw new ArgumentNullException("containerGetter");
            if (settings == null)
                throw new ArgumentNullException("settings");

            // Save.
            this.settings = settings;
            this.rootGetter = rootGetter;
            this.cleanUpAction = cleanUpAction;
            this.folderId = folderId;
            this.selectedView = selectedView;
            this.ForEmail = false;
        }
        private bool forEmail;

        public bool ForEmail
        {
            get { return forEmail; }
            set { forEmail = value; }
        }
        public void Start(T param)
        {
            // When called from another thread, Start re-enters itself on the UI thread, so the
            // worker window is created there.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send<T>(Start, param);
            }
            else
            {
                BackgroundWorker worker = new BackgroundWorker(false);
                // set the window title
                string title = !ForEmail ? "Preparing " + settings.ExportType.ToString().ToUpper() + " Print View" : "Preparing " + settings.ExportType.ToString().ToUpper() + " Email View";
                worker.SetWindowTitle(title);
                worker.Show();
                // DoWork runs on a separate thread, which keeps the window responsive while the
                // job is polled.
                SilverDispatcher.StartThread<BackgroundWorker, T>(DoWork, worker, param);
            }                                        
        }


        private void DoWork(IInteractiveBackgroundWorker worker, T param)
        {
            try
            {
                ISilverFormComponent root = this.rootGetter(worker, this.selectedView, param);
                { worker.ShowMessage("initialized."); worker.ShowMessage(String.Empty); }
                worker.ShowMessage("generating " + this.settings.ExportType.ToString().ToLower() + "...");

                // This uses the field folderId; the local folderId declared below holds the job
                // result instead.
                PrintExportContext context = new PrintExportContext(this.folderId, selectedView);
                // The parts are read on the UI thread, as Export does.
                SilverDispatcher.Send(() => context.CollectRuntimeData(root));
                // A root with nothing printable yields no result, so no job is started and only
                // cleanup and "done." follow.
                ExportElement result = Export(root, context);

                // This local shadows the field and ends up holding the job's result string, which
                // is used as the folder in the link and as the email's export folder.
                string folderId = string.Empty;
                if (result != null)
                {
                    worker.ShowMessage("exporting...");

                    PrintExportServiceClient serviceClient = new PrintExportServiceClient();
                    string jobId = null;

                    PrintContext printContext = new PrintContext();

                    // Blank ids or entities that are not found give empty names rather than nulls
                    // in PrintContext.
                    Folder folder = !String.IsNullOrWhiteSpace(this.settings.FolderId) ? SilverServices.FolderService.GetByID(SilverServices.Context, this.settings.FolderId) : null;
                    if (folder != null)
                    {
                        printContext.FolderName = folder.EntityName;
                        printContext.FolderPath = folder.FullPath;
                    }
                    else
                    {
                        printContext.FolderPath = String.Empty;
                        printContext.FolderName = String.Empty;
                    }

                    ElementRegistration page = !String.IsNullOrWhiteSpace(this.settings.PageId) ? SilverServices.ConfigSerivce.GetByID(SilverServices.Context, this.settings.PageId) : null;
                    if (page != null)
                        printContext.PageName = page.EntityName;
                    else
                        printContext.PageName = String.Empty;


                    if (this.settings.ExportType == PrintExporterType.PDF)
                    {
                        // PDF page settings come from the root when it implements IPDFExport and
                        // are defaults otherwise; a template id chosen in the dialog sets their
                        // print template through PringPageTemplate.
                        PDFSettings pdfSettings = (root is IPDFExport) ? ((IPDFExport)root).GetSettings() : new PDFSettings();
                        if (!String.IsNullOrWhiteSpace(this.settings.PrintTemplateId))
                            pdfSettings.PrintTemplate = LocalServicesHelper.DesignerService.PringPageTemplate(worker, context, this.settings.FolderId, this.settings.PrintTemplateId);
                        jobId = serviceClient.StartPDFExportJob(SilverServices.Context, result, printContext, pdfSettings);

                    }
                    else
                    {
                        // Any type other than Html goes to the Excel job here, so both XLS and CSV
                        // are served by StartExcelExportJob.
                        jobId = this.settings.ExportType == PrintExporterType.Html ? serviceClient.StartHtmlExportJob(SilverServices.Context, result, printContext) :
                                                                                     serviceClient.StartExcelExportJob(SilverServices.Context, result, printContext);
                    }
                    // Waits one second before the first check, then re-checks every two seconds
                    // until IsJobCompleted returns true and GetJobResult supplies the result
                    // string.
                    System.Threading.Thread.Sleep(1000);
                    while (true)
                    {
                        if (serviceClient.IsJobCompleted(SilverServices.Context, jobId))
                        {
                            folderId = serviceClient.GetJobResult(SilverServices.Context, jobId);
                            break;
                        }

                        System.Threading.Thread.Sleep(2000);
                        if (!String.IsNullOrWhiteSpace(folderId))
                            break;
                    }

                    worker.ShowMessage(String.Format("exported: {0}", folderId));
                    { worker.ShowMessage(String.Empty); }
                    // Email exports get no link; the email dialog opened below receives the result
                    // instead.
                    if (!ForEmail)
                        SilverDispatcher.Send<IInteractiveBackgroundWorker, string>(ShowLink, worker, folderId);

                    // Marking the worker as not running and closable lets the user dismiss the
                    // window and use the link.
                    SilverDispatcher.Send(delegate
                    {
                        ((BackgroundWorker)worker).IsRunning = false;
                        ((BackgroundWorker)worker).CanClose = true;
                    });
                }

                // Cleanup runs whether or not anything was exported, but an exception thrown
                // earlier skips it.
                if (this.cleanUpAction != null)
                    this.cleanUpAction(worker, root);

                worker.ShowMessage("done.");

                // The worker is closed before the email dialog is shown, and both steps happen
                // inside one UI-thread callback.
                if (ForEmail)
                    SilverDispatcher.Send(delegate
                    {
                        ((BackgroundWorker)worker).Close();
                        SendPrintExportAsEmailDialog sendEmailDialog = new SendPrintExportAsEmailDialog(folderId, this.settings.ExportType);
                        sendEmailDialog.Show();
                    });
            }
            catch (Exception ex)
            {
                // Any failure, including one from rootGetter or the service calls, is reported on
                // the UI thread.
                SilverDispatcher.Send<IInteractiveBackgroundWorker, Exception>(ShowError, worker, ex);
            }
        }

        /// <summary>
        /// The export of a component: its own when it is IPrintExport, else (a page's layout
        /// container) the exports of its printable components, in order; null when nothing in it
        /// prints.
        /// </summary>
        public static ExportElement Export(ISilverFormComponent component, PrintExportContext context)
        {
            // Example: a container holding a chart that is IPrintExport, a plain label and an
            // empty sub-container yields an ExportContainer with only the chart's export, because
            // the label and the sub-container return null and are filtered out.
            if (component is IPrintExport)
                return ((IPrintExport)component).Export(context);
            ISilverFormContainer container = component as ISilverFormContainer;
            if (container == null)
                return null;
            // The export runs on a worker; the layout's children are read on the UI thread.
            ISilverFormComponent[] parts = null;
            // A null Children list counts as empty. The array is copied on the UI thread, and the
            // recursion below then walks that copy.
            SilverDispatcher.Send(() => parts = container.Children == null ? new ISilverFormComponent[0] : container.Children.ToArray());
            ExportElement[] children = parts.Select(child => Export(child, context)).Where(e => e != null).ToArray();
            return children.Length == 0 ? null : new ExportContainer { Children = children };
        }

        private void ShowLink(IInteractiveBackgroundWorker worker, string folderId)
        {
            // Re-posts itself to the UI thread when needed, because it builds controls.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send<IInteractiveBackgroundWorker, string>(ShowLink, worker, folderId);
            }
            else
            {
                // use current page to try to find path to report
                UriBuilder uri = new UriBuilder(HtmlPage.Document.DocumentUri);
                // The link is the current page's directory with "DecisionsWeb" replaced by
                // "Decisions", followed by Report, the job result and a file named by format:
                // report.html, report.pdf, or report.xlsx for every other type.
                if (this.settings.ExportType == PrintExporterType.Html)
                {
                    uri.Path = Path.Combine(Path.GetDirectoryName(uri.Path).Replace("DecisionsWeb", "Decisions"), "Report", folderId, "report.html");
                }
                else if (this.settings.ExportType == PrintExporterType.PDF)
                {
                    uri.Path = Path.Combine(Path.GetDirectoryName(uri.Path).Replace("DecisionsWeb", "Decisions"), "Report", folderId, "report.pdf");
                }
                else
                {
                    uri.Path = Path.Combine(Path.GetDirectoryName(uri.Path).Replace("DecisionsWeb", "Decisions"), "Report", folderId, "report.xlsx");
                }
                // add a link to open the exported page
                StackPanel panel = new StackPanel();
                panel.Orientation = Orientation.Horizontal;
                panel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                panel.Margin = new Thickness(0.0D, 10.0D, 0.0D, 0.0D);
                Button button = new Button() { Content = "Open Exported Page" };
                ThemeManager.SetStyleKey(button, "ButtonAsLink");
                // The tooltip shows the full target URL.
                ToolTipService.SetToolTip(button, uri.Uri.ToString());
                button.Click += delegate(object s, RoutedEventArgs a)
                {
                    // Opens the file in the browser window named "reportLinkTarget", then closes
                    // the progress window.
                    HtmlPage.Window.Navigate(uri.Uri, "reportLinkTarget");
                    ((BackgroundWorker)worker).Close();
                };
                button.VerticalAlignment = VerticalAlignment.Center;
                panel.Children.Add(button);
                // add link to window
                worker.ShowControl(panel, true);
            }
        }

        /// <summary>
        /// Only a BackgroundWorker is closed here. The popup title names the format, for example
        /// "Error Exporting PDF".
        /// </summary>
        private void ShowError(IBackgroundWorker worker, Exception ex)
        {
            BackgroundWorker closable = worker as BackgroundWorker;
            if (closable != null)
                closable.Close();

            SilverErrorPopup.ShowException("Error Exporting " + this.settings.ExportType.ToString().ToUpper(), ex.Message, ex);
        }
    }
}
