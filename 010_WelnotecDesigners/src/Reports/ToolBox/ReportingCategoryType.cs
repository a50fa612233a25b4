/*
 * Report toolbox categories: data sources, report filters, and calculated columns.
 */
using Welnotec.Designers.Reports.ToolBox;

namespace Welnotec.Designers.Reports.ToolBox
{
    public enum ReportingCategoryType
    {
        DataSource, ReportFilter, CalculatedColumn
    }
}
