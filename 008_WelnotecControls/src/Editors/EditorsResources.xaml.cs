/*
 * Lookup for shared editor styles and templates. One instance, made in the static constructor,
 * loads this control's XAML resources once, and each static property fetches one entry by key. A
 * missing key or an entry of another type gives null, because every getter uses an as cast.
 */
namespace Welnotec.Controls.Editors
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;

    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Core;
    using NorbeTix.UI.Controls.PropertyGrid;
    using NorbeTix.UI.Providers;

    partial class EditorsResources : UserControl
    {
        /// <summary>
        /// Created once on first use of the type; every getter reads its Resources.
        /// </summary>
        private static EditorsResources instance;

        static EditorsResources()
        {
            instance = new EditorsResources(); 
        }

        /// <summary>
        /// Protected, so callers use the static properties instead of making their own copies.
        /// </summary>
        protected EditorsResources()
        {
            InitializeComponent();
        }

        static internal Style StringEditorStyle
        {
            get { return instance.Resources["StringEditorStyle"] as Style; }
        }

        static internal Style RadioButtonListBoxItemStyle
        {
            get { return instance.Resources["RadioButtonListBoxItemStyle"] as Style; }
        }
        static internal Style RadioButtonListBoxItemStyleWithUnderline
        {
            get { return instance.Resources["RadioButtonListBoxItemStyleWithUnderline"] as Style; }
        }
        static internal Style CheckBoxListItemStyle
        {
            get { return instance.Resources["CheckBoxListItemStyle"] as Style; }
        }
        static internal Style CheckBoxListItemStyleWithUnderline
        {
            get { return instance.Resources["CheckBoxListItemStyleWithUnderline"] as Style; }
        }

        static internal Style CheckBoxListBoxStyle
        {
            // The property name differs from its resource key: CheckBoxListBoxStyle reads the
            // "CheckBoxList" entry.
            get { return instance.Resources["CheckBoxList"] as Style; }
        }

        static internal Style RadioButtonList
        {
            get { return instance.Resources["RadioButtonList"] as Style; }
        }

        /// <summary>
        /// Returned as a ControlTemplate, not a Style; the as cast gives null if the entry is a
        /// Style.
        /// </summary>
        static internal ControlTemplate TimespanEditorTemplate
        {
            get { return instance.Resources["TimespanEditorTemplate"] as ControlTemplate; }
        }

        static internal ItemsPanelTemplate HorizontalStack
        {
            get { return instance.Resources["HorizontalStack"] as ItemsPanelTemplate; }
        }

        static internal ItemsPanelTemplate VerticalStack
        {
            get { return instance.Resources["VerticalStack"] as ItemsPanelTemplate; }
        }
    }
}
