/*
 * Extension methods that turn a report result's JSON rows into rows whose values are paired, by
 * position, with the field names of the configured columns.
 */
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Components.Page.ReportViewer
{
    public static class JsonUtils
    {
        /// <summary>
        /// Gives the field names in column order, or an empty list when the context or its
        /// configuration is null.
        /// </summary>
        public static List<string> GetColumnNames(this ReportViewContext reportViewContext)
        {
            if (reportViewContext == null)
                return new List<string>();

            if (reportViewContext.Configuration == null)
                return new List<string>();

            return reportViewContext.Configuration.Columns.Select(rci => rci.FieldName).ToList();
        }
        
        public static void ConvertJsonRows(this ReportViewContext reportViewContext)
        {
            if (reportViewContext == null)
                return;

            if (reportViewContext.Configuration == null || reportViewContext.ReportViewResult == null)
                return;

            // The field names are read once and shared by every row's conversion.
            List<string> columns = reportViewContext.Configuration.Columns.Select(rci => rci.FieldName).ToList();

            if (reportViewContext.ReportViewResult != null)
            {
                int count = reportViewContext.ReportViewResult.JsonRows.Length;
                reportViewContext.ReportViewResult.Rows = new ReportRow[count];
                for (int i = 0; i < count; i++)
                {
                    ConvertJsonRow(reportViewContext.ReportViewResult.JsonRows[i], columns);
                    // Each JSON row is converted in place and stored at the same index of a new
                    // Rows array, which replaces any earlier Rows.
                    reportViewContext.ReportViewResult.Rows[i] = reportViewContext.ReportViewResult.JsonRows[i];
                }
            }
        }

        /// <summary>
        /// The same conversion, but the caller supplies the column names.
        /// </summary>
        public static void ConvertJsonRows(this ReportViewResult reportViewResult, List<string> columns)
        {
            if (reportViewResult != null)
            {
                int count = reportViewResult.JsonRows.Length;
                reportViewResult.Rows = new ReportRow[count];
                for (int i = 0; i < count; i++)
                {
                    ConvertJsonRow(reportViewResult.JsonRows[i], columns);
                    reportViewResult.Rows[i] = reportViewResult.JsonRows[i];
                }
            }
        }

        /// <summary>
        /// Values and names are paired by index, so columns needs at least as many entries as
        /// Values. With columns [A, B] and Values [x, y], Data becomes A: x and B: y. A row with
        /// null Values keeps its old Data.
        /// </summary>
        public static void ConvertJsonRow(this JsonReportRow jsonRow, List<string> columns)
        {
            if (jsonRow.Values == null)
                return;

            jsonRow.Data = new DataPair[jsonRow.Values.Length];
            for (int i = 0; i < jsonRow.Values.Length; i++)
                jsonRow.Data[i] = new DataPair() { Name = columns[i], OutputValue = jsonRow.Values[i] };
        }
    }
}
