// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the contract of the server's
// PopularEntitiesService (record that an entity was opened; the most opened entities of a folder) and its
// client, which reaches the implementation registered with ServiceClientFactory.
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using DecisionsFramework.Data.ORMapper;

namespace DecisionsFramework.ServiceLayer.Services.PopularEntities
{
    public interface IPopularEntitiesService
    {
        void AddToPopularEntities(AbstractUserContext userContext, string entityId, string entityTypeName);
        EntityHeaderData[] GetPopularEntitiesByType(AbstractUserContext userContext, string entityTypeName, string folderId);
    }

    public class PopularEntitiesServiceClient : ServiceClientBase<IPopularEntitiesService>
    {
        /// <summary>Counts one more opening of the entity.</summary>
        public void AddToPopularEntities(AbstractUserContext userContext, string entityId, string entityTypeName)
        {
            Invoke("AddToPopularEntities", s => s.AddToPopularEntities(userContext, entityId, entityTypeName));
        }

        /// <summary>The most opened entities of the folder, of the type (any type for null).</summary>
        public EntityHeaderData[] GetPopularEntitiesByType(AbstractUserContext userContext, string entityTypeName, string folderId)
        {
            return Invoke("GetPopularEntitiesByType", s => s.GetPopularEntitiesByType(userContext, entityTypeName, folderId));
        }
    }
}
