// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): property attribute that names a property and places it in categories of the property grid.
using System;

namespace DecisionsFramework.Design.Properties
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public partial class PropertyClassificationAttribute : Attribute
    {
        public PropertyClassificationAttribute(int order, string displayName, params string[] categories)
        {
            Order = order;
            DisplayName = displayName;
            Categories = categories ?? new string[0];
        }

        public PropertyClassificationAttribute(string[] categories, int order)
            : this(order, null, categories)
        {
        }

        public PropertyClassificationAttribute(string[] categories, string displayName, int order)
            : this(order, displayName, categories)
        {
        }

        public int Order { get; set; }
        public string DisplayName { get; set; }
        public string[] Categories { get; set; }
    }
}
