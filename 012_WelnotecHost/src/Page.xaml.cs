namespace Welnotec.Host
{
    using System.Windows.Controls;

    public partial class Page : UserControl
    {
        public Page()
        {
            // Loads Page.xaml; without this call LayoutRoot stays null.
            this.InitializeComponent();
        }
    }
}
