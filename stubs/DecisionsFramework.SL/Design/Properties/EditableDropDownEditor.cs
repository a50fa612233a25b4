// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): attribute that edits a string property by a drop-down that also takes free text.
using System;

namespace DecisionsFramework.Design.Properties
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public partial class EditableDropDownEditorAttribute : Attribute
    {
        public EditableDropDownEditorAttribute(string[] options)
        {
            Options = options ?? new string[0];
        }

        public string[] Options { get; set; }
    }
}
