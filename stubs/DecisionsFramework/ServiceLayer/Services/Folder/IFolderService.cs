// Stand-in for the outside framework's folder service contract (DecisionsFramework.ServiceLayer.Services.Folder).
// Its assembly is the one that holds the core service contracts.
using System.ServiceModel;

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    [ServiceContract]
    public interface IFolderService
    {
    }
}
