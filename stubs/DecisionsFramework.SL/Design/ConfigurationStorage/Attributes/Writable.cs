// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): marks a class whose instances are stored through their [WritableValue] members.
using System;

namespace DecisionsFramework.Design.ConfigurationStorage.Attributes
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public partial class WritableAttribute : Attribute
    {
    }
}
