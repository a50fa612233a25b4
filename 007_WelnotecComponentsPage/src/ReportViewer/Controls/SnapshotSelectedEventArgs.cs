/*
 * Extends the report selection event data with the name of the chosen snapshot, kept in a plain
 * backing field.
 */
namespace Welnotec.Components.Page.ReportViewer.Controls
{
    public class SnapshotSelectedEventArgs : ReportSelectedEventArgs
    {
        private string snapshotName;
        public string SnapshotName
        {
            get
            {
                return snapshotName;
            }
            set
            {
                snapshotName = value;
            }
        }
    }
}
