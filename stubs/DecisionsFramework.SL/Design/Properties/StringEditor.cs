// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): marker attribute [StringEditor] of the property grid.
using System;

namespace DecisionsFramework.Design.Properties
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public partial class StringEditorAttribute : Attribute
    {
    }
}
