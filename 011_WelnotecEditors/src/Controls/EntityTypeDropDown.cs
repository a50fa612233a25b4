/*
 * Subclasses ComboBox so that, whenever its template is applied, DropDownStyle is copied onto a
 * nested ComboBox template part named "ComboBox".
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Editors.Controls
{
    public class EntityTypeDropDown : ComboBox
    {
        private Style _dropDownStyle;
        public Style DropDownStyle
        {
            get
            {
                return _dropDownStyle;
            }
            set
            {
                // The value is only stored here and reaches the inner box on the next
                // OnApplyTemplate call.
                _dropDownStyle = value;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var innerBox = this.GetTemplateChild("ComboBox") as ComboBox;
            // A missing part or an unset style leaves the inner box's style unchanged.
            if (innerBox != null && DropDownStyle != null)
            {
                innerBox.Style = DropDownStyle;
            }
        }
    }
}
