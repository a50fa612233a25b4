using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Designers.Reports.Controls
{
    /// <summary>
    /// A tab of a summary view of the report designer. HasSummary tells whether the summary has
    /// any text; the header of a tab that holds a summary is shown bold.
    /// </summary>
    public class SummaryTabItem : TabItem
    {
        public static readonly DependencyProperty HasSummaryProperty =
            DependencyProperty.Register("HasSummary", typeof(bool), typeof(SummaryTabItem), new PropertyMetadata(false, OnHasSummaryChanged));

        public bool HasSummary
        {
            get { return (bool)GetValue(HasSummaryProperty); }
            set { SetValue(HasSummaryProperty, value); }
        }

        // The tab's font weight is inherited by its header; the editor inside keeps the normal one.
        private static void OnHasSummaryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SummaryTabItem tab = (SummaryTabItem)d;
            tab.FontWeight = (bool)e.NewValue ? FontWeights.Bold : FontWeights.Normal;
            if (tab.Content is Control)
                ((Control)tab.Content).FontWeight = FontWeights.Normal;
        }
    }
}
