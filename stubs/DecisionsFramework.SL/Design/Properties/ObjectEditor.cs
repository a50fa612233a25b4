// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): attribute that names an object editor class and how it is offered.
using System;

namespace DecisionsFramework.Design.Properties
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class ObjectEditorAttribute : Attribute
    {
        public ObjectEditorAttribute(string editorClassName, ObjectEditorType editorType, string displayName)
        {
            EditorClassName = editorClassName;
            EditorType = editorType;
            DisplayName = displayName;
        }

        public string EditorClassName { get; set; }
        public ObjectEditorType EditorType { get; set; }
        public string DisplayName { get; set; }
    }
}
