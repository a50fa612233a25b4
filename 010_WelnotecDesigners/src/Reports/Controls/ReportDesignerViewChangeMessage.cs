namespace Welnotec.Designers.Reports.Controls
{
    /// <summary>
    /// Sent on the report designer's internal notification bus when a view (tab) of the report is
    /// added or removed, so the designer saves the shown views.
    /// </summary>
    public class ReportDesignerViewChangeMessage
    {
        /// <summary>The name of the view.</summary>
        public string Label { get; set; }

        public bool IsAdded { get; set; }

        public bool IsRemoved { get; set; }
    }
}
