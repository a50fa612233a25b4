// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): marker attribute [DataMemberAccessorIgnoreParent] of the property grid.
using System;

namespace DecisionsFramework.Design.Properties
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public partial class DataMemberAccessorIgnoreParentAttribute : Attribute
    {
    }
}
