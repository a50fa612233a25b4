/*
 * Read-only flags telling the grid which user actions a column allows.
 */
namespace NorbeTix.UI.Controls.DataGrid
{
    public interface ISilverDataGridColumn
    {
        bool CanUserGroup { get; }
        bool CanUserSort { get; }
        bool CanUserFilter { get; }
        bool CanUserEdit { get; }
    }
}
