// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): marks a property whose value is written when the object is stored.
using System;

namespace DecisionsFramework.Design.ConfigurationStorage.Attributes
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public partial class WritableValueAttribute : Attribute
    {
    }
}
