/*
 * A column whose editing is a settable switch, unlike the read-only CanUserEdit.
 */
namespace NorbeTix.UI.Controls.DataGrid
{
    public interface ISilverDataGridEditableColumn
    {
        bool AllowEdit { get; set; }
    }
}
