// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the id and name of an entity,
// and one page of entities a search returns with the count of all that matched.
namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    public class EntityIdentifier
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class EntitySearchReturn
    {
        public EntityIdentifier[] EntityIdentifiers { get; set; }
        public int TotalCountAvailable { get; set; }
    }
}
