using System;
using NorbeTix.UI.Controls.PropertyGrid;
using Welnotec.Editors.Controls;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Themes;

namespace Welnotec.Editors
{
    /// <summary>
    /// Editor for type picker
    /// </summary>
    public class TypePickerEditor : LabeledEditorBase
    {
        /// <summary>
        /// Editor in use
        /// </summary>
        public TypePickerControl typePickerControl;

        /// <summary>
        /// Sets up hook method for when typePicker type is selected
        /// </summary>
        public TypePickerEditor()
        {
            typePickerControl = new TypePickerControl();
            ThemeManager.SetStyleKey(typePickerControl.txtType, "PropertyGridTextBox");
            ThemeManager.SetStyleKey(typePickerControl.btnPickType, "PropertyGridButton");
            this.Content = typePickerControl;
            typePickerControl.TypeSelected += new EventHandler<TypePickerControl.TypeSelectedEventArgs>(typ_TypeSelected);
        }

        /// <summary>
        /// Accepts event from user selecting a type in the dropdown
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        void typ_TypeSelected(object sender, TypePickerControl.TypeSelectedEventArgs e)
        {
            // The text box is updated as well as the value so the display matches the choice right
            // away.
            typePickerControl.txtType.Text = e.Type;
            this.SetValue(e.Type);
        }

        /// <summary>
        /// Called when editor should read its value.
        /// </summary>
        public override void ReadValue()
        {
            // A null value leaves the text and selected type unchanged.
            if(this.GetValue<string>() != null)
            {
                typePickerControl.txtType.Text = this.GetValue<string>();
                typePickerControl.Type = typePickerControl.txtType.Text;
            }
        }
        
        /// <summary>
        /// Determines the type category
        /// </summary>
        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            // The setting is stored as an int and cast to the category; values other than All,
            // Step and Folder leave the control's category as it was.
            TypeCategory typeCategory = (TypeCategory)provider.GetEditorConfigurationValue<int>(context.NodePath,"Type");
            if (typeCategory == TypeCategory.All)
            {
                typePickerControl.editorType = TypeCategory.All;
            }
            if(typeCategory == TypeCategory.Step)
            {
                typePickerControl.editorType = TypeCategory.Step;
            }
            if (typeCategory == TypeCategory.Folder)
            {
                typePickerControl.editorType = TypeCategory.Folder;
            }
            // Base initialization runs after the category is set so any read it triggers sees the
            // configured category.
            base.Initialize(provider, context);
        }
    }
}
