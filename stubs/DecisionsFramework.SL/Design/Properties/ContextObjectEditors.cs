// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the ContextProviderService operation
// that names the object editors of the object a remote context edits; it reaches the implementation registered with
// ServiceClientFactory, like the other operations of this client.
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.Design.Properties
{
    public partial interface IContextProviderServiceContract
    {
        ObjectEditorInformation GetObjectEditors(AbstractUserContext userContext, string contextId);
    }

    public partial class ContextProviderServiceClient
    {
        public ObjectEditorInformation GetObjectEditors(AbstractUserContext userContext, string contextId)
        {
            return Invoke("GetObjectEditors", s => s.GetObjectEditors(userContext, contextId));
        }
    }
}
