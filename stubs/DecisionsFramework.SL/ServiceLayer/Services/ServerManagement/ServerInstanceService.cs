// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the server management types the
// portal's start/stop instance actions use: a server instance (an instance of the product on a server), the
// actions that carry it, and the ServerInstanceService client, which reaches the implementation registered with
// ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.ServerManagement
{
    /// <summary>A server of the installation.</summary>
    public partial class Server
    {
        public string ServerName { get; set; }
        public string DefaultAddress { get; set; }
    }

    /// <summary>An instance of the product that can run on servers.</summary>
    public partial class Instance
    {
        public string EntityName { get; set; }
    }

    /// <summary>An instance placed on a server.</summary>
    public partial class ServerInstance
    {
        public string ServerInstanceId { get; set; }
        public Instance Instance { get; set; }
        public Server Server { get; set; }
    }

    public partial class StartInstanceAction : BaseActionType
    {
        public ServerInstance ServerInstance { get; set; }
    }

    public partial class StopInstanceAction : BaseActionType
    {
        public ServerInstance ServerInstance { get; set; }
    }

    public partial interface IServerInstanceServiceContract
    {
        void StartServerInstance(AbstractUserContext userContext, ServerInstance serverInstance);
        void StopServerInstance(AbstractUserContext userContext, ServerInstance serverInstance);
        InstanceStatus GetServerInstanceStatus(AbstractUserContext userContext, string serverInstanceId);
    }

    public partial class ServerInstanceServiceClient : ServiceClientBase<IServerInstanceServiceContract>
    {
        public void StartServerInstance(AbstractUserContext userContext, ServerInstance serverInstance)
        {
            Invoke("StartServerInstance", s => s.StartServerInstance(userContext, serverInstance));
        }

        public void StopServerInstance(AbstractUserContext userContext, ServerInstance serverInstance)
        {
            Invoke("StopServerInstance", s => s.StopServerInstance(userContext, serverInstance));
        }

        public InstanceStatus GetServerInstanceStatus(AbstractUserContext userContext, string serverInstanceId)
        {
            return Invoke("GetServerInstanceStatus", s => s.GetServerInstanceStatus(userContext, serverInstanceId));
        }
    }
}
