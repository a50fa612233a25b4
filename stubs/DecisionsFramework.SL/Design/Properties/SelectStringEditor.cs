// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): attribute that edits a string property by picking from a list another property supplies.
using System;

namespace DecisionsFramework.Design.Properties
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public partial class SelectStringEditorAttribute : Attribute
    {
        public SelectStringEditorAttribute(SelectStringEditorType editorType)
        {
            EditorType = editorType;
        }

        public SelectStringEditorAttribute(string sourcePropertyName, SelectStringEditorType editorType, bool allowEmpty)
            : this(editorType)
        {
            SourcePropertyName = sourcePropertyName;
            AllowEmpty = allowEmpty;
        }

        public string SourcePropertyName { get; set; }
        public SelectStringEditorType EditorType { get; set; }
        public bool AllowEmpty { get; set; }
    }
}
