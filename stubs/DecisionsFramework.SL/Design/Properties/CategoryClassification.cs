// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): attribute that orders a category of the property grid.
using System;

namespace DecisionsFramework.Design.Properties
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class CategoryClassificationAttribute : Attribute
    {
        public CategoryClassificationAttribute(int order, params string[] categoryPath)
        {
            Order = order;
            CategoryPath = categoryPath ?? new string[0];
        }

        public int Order { get; set; }
        public string[] CategoryPath { get; set; }
    }
}
