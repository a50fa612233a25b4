// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): one parameter of a stored
// procedure of a database integration, with the value to pass for it.
using System.Data;

namespace DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions
{
    public class ProcedureParameterDefinition
    {
        public string Name { get; set; }
        public string TypeName { get; set; }
        public string DBTypeName { get; set; }
        public ParameterDirection Direction { get; set; }
        public string DefaultValue { get; set; }
    }
}
