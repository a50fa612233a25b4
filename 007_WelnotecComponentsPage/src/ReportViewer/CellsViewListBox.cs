namespace Welnotec.Components.Page.ReportViewer
{
    using System.Collections;
    using System.Windows.Controls;

    /// <summary>
    /// Lists the text (rich text) or cell outputs of a report in the report viewer; each output is
    /// shown with the list's ItemTemplate.
    /// </summary>
    public class CellsViewListBox : ListBox
    {
        public IEnumerable DataSource
        {
            get { return this.ItemsSource; }
            set { this.ItemsSource = value; }
        }
    }
}
