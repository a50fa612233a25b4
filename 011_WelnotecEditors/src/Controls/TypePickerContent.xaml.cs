/*
 * Code-behind for a user control whose whole layout comes from its XAML, loaded by
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;

namespace Welnotec.Editors.Controls
{
    public partial class TypePickerContent : UserControl
    {
        public TypePickerContent()
        {
            InitializeComponent();
        }
    }
}
