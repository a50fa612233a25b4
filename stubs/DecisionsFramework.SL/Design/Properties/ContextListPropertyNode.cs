// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the property-grid node of a
// list (array) property, holding the display label of each item in list order.
namespace DecisionsFramework.Design.Properties
{
    public class ContextListPropertyNode : ContextPropertyNode
    {
        public string[] ItemLabels { get; set; }
    }
}
