// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): attribute that hides a property while another property holds a given value.
using System;

namespace DecisionsFramework.Design.Properties
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class PropertyHiddenByValueAttribute : Attribute
    {
        public PropertyHiddenByValueAttribute(string propertyName, object value)
            : this(propertyName, value, true)
        {
        }

        public PropertyHiddenByValueAttribute(string propertyName, object value, bool hiddenWhenEqual)
        {
            PropertyName = propertyName;
            Value = value;
            HiddenWhenEqual = hiddenWhenEqual;
        }

        public string PropertyName { get; set; }
        public object Value { get; set; }
        public bool HiddenWhenEqual { get; set; }
    }
}
