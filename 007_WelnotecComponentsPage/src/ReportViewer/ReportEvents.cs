/*
 * Event data for choosing a report; the snapshot variant inherits ReportId and ReportName and adds
 * only SnapshotName.
 */
using System;

namespace Welnotec.Components.Page.ReportViewer
{
  public class ReportSelectedEventArgs : EventArgs
  {
    private string _ReportId;
    private string _ReportName;

    public string ReportId { get => _ReportId; set => _ReportId = value; }
    public string ReportName { get => _ReportName; set => _ReportName = value; }
  }

  /// <summary>
  /// Can be passed wherever ReportSelectedEventArgs is expected.
  /// </summary>
  public class SnapshotSelectedEventArgs : ReportSelectedEventArgs
  {
    private string _SnapshotName;

    public string SnapshotName { get => _SnapshotName; set => _SnapshotName = value; }
  }
}
