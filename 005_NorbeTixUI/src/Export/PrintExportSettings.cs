/*
 * Holds one export request, filled by PrintExportDialog and read by PrintExporter: source folder
 * and page, format, chosen view id and optional print template id, all fixed at construction.
 */
namespace NorbeTix.UI.Export
{
    public sealed class PrintExportSettings
    {
        public string FolderId { get; private set; }
        public string PageId { get; private set; }
        public PrintExporterType ExportType { get; private set; }
        public string SelectedView { get; private set; }
        public string PrintTemplateId {get; private set;}

        public PrintExportSettings(string folderId, string pageId, PrintExporterType exportType, string selectedView, string templateId)
        {
            this.FolderId = folderId;
            this.PageId = pageId;
            this.ExportType = exportType;
            this.SelectedView = selectedView;
            this.PrintTemplateId = templateId;
        }
    }
}
