// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): marker attribute [EnumEditor] of the property grid.
using System;

namespace DecisionsFramework.Design.Properties
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public partial class EnumEditorAttribute : Attribute
    {
    }
}
