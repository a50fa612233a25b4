// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): one folder or element of the
// element registration tree the configuration storage service returns.
namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public class ElementForTree
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsElement { get; set; }
        public bool IsFavorite { get; set; }
        public ElementForTree[] Children { get; set; }
    }
}
