/*
 * Placeholder control that the content view shows when no folder page or browser is displayed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;

namespace Welnotec.Host.Views
{
    public partial class EmptyContent : ContentControl
    {
        public EmptyContent()
        {
            InitializeComponent();
        }
    }
}
