/*
 * Exposes server and portal settings to local clients over a named pipe, along with lookups of
 * which instances a user can reach and which server hosts an instance.
 * ServerConfigurationServiceHost builds one shared ServerConfigurationService object and publishes
 * it on a fixed net.pipe address. Open must run before clients can connect, and Close shuts the
 * host down. GetConfiguration gathers values from several settings sources into a fresh
 * ServerConfiguration on each call, so clients see the settings as they stand at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ServerManagement;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Services.Accounts.ActiveDirectory;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities;

namespace ZenreLia
{
    /// <summary>
    /// One service object handles every call and calls may run at the same time, so methods here
    /// keep no per-call state in fields and build each result from local variables.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, AutomaticSessionShutdown = true, UseSynchronizationContext = false)]
    class ServerConfigurationService : IServerConfigurationService
    {
        public ServerConfiguration GetConfiguration()
        {
            ServerConfiguration config = new ServerConfiguration();
            #region Is this a multi-instance server

            // Only dedicated servers query the instance join table; every other server type
            // reports IsMultiInstances as false without touching the database.
            if (Settings.GetSettings().ServerType == ServerType.Dedicated)
            {
                ORM<ServerInstance> tStatements = new ORM<ServerInstance>();
                List<AbstractWhereSet> tWhereSets = new List<AbstractWhereSet>();

                // Both where sets go to the same select below: the helper's logical-delete
                // condition, and a condition that requires both server_id and instance_id to be
                // set.
                tWhereSets.Add(LogicalDeleteHelper.GetDeletedWhere(null));
                tWhereSets.Add(new AndWhereSet(
                    new FieldWhereCondition("server_id", QueryMatchType.NotEqual, null),
                    new FieldWhereCondition("instance_id", QueryMatchType.NotEqual, null)));
                long tNumInstances = tStatements.RunQueryForCount(new SimpleSelectStatement("server_instance_join", tWhereSets.ToArray(), new List<string>()));

                // A single matching row is enough to mark the server as multi-instance; a count of
                // zero leaves the flag false.
                config.IsMultiInstances = tNumInstances > 0;
            }
            else
                config.IsMultiInstances = false;
            #endregion

            #region CanRegisterUser and ShowRemenberMe
            config.CanRegisterUser = PortalSettingsService.Instance.CanRegisterUsers();
            config.ShowRememberMe = PortalSettingsService.Instance.ShowRememberMe();
            config.HttpEndpointPort = Settings.GetSettings().GetHttpEndPointPort();
            config.HttpsEndpointPort = Settings.GetSettings().GetHttpsEndPointPort();
            config.Title = PortalSettingsService.Instance.GetTitle();
            config.AutoSignIn = ActiveDirectorySettings.GetSettings().AutoSignIn;
            config.UseClientFastCall = Settings.GetSettings().UseClientFastCall;
            config.UseGPUAcceleration = Settings.GetSettings().UseGPUAcceleration;
            config.ContactUsURL = PortalSettingsService.Instance.GetPortalSettings().ContactUsURL;
            config.HelpURL = PortalSettingsService.Instance.GetPortalSettings().HelpURL;
            config.NewsFeed = PortalSettingsService.Instance.GetPortalSettings().NewsFeed;
            config.ShowUnhandledExceptionDialog = Settings.GetSettings().ShowUnhandledExceptionDialog;
            config.ServerName = Settings.GetSettings().ServerName;
            config.ClientStorageQuota = Settings.GetSettings().ClientStorageQuota;
            config.DefaultAdministratorEmailAddress = Settings.GetSettings().DefaultAccountEmailAddress;
            config.IsUsingDefaultCredentials = AccountService.Instance.IsInstanceUsingDefaultSettings();
            config.VirtualDirectory = Settings.InstanceSettings.VirtualDirectory;
            config.EnableGuestAccount =   ModuleSettingsAccessor<PortalSettings>.GetSettings().EnableGuestAccount;
            // The forgot-password option is hidden whenever a password handler type name is
            // configured; a null or empty name keeps it visible.
            config.HideForgotPassword = !string.IsNullOrEmpty(Settings.GetSettings().PasswordHandlerTypeName);

            return config;

            #endregion
        }



        public bool CheckAccountIsInstanceUser(AbstractUserContext userContext, string userEmail)
        {
            // Returns true as soon as the instance service returns at least one instance for the
            // email; an empty array gives false.
            return InstanceService.Instance.GetUserInstances(userContext, userEmail).Length > 0;

        }
        #region IServerConfigurationService Members


        [RegisterUserAttribute]
        public string[] GetRunningUserInstances(AbstractUserContext userContext, string userEmail)
        {
            // Keeps only entries with status Started, then drops any entry that lacks its instance
            // or its server, then removes duplicate names, so one instance started on two servers
            // yields a single name.
            var instances = ServerInstanceService.Instance.GetServerIntancesForUser(userContext, userEmail).Where(si=>si.Status == InstanceStatus.Started).ToArray();
            return instances
                .Where(si => si.Instance != null && si.Server != null)
                .Select(si => si.Instance.EntityName)
                .Distinct()
                .ToArray();
        }

        [RegisterUserAttribute]
        public Server GetServerHostingInstance(AbstractUserContext userContext, string instanceName)
        {
            // Passes straight through to the server instance service, which resolves the host and
            // handles the case where no host is found.
            return ServerInstanceService.Instance.GetServerHostingInstance(userContext, instanceName);
        }

        #endregion
    }

    public static class ServerConfigurationServiceHost
    {
        /// <summary>
        /// Holds the open host; null means Open has not run yet.
        /// </summary>
        private static ServiceHost serviceHost = null; 

        public static void Open()
        {
            // Calling Open again while a host exists throws, instead of creating a second listener
            // on the same pipe address.
            if (serviceHost != null)
            {
                throw new Exception("ServerConfigurationServiceHost is already open");
            }

            // Passing an object instance to ServiceHost requires single-instance mode, which the
            // ServiceBehavior attribute on ServerConfigurationService supplies.
            serviceHost = new ServiceHost(new ServerConfigurationService());
            // Both behaviors are added before the endpoint is added and before Open, because a WCF
            // host's description cannot change once the host is open.
            serviceHost.Description.Behaviors.Add(
                new Utilities.UnHandledErrorCatcherBehavior()
            );
            serviceHost.Description.Behaviors.Add(
                new Utilities.CleanUserContextOnExitBehavior()
            );
            // Named pipes reach only processes on the same machine, and security mode None applies
            // no transport-level authentication or protection to the pipe.
            serviceHost.AddServiceEndpoint(typeof(IServerConfigurationService), new NetNamedPipeBinding(NetNamedPipeSecurityMode.None), "net.pipe://localhost/decisions/ServiceConfiguration");
            serviceHost.Open();
            new DecisionsFramework.Log("Server").LogDebug(null, "ServerConfiguration service hosted on net.pipe://localhost/decisions/ServiceConfiguration");
        }

        public static void Close()
        {
            // Calling Close before any Open does nothing.
            if (serviceHost == null)
            {
                return;
            }

            serviceHost.Close();
            new DecisionsFramework.Log("Server").LogDebug(null, "ServerConfiguration service closed");
        }
    }

    
}
