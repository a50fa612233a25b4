// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the stored record of a
// designer element (flow, rule, page...) with the data it takes and the outcomes it gives.
using DecisionsFramework.Design.Flow.Mapping;

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public partial class ElementRegistration
    {
        public string ComponentRegistrationId { get; set; }
        public string EntityName { get; set; }
        public ElementType ElementType { get; set; }
        public DataDescription[] InputData { get; set; }
        public OutcomeScenarioData[] OutcomeData { get; set; }
    }
}
