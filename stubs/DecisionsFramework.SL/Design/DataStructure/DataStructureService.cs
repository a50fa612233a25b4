// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the contract of the server's
// DataStructureService (the operations the client parts call: entity type names, types by full name, defined
// data structures) and its client, which reaches the implementation registered with ServiceClientFactory.
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;

namespace DecisionsFramework.Design.DataStructure
{
    public interface IDataStructureService
    {
        string[] GetAllFolderEntityTypes(AbstractUserContext userContext);
        DecisionsType GetDecisionsTypeByFullName(AbstractUserContext userContext, string fullTypeName);
        string GetDecisionsTypeFullName(AbstractUserContext userContext, DecisionsType type);
        DefinedDataStructure GetDataStructureByName(AbstractUserContext userContext, string name);
        void UpdateDataStructure(AbstractUserContext userContext, DefinedDataStructure dataStructure);
    }

    public class DataStructureServiceClient : ServiceClientBase<IDataStructureService>
    {
        public string[] GetAllFolderEntityTypes(AbstractUserContext userContext)
        {
            return Invoke("GetAllFolderEntityTypes", s => s.GetAllFolderEntityTypes(userContext));
        }

        public DecisionsType GetDecisionsTypeByFullName(AbstractUserContext userContext, string fullTypeName)
        {
            return Invoke("GetDecisionsTypeByFullName", s => s.GetDecisionsTypeByFullName(userContext, fullTypeName));
        }

        public string GetDecisionsTypeFullName(AbstractUserContext userContext, DecisionsType type)
        {
            return Invoke("GetDecisionsTypeFullName", s => s.GetDecisionsTypeFullName(userContext, type));
        }

        public DefinedDataStructure GetDataStructureByName(AbstractUserContext userContext, string name)
        {
            return Invoke("GetDataStructureByName", s => s.GetDataStructureByName(userContext, name));
        }

        public void UpdateDataStructure(AbstractUserContext userContext, DefinedDataStructure dataStructure)
        {
            Invoke("UpdateDataStructure", s => s.UpdateDataStructure(userContext, dataStructure));
        }
    }
}
