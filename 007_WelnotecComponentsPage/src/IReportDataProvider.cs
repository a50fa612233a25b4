/*
 * Exposes two matrix outputs, one for aggregation and one for the matrix.
 */
using DecisionsFramework.Design.Report.Matrix;

namespace Welnotec.Components.Page
{
    public interface IReportDataProvider
    {
        Output Aggregation { get; }

        Output Matrix { get; }
    }
}
