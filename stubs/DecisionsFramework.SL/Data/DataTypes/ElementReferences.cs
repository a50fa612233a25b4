// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a reference to a stored element
// (its registration id and name), one class per kind of element.
namespace DecisionsFramework.Data.DataTypes
{
    public abstract class AbstractElementReference
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class FlowReference : AbstractElementReference
    {
    }

    public class FormReference : AbstractElementReference
    {
    }

    public class TruthTableReference : AbstractElementReference
    {
    }

    public class ReportReference : AbstractElementReference
    {
    }

    public class RuleReference : AbstractElementReference
    {
    }
}
