/*
 * Self-hosts the policy service on localhost at the given port over plain web HTTP, with metadata
 * served by HTTP GET; TurnOn keeps the opened host so TurnOff can close it, so TurnOn must run
 * first.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;


namespace ZenreLia
{
    public static class ClientAccessPolicy
    {
        private static ServiceHost serviceHost = null;

        public static void TurnOn(int port)
        {
            ServiceHost host = new ServiceHost(typeof(PolicyRetriever), new Uri("http://localhost:" + port));
            // An empty address places the endpoint at the root of the base URI.
            host.AddServiceEndpoint(typeof(IPolicyRetriever), new WebHttpBinding(), "").Behaviors.Add(new WebHttpBehavior());

            ServiceMetadataBehavior metadataBehavior = new ServiceMetadataBehavior();
            metadataBehavior.HttpGetEnabled = true;
            host.Description.Behaviors.Add(metadataBehavior);


            host.Open();
            serviceHost = host;
        }

        public static void TurnOff()
        {
            serviceHost.Close();
        }

    }
}
