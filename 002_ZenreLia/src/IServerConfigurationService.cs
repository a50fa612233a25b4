/*
 * Declares a WCF service contract with four operations: one returns a ServerConfiguration with no
 * arguments, and three take an AbstractUserContext plus an e-mail or instance name, returning a
 * flag, an array of instance names, or a Server.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ServerManagement;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework;
using DecisionsFramework.Data.ORMapper;

namespace ZenreLia
{
    [ServiceContract]
    interface IServerConfigurationService
    {
        [OperationContract]
        ServerConfiguration GetConfiguration();

        [OperationContract]
        bool CheckAccountIsInstanceUser(AbstractUserContext userContext, string userEmail);

        [OperationContract]
        string[] GetRunningUserInstances( AbstractUserContext userContext, string userEmail );

        [OperationContract]
        Server GetServerHostingInstance( AbstractUserContext userContext, string instanceName );
    }
}
