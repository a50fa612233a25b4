/*
 * Builds the XAML content and then gives txtName the property-grid text box style, which needs
 * txtName to exist already.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using NorbeTix.UI.Themes;
using System.Resources;

namespace Welnotec.Editors.Controls
{
    public partial class MultilineTextBox : UserControl
    {
        public MultilineTextBox()
        {
           

            InitializeComponent();
            ThemeManager.SetStyleKey(txtName, "PropertyGridTextBox");
        }
    }
}
