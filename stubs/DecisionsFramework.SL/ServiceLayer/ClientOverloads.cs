// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the shorter forms some
// service client methods are also called in; each passes the call on to the full operation.
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public partial class ConfigurationStorageServiceClient
    {
        /// <summary>Registers the context with no default name for the new element.</summary>
        public string RegisterElementInfoContext(AbstractUserContext userContext, string folderId, ElementType elementType, string templateId, string behaviorType, string subElementType)
        {
            return RegisterElementInfoContext(userContext, folderId, elementType, templateId, behaviorType, subElementType, null);
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Actions.Common
{
    public partial class CommonActionServiceClient
    {
        public ActionHeader[] GetGlobalActionHeaders(AbstractUserContext userContext, EntityActionType actionType)
        {
            return GetGlobalActionHeaders(userContext, new[] { actionType });
        }

        public ActionHeader[] GetActionHeadersForAnyEntity(AbstractUserContext userContext, EntityActionType actionType, string entityTypeName, string entityId)
        {
            return GetActionHeadersForAnyEntity(userContext, new[] { actionType }, entityTypeName, entityId);
        }
    }
}
