// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// PrintExportService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory; with none and a server address set, chart exports go to the chart renderer
// (ChartRendererPrintExport.cs).
using DecisionsFramework.Design.Page.Layouts;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.Design.Page
{
    public partial interface IPrintExportServiceContract
    {
        void SendExportedFileInEmail(AbstractUserContext userContext, string exportFolderId, SimpleEmail mail);
        long GetExportedFileSize(AbstractUserContext userContext, string exportFolderId);
        string StartPDFExportJob(AbstractUserContext userContext, ExportElement element, PrintContext printContext, PDFSettings settings);
        string StartHtmlExportJob(AbstractUserContext userContext, ExportElement element, PrintContext printContext);
        string StartExcelExportJob(AbstractUserContext userContext, ExportElement element, PrintContext printContext);
        bool IsJobCompleted(AbstractUserContext userContext, string jobId);
        string GetJobResult(AbstractUserContext userContext, string jobId);
    }

    public partial class PrintExportServiceClient : ServiceClientBase<IPrintExportServiceContract>
    {
        public PrintExportServiceClient()
        {
            ChartRendererPrintExport.RegisterWhenServerSet();
        }

        public void SendExportedFileInEmail(AbstractUserContext userContext, string exportFolderId, SimpleEmail mail)
        {
            Invoke("SendExportedFileInEmail", s => s.SendExportedFileInEmail(userContext, exportFolderId, mail));
        }

        public long GetExportedFileSize(AbstractUserContext userContext, string exportFolderId)
        {
            return Invoke("GetExportedFileSize", s => s.GetExportedFileSize(userContext, exportFolderId));
        }

        public string StartPDFExportJob(AbstractUserContext userContext, ExportElement element, PrintContext printContext, PDFSettings settings)
        {
            return Invoke("StartPDFExportJob", s => s.StartPDFExportJob(userContext, element, printContext, settings));
        }

        public string StartHtmlExportJob(AbstractUserContext userContext, ExportElement element, PrintContext printContext)
        {
            return Invoke("StartHtmlExportJob", s => s.StartHtmlExportJob(userContext, element, printContext));
        }

        public string StartExcelExportJob(AbstractUserContext userContext, ExportElement element, PrintContext printContext)
        {
            return Invoke("StartExcelExportJob", s => s.StartExcelExportJob(userContext, element, printContext));
        }

        public bool IsJobCompleted(AbstractUserContext userContext, string jobId)
        {
            return Invoke("IsJobCompleted", s => s.IsJobCompleted(userContext, jobId));
        }

        public string GetJobResult(AbstractUserContext userContext, string jobId)
        {
            return Invoke("GetJobResult", s => s.GetJobResult(userContext, jobId));
        }
    }
}
