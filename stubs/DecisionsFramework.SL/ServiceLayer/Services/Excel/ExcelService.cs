// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the spreadsheet file types and the
// server's ExcelService (called operations only), whose client reaches the implementation registered with
// ServiceClientFactory. The CSV editor component converts XLS/XLSX files to and from CSV text through it.
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.Excel
{
    public enum ExcelFileType
    {
        CSV,
        XLS,
        XLSX
    }

    public interface IExcelService
    {
        string ExcelToCsv(AbstractUserContext userContext, byte[] excelFile, ExcelFileType fileType);

        byte[] CSVToExcel(AbstractUserContext userContext, string csvData, ExcelFileType fileType);
    }

    public class ExcelServiceClient : ServiceClientBase<IExcelService>
    {
        public string ExcelToCsv(AbstractUserContext userContext, byte[] excelFile, ExcelFileType fileType)
        {
            return Invoke("ExcelToCsv", service => service.ExcelToCsv(userContext, excelFile, fileType));
        }

        public byte[] CSVToExcel(AbstractUserContext userContext, string csvData, ExcelFileType fileType)
        {
            return Invoke("CSVToExcel", service => service.CSVToExcel(userContext, csvData, fileType));
        }
    }
}
