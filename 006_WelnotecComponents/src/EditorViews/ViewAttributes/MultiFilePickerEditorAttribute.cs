using System;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Components.EditorViews.ViewAttributes
{
    /// <summary>
    /// Edits a FileData[] property in the property grid with the multiple file picker editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class MultiFilePickerEditorAttribute : PropertyEditorAttribute
    {
        public MultiFilePickerEditorAttribute()
            : base("Welnotec.Editors.MultiFilePickerEditor, Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")
        {
        }
    }
}
