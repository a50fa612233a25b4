/*
 * Property editor that hosts a LabelAttributesPicker: ReadValue copies the property value into the
 * picker, and each change the picker raises is written back with SetValue.
 */
using NorbeTix.UI.Utilities;
using Welnotec.Controls;
using Welnotec.Editors.Controls;
using System;
using System.Windows;

namespace Welnotec.Editors
{
	public class LabelAttributesEditor : LabeledEditorBase
	{
		private LabelAttributesPicker picker;
        
		public LabelAttributesEditor()
        {
            picker = new LabelAttributesPicker();
            this.Content = picker;
            picker.LabelAttributesChanged += OnLabelAttributesChanged;
        }

        public override void ReadValue()
        {
			picker.LabelAttributes = GetValue<LabelAttributes>();
        }

        void OnLabelAttributesChanged(object sender, EventArgs e)
        {
            SetValue(picker.LabelAttributes);
        }
	}
}
