// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): attribute that configures the list editor of an array property.
using System;

namespace DecisionsFramework.Design.Properties
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public partial class ArrayTypeEditorAttribute : Attribute
    {
        public ArrayTypeEditorAttribute(bool canAdd, bool canRemove, bool canReorder, bool canEdit)
        {
            CanAdd = canAdd;
            CanRemove = canRemove;
            CanReorder = canReorder;
            CanEdit = canEdit;
        }

        public bool CanAdd { get; set; }
        public bool CanRemove { get; set; }
        public bool CanReorder { get; set; }
        public bool CanEdit { get; set; }
    }
}
