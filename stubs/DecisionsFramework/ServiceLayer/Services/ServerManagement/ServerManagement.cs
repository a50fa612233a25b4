// Stand-in for the outside framework's server and instance services (DecisionsFramework.ServiceLayer.Services.ServerManagement),
// reading the in-memory ORM store.
using System;
using System.Linq;
using System.Runtime.Serialization;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.ServerManagement
{
    public enum InstanceStatus
    {
        Stopped,
        Started
    }

    [DataContract]
    public class Server
    {
        [DataMember] public string ServerId { get; set; }
        [DataMember] public string EntityName { get; set; }
        [DataMember] public string Url { get; set; }
    }

    /// <summary>One hosted instance and the email addresses of its users.</summary>
    public class Instance
    {
        public string InstanceId { get; set; }
        public string EntityName { get; set; }
        public string[] UserEmails { get; set; } = new string[0];
        public bool Deleted { get; set; }
    }

    /// <summary>The link of an instance to the server that runs it.</summary>
    public class ServerInstance
    {
        public Server Server { get; set; }
        public Instance Instance { get; set; }
        public InstanceStatus Status { get; set; }
        public bool Deleted { get; set; }
        public string ServerId { get { return Server == null ? null : Server.ServerId; } }
        public string InstanceId { get { return Instance == null ? null : Instance.InstanceId; } }
    }

    [DataContract]
    public class ServerConfiguration
    {
        [DataMember] public bool IsMultiInstances { get; set; }
        [DataMember] public bool CanRegisterUser { get; set; }
        [DataMember] public bool ShowRememberMe { get; set; }
        [DataMember] public int HttpEndpointPort { get; set; }
        [DataMember] public int HttpsEndpointPort { get; set; }
        [DataMember] public string Title { get; set; }
        [DataMember] public bool AutoSignIn { get; set; }
        [DataMember] public bool UseClientFastCall { get; set; }
        [DataMember] public bool UseGPUAcceleration { get; set; }
        [DataMember] public string ContactUsURL { get; set; }
        [DataMember] public string HelpURL { get; set; }
        [DataMember] public string NewsFeed { get; set; }
        [DataMember] public bool ShowUnhandledExceptionDialog { get; set; }
        [DataMember] public string ServerName { get; set; }
        [DataMember] public long ClientStorageQuota { get; set; }
        [DataMember] public string DefaultAdministratorEmailAddress { get; set; }
        [DataMember] public bool IsUsingDefaultCredentials { get; set; }
        [DataMember] public string VirtualDirectory { get; set; }
        [DataMember] public bool EnableGuestAccount { get; set; }
        [DataMember] public bool HideForgotPassword { get; set; }
    }

    public class InstanceService
    {
        public static InstanceService Instance { get; } = new InstanceService();

        /// <summary>The instances the user (by email) belongs to.</summary>
        public Instance[] GetUserInstances(AbstractUserContext userContext, string userEmail)
        {
            return new ORM<Instance>().Fetch(null, false)
                .Where(i => i.UserEmails != null && i.UserEmails.Contains(userEmail, StringComparer.OrdinalIgnoreCase)).ToArray();
        }
    }

    public class ServerInstanceService
    {
        public static ServerInstanceService Instance { get; } = new ServerInstanceService();

        /// <summary>The server links of every instance the user (by email) belongs to.</summary>
        public ServerInstance[] GetServerIntancesForUser(AbstractUserContext userContext, string userEmail)
        {
            return new ORM<ServerInstance>().Fetch(null, false)
                .Where(si => si.Instance != null && si.Instance.UserEmails != null
                    && si.Instance.UserEmails.Contains(userEmail, StringComparer.OrdinalIgnoreCase)).ToArray();
        }

        /// <summary>The server running the named instance (started links first), or null.</summary>
        public Server GetServerHostingInstance(AbstractUserContext userContext, string instanceName)
        {
            return new ORM<ServerInstance>().Fetch(null, false)
                .Where(si => si.Instance != null && si.Instance.EntityName == instanceName && si.Server != null)
                .OrderByDescending(si => si.Status == InstanceStatus.Started)
                .Select(si => si.Server).FirstOrDefault();
        }
    }
}
