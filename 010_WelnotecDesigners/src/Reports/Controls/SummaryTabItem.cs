using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Designers.Reports.Controls
{
    /// <summary>
    /// A tab of a summary view of the report designer. HasSummary tells whether the summary has
    /// any text, so the tab's template can mark the tabs that hold a summary.
    /// </summary>
    public class SummaryTabItem : TabItem
    {
        public static readonly DependencyProperty HasSummaryProperty =
            DependencyProperty.Register("HasSummary", typeof(bool), typeof(SummaryTabItem), new PropertyMetadata(false));

        public bool HasSummary
        {
            get { return (bool)GetValue(HasSummaryProperty); }
            set { SetValue(HasSummaryProperty, value); }
        }
    }
}
