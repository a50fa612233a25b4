/*
 * Tests that ServerConfigurationService.GetConfiguration builds its result from the process
 * settings, the portal settings and the stored server instances.
 */
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.ServiceLayer.Services.ServerManagement;
using Xunit;

namespace ZenreLia.Tests
{
    public class ServerConfigurationServiceTests
    {
        [Fact]
        public void GetConfigurationReadsTheSettings()
        {
            Settings.GetSettings().ServerType = ServerType.Dedicated;
            Settings.GetSettings().HttpEndPointPort = 9080;
            // A custom password handler name is set; with it, HideForgotPassword is expected to be
            // true.
            Settings.GetSettings().PasswordHandlerTypeName = "Custom.PasswordHandler";
            PortalSettingsService.Instance.GetPortalSettings().Title = "Test portal";
            // Stores one server instance; together with the dedicated server type, the
            // configuration is expected to report multiple instances.
            new ORM<ServerInstance>().Store(new ServerInstance
            {
                Server = new Server { ServerId = "s1" },
                Instance = new Instance { InstanceId = "i1", EntityName = "sales" }
            });

            ServerConfiguration config = new ServerConfigurationService().GetConfiguration();

            Assert.True(config.IsMultiInstances);
            Assert.Equal(9080, config.HttpEndpointPort);
            Assert.Equal("Test portal", config.Title);
            Assert.True(config.HideForgotPassword);
            // The virtual directory is expected to come unchanged from the instance settings.
            Assert.Equal(Settings.InstanceSettings.VirtualDirectory, config.VirtualDirectory);
        }
    }
}
