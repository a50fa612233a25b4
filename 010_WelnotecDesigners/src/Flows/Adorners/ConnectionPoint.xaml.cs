/*
 * Code-behind for a user control whose only work is loading its markup through
 * InitializeComponent.
 */
namespace Welnotec.Designers.Flows.Adorners
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;

    public partial class ConnectionPoint : UserControl
    {
        public ConnectionPoint()
        {
            InitializeComponent();
        }
    }
}
