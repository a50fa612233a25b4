/*
 * Adds a message inspector to every endpoint of the host. For each incoming request, before the
 * operation runs, the inspector resets per-thread state that an earlier request on the same thread
 * may have left behind. It disposes registered thread disposables, clears the user context and AOP
 * call tracking, invalidates validation results and sets broadcasting back to all. The binding and
 * validation hooks do nothing.
 */
using System.Collections.ObjectModel;
using System.ServiceModel.Channels;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.ClientEvents;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.AOP;
using ServiceModel = System.ServiceModel;
using ServiceModelDescription = System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using DecisionsFramework.Utilities.Service;

namespace ZenreLia.Utilities
{
	public sealed class CleanUserContextOnExitBehavior : ServiceModelDescription.IServiceBehavior
    {
        public void AddBindingParameters(ServiceModelDescription.ServiceDescription serviceDescription,
            ServiceModel.ServiceHostBase serviceHostBase, Collection<ServiceModel.Description.ServiceEndpoint> endpoints,
            BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceModelDescription.ServiceDescription serviceDescription,
            ServiceModel.ServiceHostBase serviceHostBase)
        {
            // Runs when the host opens, so every endpoint dispatcher on every channel dispatcher
            // gets its own inspector.
            foreach (ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers)
            {
                foreach (EndpointDispatcher endpointDispatcher in channelDispatcher.Endpoints)
                {
                    endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new MessageInspector());
                }
            }
        }

        public void Validate(ServiceModelDescription.ServiceDescription serviceDescription,
            ServiceModel.ServiceHostBase serviceHostBase)
        {
        }

        private static Log log = new Log("Server");
        
        public sealed class MessageInspector : IDispatchMessageInspector
        {
            public object AfterReceiveRequest(ref Message request,
                ServiceModel.IClientChannel channel, ServiceModel.InstanceContext instanceContext)
            {
                // Thread-scoped objects that the cleaner lists are disposed first, before the
                // context below is cleared.
                var threadDisposables= ApiThreadCleaner.Instance.GetList();
                foreach (var threadDisposable in threadDisposables)
                {
                    threadDisposable.Dispose();
                }
                
                //If the user exited badly, the last user context set would still be used, so it would log you in under their name
                UserContextHolder.Clear();
                //cleanup AOP state
                AspectProxyFactory.CallStack = 0;
                LogBeforeMethodAttribute.Clear();
                ValidationEngine.InvalidateAll();
                // Returning null means BeforeSendReply receives no correlation state, and that
                // method does nothing anyway.
                ClientEventsService.SetThreadBroadcastPolicy(ThreadBroadcastPolicy.BroadcastToAll);
                return null;
            }

            public void BeforeSendReply(ref Message reply, object correlationState)
            {
            }
        }
    }
}
