// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): marker attribute [NumericEditor] of the property grid.
using System;

namespace DecisionsFramework.Design.Properties
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public partial class NumericEditorAttribute : Attribute
    {
    }
}
