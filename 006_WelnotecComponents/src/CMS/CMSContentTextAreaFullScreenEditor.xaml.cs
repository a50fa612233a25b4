/*
 * Code-behind for a full-screen text area editor control; its constructor only loads the
 * XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;

namespace Welnotec.Components.CMS
{
    public partial class CMSContentTextAreaFullScreenEditor : UserControl
    {
        public CMSContentTextAreaFullScreenEditor()
        {
            InitializeComponent();
        }
    }
}
