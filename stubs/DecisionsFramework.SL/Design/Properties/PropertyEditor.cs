// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): attribute that names the editor class used for a property.
using System;

namespace DecisionsFramework.Design.Properties
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public partial class PropertyEditorAttribute : Attribute
    {
        public PropertyEditorAttribute()
        {
        }

        public PropertyEditorAttribute(string editorClassName)
        {
            EditorClassName = editorClassName;
        }

        public string EditorClassName { get; set; }
    }
}
