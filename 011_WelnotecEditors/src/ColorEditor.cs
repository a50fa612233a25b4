/*
 * Property editor around a color picker that stores either a DesignerColor or, when configured, a
 * color string. Initialize reads two per-property configuration flags before base initialization.
 * ReadValue pushes the stored value into the picker, and each picker change is written back in the
 * same form the flag selects.
 */
using System.Windows.Media;
using NorbeTix.UI.Controls;
using System.Windows.Controls;
using System;
using System.Windows;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Utilities;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Editors
{
    public sealed class ColorEditor : LabeledEditorBase
    {
        private SilverColorPicker colorPicker;
        /// <summary>
        /// Set from the GetSetHexCode configuration; it chooses string storage over DesignerColor
        /// storage for both reading and writing.
        /// </summary>
        bool getSetHexCode = false;
        bool showOnlyColorPicker = false;

        public ColorEditor()
        {
            colorPicker = new SilverColorPicker();
            Content = colorPicker;

            colorPicker.SelectedColorChanged += OnColorPickerSelectedColorChanged;
        }

        public override void ReadValue()
        {
            if (getSetHexCode)
            {
                // A null or empty string, or one that fails to parse (result stays false), leaves
                // the picker's current color unchanged.
                if (!String.IsNullOrEmpty(GetValue<String>()))
                {
                    bool result = false;
                    Color color = ColorUtilities.GetColorFromString(GetValue<String>(), out result);
                    if (result)
                    {
                        colorPicker.DesignerColor = DesignerColorUtilities.ConvertToDesignerColor(color);
                    }
                }
            }
            else
            {
                colorPicker.DesignerColor = GetValue<DesignerColor>();
            }
        }

        void OnColorPickerSelectedColorChanged(object sender, EventArgs e)
        {
            if (!getSetHexCode)
            {
                SetValue(colorPicker.DesignerColor);
            }
            else
            {
                // The brush from the designer color is cast to SolidColorBrush, and Color.ToString
                // gives the #AARRGGBB form, so opaque red is stored as "#FFFF0000".
                SolidColorBrush scb = (SolidColorBrush) DesignerColorUtilities.ConvertToBrush(colorPicker.DesignerColor);
                SetValue(scb.Color.ToString());
            }
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            getSetHexCode =
                provider.GetEditorConfigurationValue<bool>(context.NodePath, "GetSetHexCode");

            showOnlyColorPicker =
                provider.GetEditorConfigurationValue<bool>(context.NodePath, "PickSolidColorOnly");

            if (showOnlyColorPicker)
            {
                // Solid-color-only mode turns off both gradient and brush picking.
                colorPicker.PickGradient = colorPicker.PickBrush = false;
            }

            base.Initialize(provider, context);
        }
    }
}
