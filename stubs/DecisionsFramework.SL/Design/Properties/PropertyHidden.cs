// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): attribute that keeps a property out of the property grid.
using System;

namespace DecisionsFramework.Design.Properties
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public partial class PropertyHiddenAttribute : Attribute
    {
    }
}
