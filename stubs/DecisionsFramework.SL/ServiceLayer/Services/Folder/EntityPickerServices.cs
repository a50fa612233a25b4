// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contracts of the server's
// RecentPickedEntityService and EntityPickerService (called operations only) and their clients, which
// reach the implementation registered with ServiceClientFactory.
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    /// <summary>The entities a user picked last, per user.</summary>
    public interface IRecentPickedEntityService
    {
        EntityHeaderData[] GetMyRecentPickedEntities(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filters);
        void AddRecentPickedEntity(AbstractUserContext userContext, string entityId);
    }

    public class RecentPickedEntityServiceClient : ServiceClientBase<IRecentPickedEntityService>
    {
        public EntityHeaderData[] GetMyRecentPickedEntities(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filters)
        {
            return Invoke("GetMyRecentPickedEntities", s => s.GetMyRecentPickedEntities(userContext, types, filters));
        }

        public void AddRecentPickedEntity(AbstractUserContext userContext, string entityId)
        {
            Invoke("AddRecentPickedEntity", s => s.AddRecentPickedEntity(userContext, entityId));
        }
    }

    /// <summary>
    /// Blind picking: where the user may not browse the root folder, the picker asks for the name of
    /// the entity instead, and the server resolves it.
    /// </summary>
    public interface IEntityPickerService
    {
        bool IsNeedToPickBlindly(AbstractUserContext userContext, EntityTypeInfo[] types, string rootFolderId);
        EntityHeaderData GetBlindPickEntityHeader(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filters, string entityName);
    }

    public class EntityPickerServiceClient : ServiceClientBase<IEntityPickerService>
    {
        public bool IsNeedToPickBlindly(AbstractUserContext userContext, EntityTypeInfo[] types, string rootFolderId)
        {
            return Invoke("IsNeedToPickBlindly", s => s.IsNeedToPickBlindly(userContext, types, rootFolderId));
        }

        public EntityHeaderData GetBlindPickEntityHeader(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filters, string entityName)
        {
            return Invoke("GetBlindPickEntityHeader", s => s.GetBlindPickEntityHeader(userContext, types, filters, entityName));
        }
    }
}
