// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a named value passed to
// and from the server.
namespace DecisionsFramework.ServiceLayer.Services.ContextData
{
    public class DataPair
    {
        public string Name { get; set; }
        public object OutputValue { get; set; }
    }
}
