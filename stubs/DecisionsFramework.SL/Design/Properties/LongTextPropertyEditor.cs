// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): attribute that edits a string property in a multi-line box.
using System;

namespace DecisionsFramework.Design.Properties
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public partial class LongTextPropertyEditorAttribute : Attribute
    {
        public LongTextPropertyEditorAttribute(int height)
        {
            Height = height;
        }

        public int Height { get; set; }
    }
}
