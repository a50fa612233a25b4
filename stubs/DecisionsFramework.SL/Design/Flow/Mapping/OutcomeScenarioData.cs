// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): one outcome of a flow or
// rule and the data it gives.
namespace DecisionsFramework.Design.Flow.Mapping
{
    public partial class OutcomeScenarioData
    {
        public DataDescription[] OutputData { get; set; }
    }
}
