/*
 * Sections of the report inspector model: data sources, columns, filters.
 */
namespace Welnotec.Designers.Reports.Inspector
{
    public enum ReportInspectorModelType
    {
        DataSources,
        Columns,
        Filters
    }
}
