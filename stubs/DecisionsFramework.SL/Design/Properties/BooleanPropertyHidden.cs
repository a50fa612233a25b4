// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): attribute that hides a property while a boolean property of the same object is true.
using System;

namespace DecisionsFramework.Design.Properties
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class BooleanPropertyHiddenAttribute : Attribute
    {
        public BooleanPropertyHiddenAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; set; }
    }
}
