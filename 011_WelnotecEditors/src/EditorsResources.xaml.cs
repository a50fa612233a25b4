/*
 * Loads a XAML resource dictionary once, into a single hidden instance, and exposes named
 * templates and styles from it to the editors. The instance is created the first time any static
 * member of the class is used.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Editors
{
    internal partial class EditorsResources : UserControl
    {
        private static EditorsResources instance;

        /// <summary>
        /// The `as` cast yields null when a key is missing or holds another type.
        /// </summary>
        internal static ControlTemplate LabeledEditorTemplate { get { return instance.Resources["LabeledEditorTemplate"] as ControlTemplate;  } }
        internal static ControlTemplate ArrayEditorTemplate { get { return instance.Resources["ArrayEditorTemplate"] as ControlTemplate; } }
        internal static Style CheckBoxEditorStyle { get { return instance.Resources["CheckBoxEditorStyle"] as Style; } }
        internal static Style DropDownEditorStyle { get { return instance.Resources["DropDownEditorStyle"] as Style; } }
        internal static Style StringEditorStyle { get { return instance.Resources["StringEditorStyle"] as Style; } }
        internal static Style TextBoxDatePickerStyle { get { return instance.Resources["TextBoxDatePickerStyle"] as Style; } }

        static EditorsResources()
        {
            instance = new EditorsResources();
        }

        /// <summary>
        /// InitializeComponent loads the XAML that fills Resources, which every static accessor
        /// reads from.
        /// </summary>
        protected EditorsResources()
        {
            this.InitializeComponent();
        }
    }

}
