// Stand-in for the outside framework's form component and page part markers (DecisionsFramework.Design.
// AutoRegisterFormComponent and AutoRegisterSilverPart, assembly DecisionsFramework.SL). CreateModule's
// SilverlightComponentsParser finds the components of a client dll by these exact type names and reads their Name and
// Category into the module's Components.xml, which the form designer's toolbox and the runtime use to create each
// component by its class name.
using System;

namespace DecisionsFramework.Design
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class AutoRegisterFormComponent : Attribute
    {
        public AutoRegisterFormComponent(string name)
        {
            Name = name;
        }

        public AutoRegisterFormComponent(string name, string category)
        {
            Name = name;
            Category = category;
        }

        public string Name { get; private set; }

        public string Category { get; set; }
    }

    /// <summary>Marks a page part (SilverPart) of a client dll; listed in Components.xml as a SilverPart.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class AutoRegisterSilverPart : Attribute
    {
        public AutoRegisterSilverPart(string name, string category)
        {
            Name = name;
            Category = category;
        }

        public string Name { get; private set; }

        public string Category { get; private set; }
    }
}
