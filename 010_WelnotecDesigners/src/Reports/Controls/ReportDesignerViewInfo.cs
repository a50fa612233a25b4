using System.Windows.Controls;
using System.Windows.Input;

namespace Welnotec.Designers.Reports.Controls
{
    /// <summary>
    /// One view (tab) of the report designer as the views list shows it: its label, its tab, and
    /// the command that removes it from the report.
    /// </summary>
    public class ReportDesignerViewInfo
    {
        public string Label { get; set; }

        /// <summary>The tab of the view; null for views that have no tab (tiles).</summary>
        public TabItem TabItem { get; set; }

        public bool IsRemovable { get; set; }

        public bool IsChart { get; set; }

        public bool IsHidden { get; set; }

        public ICommand RemoveCommand { get; set; }
    }
}
