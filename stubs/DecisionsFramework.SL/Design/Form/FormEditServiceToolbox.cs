// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the form designer's toolbox
// operations of the server's FormEditService (categories and entries of the form components the server lists,
// e.g. the classes marked [AutoRegisterFormComponent]) and the entry data; the client reaches the implementation
// registered with ServiceClientFactory (no server here).
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.Design.Form
{
    public partial interface IFormEditServiceContract
    {
        string[] GetToolboxCategories(AbstractUserContext userContext, string[] nodePath, string folderId, ElementType elementType);
        FormToolboxInformation[] GetToolboxInformation(AbstractUserContext userContext, string[] nodePath, string folderId, ElementType elementType);
        FormToolboxInformation[] SearchToolboxInformation(AbstractUserContext userContext, string searchString, int maxResults, string folderId, ElementType elementType);
    }

    public partial class FormEditServiceClient
    {
        public string[] GetToolboxCategories(AbstractUserContext userContext, string[] nodePath, string folderId, ElementType elementType)
        {
            return Invoke("GetToolboxCategories", s => s.GetToolboxCategories(userContext, nodePath, folderId, elementType));
        }

        public FormToolboxInformation[] GetToolboxInformation(AbstractUserContext userContext, string[] nodePath, string folderId, ElementType elementType)
        {
            return Invoke("GetToolboxInformation", s => s.GetToolboxInformation(userContext, nodePath, folderId, elementType));
        }

        public FormToolboxInformation[] SearchToolboxInformation(AbstractUserContext userContext, string searchString, int maxResults, string folderId, ElementType elementType)
        {
            return Invoke("SearchToolboxInformation", s => s.SearchToolboxInformation(userContext, searchString, maxResults, folderId, elementType));
        }
    }

    /// <summary>An entry of the form designer's toolbox: a component class, or saved component data.</summary>
    public partial class FormToolboxInformation
    {
        public string RegistrationId { get; set; }
        public string ClassName { get; set; }
        public byte[] Data { get; set; }
        public string Label { get; set; }
        public string Path { get; set; }
        public DataPair[] ConfigurationData { get; set; }
    }
}
