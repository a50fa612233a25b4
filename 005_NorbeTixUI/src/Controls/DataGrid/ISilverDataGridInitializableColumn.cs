/*
 * A column that configures itself from a report column description.
 */
using DecisionsFramework.Design.Report.Service.Comunication;

namespace NorbeTix.UI.Controls.DataGrid
{
    public interface ISilverDataGridInitializableColumn
    {
        void Initialize(ReportColumnInfo columnInfo);
    }
}
