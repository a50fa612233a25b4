namespace NorbeTix.UI.Export
{
    using System;
    using System.Linq;

    using NorbeTix.UI.Workers;
    using DecisionsFramework.ServiceLayer.Actions.Common;
    using DecisionsFramework.ServiceLayer.Actions.FileStore;
    using System.IO;
    using NorbeTix.UI.Dialogs;
    using System.Windows;
    using NorbeTix.UI.Controls;
    using DecisionsFramework.Design.ViewModel;
    using NorbeTix.UI.Core.FormDesignerModel;
    using DecisionsFramework.Utilities;

    /// <summary>
    /// Based from any given application element, (page, report, chart) and object of type T, 
    /// which constructs a Silverlight UI element, this class will either print or email
    /// the generated object.  Handles all of the printer popup dialogs and progress.
    /// 
    /// The object will not statically output.  This class will require from the given parameters,
    /// a control that has been fully rendered so that it may be exported.  Control parameter type
    /// by default is <seealso cref="ISilverFormComponent"/>.
    /// </summary>
    public sealed class PrintExportController<T>
    {
        /// <summary>
        /// This overload exports a page. Only rootGetter is required; the ids are passed to the
        /// dialog as given.
        /// </summary>
        public PrintExportController(Func<IBackgroundWorker, string, T, ISilverFormComponent> rootGetter, Action<IBackgroundWorker, ISilverFormComponent> cleanUpAction, T exporterParam, string folderId, string pageId, PrintExporterType defaultType = PrintExporterType.Html)
        {
            if (rootGetter == null) throw new ArgumentNullException("rootGetter");

            this.rootGetter = rootGetter;
            this.cleanUpAction = cleanUpAction;
            this.exporterParam = exporterParam;
            this.defaultExportType = defaultType;
            this.folderId = folderId;
            this.pageId = pageId;

            this.isPage = true;
        }

        /// <summary>
        /// This overload exports a report, and reportId must not be blank. With no views given, a
        /// single view named "Default" with an empty id is used, so the dialog always has at least
        /// one view to choose from.
        /// </summary>
        public PrintExportController(Func<IBackgroundWorker, string, T, ISilverFormComponent> rootGetter, Action<IBackgroundWorker, ISilverFormComponent> cleanUpAction, T exporterParam, string reportId, Tuple<string, string>[] views, string folderId, PrintExporterType defaultType = PrintExporterType.Html) : 
            this(rootGetter, cleanUpAction, exporterParam, folderId, string.Empty, defaultType)
        {
            if (string.IsNullOrWhiteSpace(reportId)) throw new ArgumentNullException("reportId");

            this.reportId = reportId;
            this.views = (views == null || views.Length == 0) ? new Tuple<string, string>[] { Tuple.Create("Default", string.Empty) } : views;
            this.isPage = false;
        }

        private Func<IBackgroundWorker, string, T, ISilverFormComponent> rootGetter;
        private Action<IBackgroundWorker, ISilverFormComponent> cleanUpAction;
        private string folderId;
        private string reportId;
        private string pageId;
        private Tuple<string, string>[] views;
        private PrintExporterType defaultExportType;
        private T exporterParam;


        private bool isPage = false;

        private PrintExportDialog dialog = null;

        /// <summary>
        /// Shows a popup dialog that includes several options such as printing and sending to email.
        /// </summary>
        public void ShowDialog()
        {
            // The field is cleared when the dialog closes, so later calls on the same
            // controller open it again.
            if (this.dialog != null) return; // Dialog is already open.

            if (this.isPage)
                this.dialog = new PrintExportDialog(this.folderId, this.pageId, this.defaultExportType);
            else
                this.dialog = new PrintExportDialog(this.folderId, this.reportId, this.views, this.defaultExportType);

            this.dialog.ShouldPrint += this.OnDialogShouldPrint;
            this.dialog.ShouldSendEmail += this.OnDialogShouldSendEmail;
            this.dialog.Closed += (s, e) => this.dialog = null;

            this.dialog.Show();
        }

        /// <summary>
        /// Each request builds a new exporter from the chosen settings and starts it; returning
        /// true tells the dialog the request was accepted.
        /// </summary>
        private bool OnDialogShouldPrint(PrintExportSettings exportSettings)
        {
            PrintExporter<T> exporter = new PrintExporter<T>(exportSettings, exportSettings.SelectedView, this.rootGetter, this.cleanUpAction, this.folderId);

            exporter.Start(this.exporterParam);

            return true;
        }

        /// <summary>
        /// Returning false rejects the request, so the dialog can remain open for another format to
        /// be chosen.
        /// </summary>
        private bool OnDialogShouldSendEmail(PrintExportSettings exportSettings)
        {
            if (exportSettings.ExportType == PrintExporterType.Html)
            {// Do not allow HTML email.
                
                MessageDialog.Warn("You cannot send html output in email.");

                return false;
            }

            PrintExporter<T> exporter = new PrintExporter<T>(exportSettings, exportSettings.SelectedView, this.rootGetter, this.cleanUpAction, this.folderId) { ForEmail = true };

            exporter.Start(this.exporterParam);

            return true;
        }
    }
}
